using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SectorScene
{
	/// <summary>Builds the objects of the sector that selectSector holds, replacing the old ones.</summary>
	public class generateSector : MonoBehaviour
	{
		public int starCounter = 0;
		[SerializeField] private selectSector ssec;
		[SerializeField] private SectorGUI2 guiScript;
		[SerializeField] private GameObject starNamesSwitch;
		private List<GameObject> starObjects = new List<GameObject>();

		/// <summary>
		/// Each object gets a collider so that taps hit it, and its name label as the first child of
		/// its first child. The labels show as the star names switch says.
		/// </summary>
		public void generateStars()
		{
			bool showNames = starNamesSwitch.GetComponentInChildren<Toggle>().isOn;
			StartCoroutine(guiScript.DoDestroyObjects(starObjects));
			starObjects = new List<GameObject>();
			ssec.starNames.Clear();
			starCounter = 0;
			foreach (StarInfo star in ssec.SectorStars)
			{
				GameObject starObject = new GameObject(star.starName);
				starObject.transform.parent = ssec.sector.transform;
				starObject.transform.localPosition = new Vector3(star.x, star.y, star.z);
				starObject.AddComponent<SphereCollider>().radius = 0.3f;
				GameObject label = new GameObject("Label");
				label.transform.parent = starObject.transform;
				GameObject labelText = new GameObject("Name");
				labelText.transform.parent = label.transform;
				labelText.SetActive(showNames);
				TextMeshPro starName = labelText.AddComponent<TextMeshPro>();
				starName.text = star.starName;
				ssec.starNames.Add(starName);
				starObjects.Add(starObject);
				starCounter++;
			}
		}
	}
}
