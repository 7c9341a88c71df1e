/*
 * Carries the CoinGroup assigned to a spawned coin group; its hooks are empty.
 */
using UnityEngine;

public class CoinGroupController : MonoBehaviour
{
	[HideInInspector]
	public CoinGroup coinGroup;


	void OnSpawned()
	{
	}

	void Start()
	{
	}
}
