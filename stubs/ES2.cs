// Stand-in for Easy Save 2: values saved under "file?tag=name" identifiers, kept as JSON in one file
// per name under Application.persistentDataPath, so that a later start reads what an earlier one saved.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

public static class ES2
{
	private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

	private static string PathOf(string identifier, out string tag)
	{
		string[] parts = identifier.Split("?tag=");
		tag = parts[1];
		return Path.Combine(Application.persistentDataPath, parts[0]);
	}

	private static JsonObject Read(string path)
	{
		return File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsObject() : new JsonObject();
	}

	public static void Save<T>(T value, string identifier)
	{
		string path = PathOf(identifier, out string tag);
		JsonObject file = Read(path);
		file[tag] = JsonSerializer.SerializeToNode(value, options);
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
		File.WriteAllText(path, file.ToJsonString());
	}

	/// <summary>As Easy Save does, loading a tag that was never saved throws.</summary>
	public static T Load<T>(string identifier)
	{
		string path = PathOf(identifier, out string tag);
		JsonNode value = Read(path)[tag] ?? throw new KeyNotFoundException("Tag " + tag + " does not exist in " + path);
		return value.Deserialize<T>(options);
	}

	public static List<T> LoadList<T>(string identifier)
	{
		return Load<List<T>>(identifier);
	}

	public static bool Exists(string identifier)
	{
		string path = PathOf(identifier, out string tag);
		return Read(path).ContainsKey(tag);
	}

	public static void Delete(string identifier)
	{
		string path = PathOf(identifier, out string tag);
		JsonObject file = Read(path);
		file.Remove(tag);
		File.WriteAllText(path, file.ToJsonString());
	}
}
