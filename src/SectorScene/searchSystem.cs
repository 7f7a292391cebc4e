using UnityEngine;

namespace SectorScene
{
	public class searchSystem : MonoBehaviour
	{
		/// <summary>How many search results have been paged past.</summary>
		public int skip = 0;

		public void resetSkip()
		{
			skip = 0;
		}
	}
}
