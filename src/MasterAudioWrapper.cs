/*
 * Tears down audio: Kill stops the playlist, immediately destroys the playlist controller's object
 * if one exists, then destroys this object.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MasterAudioWrapper : MonoBehaviour
{
	private void Awake()
	{
	}

	public void Kill()
	{
		MasterAudio.StopPlaylist();
		if (MasterAudio.OnlyPlaylistController != null)
		{
			UnityEngine.Object.DestroyImmediate(MasterAudio.OnlyPlaylistController.gameObject);
		}
		UnityEngine.Object.DestroyImmediate(base.gameObject);
	}
}
