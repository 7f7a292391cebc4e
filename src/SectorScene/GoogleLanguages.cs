namespace SectorScene
{
	/// <summary>A language of the dropdown: CODE holds the name it shows, LANGUAGE its code.</summary>
	public class GoogleLanguages
	{
		public string CODE;
		public string LANGUAGE;

		public GoogleLanguages(string code, string language)
		{
			CODE = code;
			LANGUAGE = language;
		}
	}
}
