// Stand-in for the Lang localization library (Lang, LangDictionary): a real small replacement.
// A dictionary named N reads Application.persistentDataPath + "/N.loc", the file the game downloads and saves there
// (ResourcesDownloadManager.GetLocalizationPath). Its format: one "key=value" line a text, split at the first '=';
// "\n" in a value is a line break; lines without '=' are skipped. The file holds the selected language's texts.
// A missing file or key gives the fallback, or the key itself when no fallback is given.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LangDictionary
{
	readonly string name;
	string loadedFile;
	Dictionary<string, string> texts;

	public LangDictionary(string name)
	{
		this.name = name;
	}

	/// <summary>(Re)reads the dictionary's .loc file.</summary>
	public void InitDictionary()
	{
		texts = new Dictionary<string, string>();
		loadedFile = FilePath();
		if (!File.Exists(loadedFile))
		{
			return;
		}
		foreach (string line in File.ReadAllLines(loadedFile))
		{
			int separator = line.IndexOf('=');
			if (separator > 0)
			{
				texts[line.Substring(0, separator)] = line.Substring(separator + 1).Replace("\\n", "\n");
			}
		}
	}

	public bool TryGetText(string key, out string text)
	{
		if (texts == null || loadedFile != FilePath())
		{
			InitDictionary();
		}
		return texts.TryGetValue(key, out text);
	}

	/// <summary>The data folder can change (a host or test sets a new one); the file then is read anew.</summary>
	string FilePath()
	{
		return Path.Combine(Application.persistentDataPath, name + ".loc");
	}
}

public static class Lang
{
	public enum LanguageCode
	{
		EN,
		RU
	}

	static readonly Dictionary<string, LangDictionary> dictionaries = new Dictionary<string, LangDictionary>();

	public static LanguageCode selectedLanguage
	{
		get
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Russian: return LanguageCode.RU;
			default: return LanguageCode.EN;
			}
		}
	}

	public static LangDictionary GetDictionary(string dictionaryName)
	{
		LangDictionary dictionary;
		if (!dictionaries.TryGetValue(dictionaryName, out dictionary))
		{
			dictionary = new LangDictionary(dictionaryName);
			dictionaries[dictionaryName] = dictionary;
		}
		return dictionary;
	}

	public static string GetText(string dictionaryName, string key, string fallback)
	{
		string text;
		if (key != null && GetDictionary(dictionaryName).TryGetText(key, out text))
		{
			return text;
		}
		return fallback;
	}

	public static string GetText(string dictionaryName, string key)
	{
		return GetText(dictionaryName, key, key);
	}
}
