// Stand-in for the Unity engine (UnityEngine): WWW (reads file:// URLs and plain paths; any other URL ends with
// an error and is never contacted) and Ping (pings the host that UNITY_PING_HOST names, 127.0.0.1 when unset,
// never the address the code names). A stand-in.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		readonly byte[] data;
		Texture2D loadedTexture;
		AssetBundle loadedBundle;

		public WWW(string url)
		{
			this.url = url;
			string path = PathOf(url);
			if (path == null) error = "Cannot connect to destination host (stand-in: no network)";
			else if (!File.Exists(path)) error = "Couldn't open file " + path;
			else data = File.ReadAllBytes(path);
		}

		static string PathOf(string url)
		{
			if (url == null) return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
			return url.Contains("://") ? null : url;
		}

		readonly string url;
		public string error { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public int size { get { return data == null ? 0 : data.Length; } }
		public byte[] bytes { get { return data ?? new byte[0]; } }
		public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data); } }

		// A blank image: nothing is decoded or drawn.
		public Texture2D texture { get { return loadedTexture ?? (loadedTexture = new Texture2D(2, 2)); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (data == null) return null;
				return loadedBundle ?? (loadedBundle = new AssetBundle { name = Path.GetFileNameWithoutExtension(PathOf(url)) });
			}
		}

		public void Dispose() { }

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public sealed class Ping
	{
		public Ping(string address)
		{
			string host = Environment.GetEnvironmentVariable("UNITY_PING_HOST");
			if (string.IsNullOrEmpty(host)) host = "127.0.0.1";
			try
			{
				var reply = new System.Net.NetworkInformation.Ping().Send(host, 1000);
				time = reply.Status == System.Net.NetworkInformation.IPStatus.Success ? (int)reply.RoundtripTime : -1;
			}
			catch (Exception) { time = -1; }
		}

		// As in the engine, a ping with no reply is never done.
		public bool isDone { get { return time >= 0; } }
		public int time { get; private set; }
	}
}
