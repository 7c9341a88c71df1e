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
		// One line a key: the key in base64 and the int value (the scripts keep only ints here).
		static Dictionary<string, int> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(StandIn.DataFolder, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				string file = FilePath;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, int>();
				loadedFrom = file;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						string[] parts = line.Split('\t');
						if (parts.Length != 2) continue;
						values[Encoding.UTF8.GetString(Convert.FromBase64String(parts[0]))] = int.Parse(parts[1], CultureInfo.InvariantCulture);
					}
				return values;
			}
		}

		public static void SetInt(string key, int value)
		{
			Values[key] = value;
			File.WriteAllLines(FilePath, Values.Select(p =>
				Convert.ToBase64String(Encoding.UTF8.GetBytes(p.Key)) + "\t" + p.Value.ToString(CultureInfo.InvariantCulture)));
		}

		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }

		internal static void Forget() { values = null; loadedFrom = null; }
	}
}
