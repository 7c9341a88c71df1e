// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a file under the data folder. A stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class PlayerPrefs
	{
		// One line a key: kind (i, f or s), key and value, the strings in base64.
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(StandIn.DataFolder, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 3) continue;
						string key = Decode(parts[1]);
						if (parts[0] == "i") values[key] = int.Parse(parts[2], CultureInfo.InvariantCulture);
						else if (parts[0] == "f") values[key] = float.Parse(parts[2], CultureInfo.InvariantCulture);
						else values[key] = Decode(parts[2]);
					}
				return values;
			}
		}
		static string Encode(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s)); }
		static string Decode(string s) { return Encoding.UTF8.GetString(Convert.FromBase64String(s)); }

		static void Set(string key, object value)
		{
			Values[key] = value;
			Save();
		}
		static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			var lines = Values.Select(p =>
				p.Value is int i ? "i\t" + Encode(p.Key) + "\t" + i.ToString(CultureInfo.InvariantCulture) :
				p.Value is float f ? "f\t" + Encode(p.Key) + "\t" + f.ToString("R", CultureInfo.InvariantCulture) :
				"s\t" + Encode(p.Key) + "\t" + Encode((string)p.Value));
			File.WriteAllLines(FilePath, lines);
		}

		internal static void Forget() { values = null; loadedFrom = null; }
	}
}
