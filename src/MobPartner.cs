/*
 * Gives lazy singleton access: current finds the scene's instance once and caches it; if none
 * exists it returns null and searches again on the next access.
 */
using System;
using UnityEngine;

public class MobPartner : MonoBehaviour
{
	public static MobPartner current
	{
		get
		{
			if (MobPartner._instance == null)
			{
				MobPartner._instance = (UnityEngine.Object.FindObjectOfType(typeof(MobPartner)) as MobPartner);
			}
			return MobPartner._instance;
		}
	}

	private void Start()
	{
	}

	public void TrackInstall()
	{
	}

	private static MobPartner _instance;
}
