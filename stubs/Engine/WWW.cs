// Stand-in for the engine's WWW and WWWForm: real HTTP with HttpClient. When the SECTOR_SERVER setting
// names a server (the stand-in of stubs/Server), every request goes there instead, as
// SECTOR_SERVER/host/path?query, so that the server knows which service was asked.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public void AddField(string fieldName, string value)
		{
			fields[fieldName] = value;
		}
	}

	public class WWW
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		internal readonly Task task;
		/// <summary>As over a network, a download is in at the earliest two frames after it was asked for.</summary>
		internal readonly int startFrame = EngineLoop.frameCount;
		public string text = string.Empty;
		public string error;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			string server = Environment.GetEnvironmentVariable("SECTOR_SERVER");
			if (!string.IsNullOrEmpty(server))
			{
				url = server.TrimEnd('/') + "/" + url.Substring(url.IndexOf("://") + 3);
			}
			task = Load(url, form);
		}

		public bool isDone
		{
			get { return task.IsCompleted; }
		}

		private async Task Load(string url, WWWForm form)
		{
			try
			{
				HttpResponseMessage response = form == null
					? await client.GetAsync(url)
					: await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}
	}
}
