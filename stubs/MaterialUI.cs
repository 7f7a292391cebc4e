// Stand-in for the MaterialUI asset: screens, dropdown, nav drawer, switches, slider and toasts, with
// only the members the scripts call. Toasts are printed.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
	/// <summary>Shows one of its child screens at a time.</summary>
	public class ScreenView : MonoBehaviour
	{
		public int currentScreen;

		public void Transition(int screenIndex)
		{
			currentScreen = screenIndex;
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(i == screenIndex);
			}
		}

		public void Transition(string screenName)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				if (transform.GetChild(i).name == screenName)
				{
					Transition(i);
				}
			}
		}
	}

	public class OptionData
	{
		public string text;
	}

	public class MaterialDropdown : MonoBehaviour
	{
		public List<OptionData> options = new List<OptionData>();
		public int currentlySelected;

		public void AddData(OptionData data)
		{
			options.Add(data);
		}

		public void ClearData()
		{
			options.Clear();
		}
	}

	public class MaterialNavDrawer : MonoBehaviour
	{
		public GameObject backgroundGameObject;

		public void Open()
		{
			backgroundGameObject.SetActive(true);
		}

		public void Close()
		{
			backgroundGameObject.SetActive(false);
		}
	}

	public class MaterialSwitch : MonoBehaviour
	{
		public string toggleOnLabel;
		public string toggleOffLabel;
	}

	public class MaterialCheckbox : MonoBehaviour
	{
		public string toggleOnLabel;
		public string toggleOffLabel;
	}

	public class MaterialSlider : MonoBehaviour
	{
		public Slider slider;

		public void OnSliderValueChanged(float value) { }
	}

	public static class ToastManager
	{
		/// <summary>
		/// This stub ignores parent and only logs the text after a Toast: prefix, which the tests
		/// search for, whereas the MaterialUI toast is shown on screen.
		/// </summary>
		public static void Show(string content, Transform parent)
		{
			Debug.Log("Toast: " + content);
		}
	}
}
