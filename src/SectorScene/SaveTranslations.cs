/*
 * Pairs an English text with its translation.
 */
namespace SectorScene
{
	public class SaveTranslations
	{
		public string ENGLISH;
		public string TRANSLATION;

		public SaveTranslations(string english, string translation)
		{
			ENGLISH = english;
			TRANSLATION = translation;
		}
	}
}
