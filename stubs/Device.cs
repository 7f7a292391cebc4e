// Stand-ins for the device plug-ins the scripts ask: PreciseLocale (the device's language, from .NET's
// current UI culture), the auto-rotate setting that AndroidRotationLockUtil reads (set by the host),
// and RestSharp's HttpUtility.HtmlDecode, handed on to WebUtility.
using System.Globalization;
using System.Net;

public static class PreciseLocale
{
	public static string GetLanguage()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		return culture.Name == string.Empty ? "en" : culture.TwoLetterISOLanguageName;
	}
}

public static class AndroidRotationLockUtil
{
	public static bool autorotation = true;

	public static bool AllowAutorotation()
	{
		return autorotation;
	}
}

namespace RestSharp.Contrib
{
	public static class HttpUtility
	{
		public static string HtmlDecode(string s)
		{
			return WebUtility.HtmlDecode(s);
		}
	}
}
