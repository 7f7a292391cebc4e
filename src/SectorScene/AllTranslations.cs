using System;
using UnityEngine;

namespace SectorScene
{
	/// <summary>A translatable UI text: GO_TYPE is "Switch", "Checkbox" or "Text".</summary>
	[Serializable]
	public class AllTranslations
	{
		public string ENGLISH_TEXT;
		public string GO_TYPE;
		public GameObject GO;
	}
}
