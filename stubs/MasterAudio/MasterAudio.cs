// Stand-in for Master Audio (DarkTonic.MasterAudio): a stand-in. Calls are accepted; nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	/// <summary>
	/// Sound and playlist calls. Each sound group gets a silent variation object with an
	/// AudioSource, so callers may adjust what a play returned. The playlist calls act on the
	/// PlaylistController in the scene, if there is one.
	/// </summary>
	public class MasterAudio : MonoBehaviour
	{
		public class Playlist
		{
			public string playlistName;
		}

		private static readonly Dictionary<string, SoundGroupVariation> variations = new Dictionary<string, SoundGroupVariation>();

		public static float MasterVolumeLevel { get; set; } = 1f;
		public static float PlaylistMasterVolume { get; set; } = 1f;

		public static PlaylistController OnlyPlaylistController
		{
			get { return PlaylistController.Instances.Find(c => c != null); }
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false)
		{
			SoundGroupVariation variation;
			if (!variations.TryGetValue(sType, out variation) || variation == null)
			{
				var go = new GameObject(sType);
				DontDestroyOnLoad(go);
				go.AddComponent<AudioSource>();
				variation = go.AddComponent<SoundGroupVariation>();
				variations[sType] = variation;
			}
			return new PlaySoundResult { ActingVariation = variation };
		}

		public static void StopAllOfSound(string sType)
		{
		}

		public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true)
		{
			var controller = OnlyPlaylistController;
			if (controller == null)
			{
				Debug.LogError("MasterAudio: there is no Playlist Controller in the scene");
				return;
			}
			controller.CurrentPlaylist = new Playlist { playlistName = playlistName };
		}

		public static void StartPlaylist(string playlistName)
		{
			ChangePlaylistByName(playlistName);
		}

		public static void StopPlaylist()
		{
		}

		public static void MuteAllPlaylists()
		{
		}

		public static void UnmuteAllPlaylists()
		{
		}
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	/// <summary>The object that a sound plays on; it carries an AudioSource.</summary>
	public class SoundGroupVariation : MonoBehaviour
	{
		public void Stop()
		{
		}
	}

	/// <summary>Holds the current playlist and the AudioSource that music would play from.</summary>
	public class PlaylistController : MonoBehaviour
	{
		internal static readonly List<PlaylistController> Instances = new List<PlaylistController>();

		public MasterAudio.Playlist CurrentPlaylist { get; internal set; }

		public string PlaylistName
		{
			get { return CurrentPlaylist != null ? CurrentPlaylist.playlistName : null; }
		}

		public AudioSource CurrentPlaylistSource
		{
			get
			{
				var source = GetComponent<AudioSource>();
				return source != null ? source : gameObject.AddComponent<AudioSource>();
			}
		}

		private void Awake()
		{
			Instances.Add(this);
		}

		private void OnDestroy()
		{
			Instances.Remove(this);
		}
	}

	/// <summary>A group of custom events, as ICustomEventReceiver lists them.</summary>
	public class AudioEventGroup
	{
	}
}
