// Stand-in for the three services the scripts call: the star catalogue (www.galaxydata.example), the
// encyclopedia (LANG.wikipedia.org) and the app's own server (www.sector-viewer.example). One HTTP
// server on this machine answers all three from data.json beside it; the engine's WWW stand-in sends
// each request to it as /host/path?query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

/// <summary>
/// Answers each request from one JSON tree: Start accepts requests in a background loop, and
/// Respond takes the first path segment as the host the client asked for and hands the request to
/// Catalogue, Encyclopedia or AppServer. A handler that returns null, or that throws, becomes a 404
/// with the text "Not found"; any other answer goes out as a 200.
/// </summary>
public static class StubServer
{
	/// <summary>
	/// Read once, from the embedded resource named data.json, when the class is first used; the
	/// handlers only read this tree.
	/// </summary>
	private static readonly JsonNode data = JsonNode.Parse(typeof(StubServer).Assembly.GetManifestResourceStream("data.json"));

	/// <summary>Starts listening at a loopback address such as http://127.0.0.1:5080.</summary>
	public static HttpListener Start(string address)
	{
		HttpListener listener = new HttpListener();
		// HttpListener prefixes must end in a slash, so one is added whether or not the address
		// already has one.
		listener.Prefixes.Add(address.TrimEnd('/') + "/");
		listener.Start();
		// The loop answers one request before accepting the next, and Start returns as soon as the
		// listener has started.
		Task.Run(async () =>
		{
			while (listener.IsListening)
			{
				Respond(await listener.GetContextAsync());
			}
		});
		return listener;
	}

	private static Dictionary<string, string> Fields(string text)
	{
		return text.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(pair => pair.Split('=', 2))
			.ToDictionary(pair => WebUtility.UrlDecode(pair[0]), pair => pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : string.Empty);
	}

	private static void Respond(HttpListenerContext context)
	{
		string[] url = context.Request.RawUrl.Split('?', 2);
		string[] path = url[0].Trim('/').Split('/');
		Dictionary<string, string> query = Fields(url.Length > 1 ? url[1] : string.Empty);
		string answer;
		try
		{
			answer = path[0] == "www.galaxydata.example" ? Catalogue(path)
				: path[0].EndsWith(".wikipedia.org") ? Encyclopedia(path[0].Split('.')[0], query)
				: path[0] == "www.sector-viewer.example" ? AppServer(path, context.Request)
				: null;
		}
		catch (Exception)
		{
			// A segment or query key that a handler expects but the request lacks throws here and
			// so gives 404, as an unknown host does.
			answer = null;
		}
		context.Response.StatusCode = answer == null ? 404 : 200;
		byte[] body = Encoding.UTF8.GetBytes(answer ?? "Not found");
		context.Response.OutputStream.Write(body);
		context.Response.Close();
	}

	private static string Catalogue(string[] path)
	{
		if (path[1] == "getSector")
		{
			// The three segments after getSector form the sector key, as in "1/2/3"; an unknown
			// sector gives an empty array with status 200.
			return (data["sectors"][path[2] + "/" + path[3] + "/" + path[4]] ?? new JsonArray()).ToJsonString();
		}
		JsonNode info = data["objects"][path[2]];
		// DeepClone is needed because a node that already has a parent cannot be added to a new
		// array or object.
		return info == null ? null : new JsonArray(info.DeepClone()).ToJsonString();
	}

	/// <summary>The query API's answer for one title: its extract or its language links.</summary>
	private static string Encyclopedia(string language, Dictionary<string, string> query)
	{
		string title = query["titles"];
		JsonObject pages = data["wiki"][language].AsObject();
		// The page id is the title's 1-based position among the language's pages, so the third
		// title gets "3"; a title that is absent gets "-1" and a "missing" field.
		int index = pages.Select(page => page.Key).ToList().IndexOf(title);
		string id = index < 0 ? "-1" : (index + 1).ToString();
		JsonObject page = new JsonObject { ["ns"] = 0, ["title"] = title };
		if (index < 0)
		{
			page["missing"] = string.Empty;
		}
		else if (query["prop"] == "extracts")
		{
			page["title"] = pages[title]["title"].GetValue<string>();
			page["extract"] = pages[title]["extract"].GetValue<string>();
		}
		else
		{
			// The stored links object, language to title, becomes an array of objects with "lang"
			// and "*".
			page["langlinks"] = new JsonArray(pages[title]["langlinks"].AsObject()
				.Select(link => (JsonNode)new JsonObject { ["lang"] = link.Key, ["*"] = link.Value.GetValue<string>() }).ToArray());
		}
		return new JsonObject
		{
			["batchcomplete"] = string.Empty,
			["query"] = new JsonObject { ["pageids"] = new JsonArray(id), ["pages"] = new JsonObject { [id] = page } }
		}.ToJsonString();
	}

	private static string AppServer(string[] path, HttpListenerRequest request)
	{
		if (path[1] == "checkConnection")
		{
			return "OK";
		}
		if (path[1] == "getGoogleLanguages")
		{
			// An unknown language code falls back to the English list.
			JsonNode languages = data["languages"][path[2]] ?? data["languages"]["en"];
			return new JsonObject { ["data"] = new JsonObject { ["languages"] = languages.DeepClone() } }.ToJsonString();
		}
		if (path[1] == "GoogleTranslation")
		{
			Dictionary<string, string> form = Fields(new StreamReader(request.InputStream).ReadToEnd());
			// An unknown target gives an empty word table, so every text comes back unchanged.
			JsonNode words = data["words"][form["target"]] ?? new JsonObject();
			// Texts joined by "&q=" are answered in order, each with its English text and its
			// translation.
			return new JsonArray(form["text"].Split("&q=", StringSplitOptions.RemoveEmptyEntries)
				.Select(text => (JsonNode)new JsonObject { ["english"] = text, ["translatedText"] = Translate(text, words) }).ToArray()).ToJsonString();
		}
		return null;
	}

	/// <summary>Word by word from the table; a word it lacks stays as it is, and so do full stops.</summary>
	private static string Translate(string text, JsonNode words)
	{
		return string.Join(" ", text.Split(' ').Select(word =>
		{
			// Trailing question marks and commas are also kept: "stars?" is looked up as "stars"
			// and gets its "?" back.
			string bare = word.TrimEnd('.', '?', ',');
			return (words[bare]?.GetValue<string>() ?? bare) + word.Substring(bare.Length);
		}));
	}
}
