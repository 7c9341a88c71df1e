/*
 * Holds inspector-hidden references and settings for a test scene; the static TestSetup property
 * searches the scene on every access and returns an active instance, or null when none exists.
 */
using UnityEngine;

public class _TestSetup : MonoBehaviour {
	
	[HideInInspector]
	public PetController RunningPet;
	[HideInInspector]
	public PetController FlyingPet;
	[HideInInspector]
	public MountController Mount;
	[HideInInspector]
	public SkeletonAnimation Character;
	[HideInInspector]
	public EventItemController eventItem;
	[HideInInspector]
	public bool showEnemyBoss = false;
	[HideInInspector]
	public EnemyBossController enemyBossController; 
	[HideInInspector]
	public int MountVisualLevel=1;

	public static _TestSetup TestSetup {
		get {
			return GameObject.FindObjectOfType<_TestSetup>();
		}
	}

	void Start () {
	
	}
}
