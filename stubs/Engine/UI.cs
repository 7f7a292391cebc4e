// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and for
// TextMesh Pro: only the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Listeners here are plain Actions kept in a list; Unity's UnityEvent takes UnityAction
	/// delegates and also keeps persistent listeners set in the Inspector, which this has none of.
	/// </summary>
	public class UnityEvent
	{
		private readonly List<Action> listeners = new List<Action>();

		public void AddListener(Action call)
		{
			listeners.Add(call);
		}

		public void Invoke()
		{
			listeners.ForEach(call => call());
		}
	}

	public class UnityEvent<T>
	{
		private readonly List<Action<T>> listeners = new List<Action<T>>();

		public void AddListener(Action<T> call)
		{
			listeners.Add(call);
		}

		public void Invoke(T value)
		{
			listeners.ForEach(call => call(value));
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = string.Empty;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}

	public class Toggle : Behaviour
	{
		private bool value = true;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

		/// <summary>As in the engine, a change of value raises onValueChanged.</summary>
		public bool isOn
		{
			get { return value; }
			set
			{
				if (this.value != value)
				{
					this.value = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class Slider : Behaviour
	{
		public float value;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject;
	}
}

namespace TMPro
{
	using UnityEngine;

	public class TextMeshPro : Behaviour
	{
		public string text = string.Empty;
		public Color color = Color.white;
	}
}
