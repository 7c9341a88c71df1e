/*
 * Plays MasterAudio sound groups when a tk2d UI item is pressed, released or clicked, and uses
 * each assigned GameObject's name as the group name. OnEnable subscribes one handler for each
 * assigned sound, and OnDisable removes the same set. A press-down always plays a sound: when no
 * down sound is assigned, it falls back to the fixed "Button Down" group.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("Scripts/SWUIMasterAudioItem")]
public class SWUIMasterAudioItem : tk2dUIBaseItemControl
{
	public GameObject 						downButtonSound;
	public GameObject 						upButtonSound;
	public GameObject 						clickButtonSound;
	public GameObject 						releaseButtonSound;
	
	void OnEnable()
	{
		if(uiItem)
		{
			if(downButtonSound != null)
			{
				uiItem.OnDown += PlayDownSound;
			}
			else
			{
				uiItem.OnDown += PlayDefaultDownSound;
			}
			if(upButtonSound != null)
			{
				uiItem.OnUp += PlayUpSound;
			}
			if(clickButtonSound != null)
			{
				uiItem.OnClick += PlayClickSound;
			}
			if(releaseButtonSound != null)
			{
				uiItem.OnRelease += PlayReleaseSound;
			}
		}
	}
	
	/// <summary>
	/// The same null checks as OnEnable decide which handlers to remove. The sound fields must
	/// therefore keep their null or assigned state while the component is enabled, or the removals
	/// won't match the additions.
	/// </summary>
	void OnDisable()
	{
		if(uiItem)
		{
			if(downButtonSound != null)
			{
				uiItem.OnDown -= PlayDownSound;
			}
			else
			{
				uiItem.OnDown -= PlayDefaultDownSound;
			}
			if(upButtonSound != null)
			{
				uiItem.OnUp -= PlayUpSound;
			}
			if(clickButtonSound != null)
			{
				uiItem.OnClick -= PlayClickSound;
			}
			if(releaseButtonSound != null)
			{
				uiItem.OnRelease -= PlayReleaseSound;
			}
		}
	}

	private void PlayDefaultDownSound()
	{
		MasterAudio.PlaySound("Button Down");
	}

	/// <summary>
	/// The GameObject itself is never played; only its name is passed as the MasterAudio group key.
	/// </summary>
	private void PlayDownSound()
	{
		MasterAudio.PlaySound(downButtonSound.name);
	}

	private void PlayUpSound()
	{
		MasterAudio.PlaySound(upButtonSound.name);
	}

	private void PlayClickSound()
	{
		MasterAudio.PlaySound(clickButtonSound.name);
	}

	private void PlayReleaseSound()
	{
		MasterAudio.PlaySound(releaseButtonSound.name);
	}
}
