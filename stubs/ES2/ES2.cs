// Stand-in for Easy Save 2 (ES2, ES2Settings): a real small replacement that keeps tagged values in files.
// "file?tag=name" addresses one value; a path without a tag is the whole file. A relative file lives under
// Application.persistentDataPath. Each file is one JSON object, tag -> value (System.Text.Json), not encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

/// <summary>Accepted and kept; the stand-in does not encrypt.</summary>
public class ES2Settings
{
	public bool encrypt;

	public string encryptionPassword;
}

public static class ES2
{
	public static void Save<T>(T value, string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		JsonObject tags = Read(file);
		tags[tag] = JsonSerializer.SerializeToNode(value);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, tags.ToJsonString());
	}

	public static T Load<T>(string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		JsonNode node;
		if (!Read(file).TryGetPropertyValue(tag, out node))
		{
			throw new InvalidOperationException("ES2: no tag '" + tag + "' in " + file);
		}
		return node.Deserialize<T>();
	}

	public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path, ES2Settings settings = null)
	{
		return Load<Dictionary<TKey, TValue>>(path, settings);
	}

	public static bool Exists(string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		if (tag == null)
		{
			return File.Exists(file);
		}
		return Read(file).ContainsKey(tag);
	}

	public static void Delete(string path, ES2Settings settings = null)
	{
		string tag;
		string file = Resolve(path, out tag);
		if (tag == null)
		{
			File.Delete(file);
			return;
		}
		JsonObject tags = Read(file);
		if (tags.Remove(tag))
		{
			File.WriteAllText(file, tags.ToJsonString());
		}
	}

	static string Resolve(string path, out string tag)
	{
		tag = null;
		int query = path.IndexOf('?');
		string file = query < 0 ? path : path.Substring(0, query);
		if (query >= 0)
		{
			foreach (string part in path.Substring(query + 1).Split('&'))
			{
				if (part.StartsWith("tag="))
				{
					tag = part.Substring(4);
				}
			}
		}
		return Path.IsPathRooted(file) ? file : Path.Combine(Application.persistentDataPath, file);
	}

	static JsonObject Read(string file)
	{
		if (!File.Exists(file))
		{
			return new JsonObject();
		}
		return JsonNode.Parse(File.ReadAllText(file)).AsObject();
	}
}
