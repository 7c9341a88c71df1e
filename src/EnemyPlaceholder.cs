/*
 * Marks a spot in a level pattern where an enemy belongs, and swaps in a pooled enemy instance
 * when asked. ExchangePlaceholderWithEnemy spawns an instance from the "Enemies" pool by type, or
 * reuses the one already linked. It puts the instance under the same parent, copies the spawn
 * settings into its EnemyController and links the two both ways. despawnEnemy undoes the link and
 * returns the instance to the pool; EnemyController.EnemyDied calls it, and so does the
 * placeholder's own despawn. OnDrawGizmos draws editor markers for each type.
 */
using PathologicalGames;
using UnityEngine;

public class EnemyPlaceholder : MonoBehaviour {

	[HideInInspector]
	public EnemyPlaceholderType epType;
	[HideInInspector]
	public CrownType crownType;
	private LevelGenerator lg;
	[HideInInspector]
	public KillColliderPriority killColliderPriority;
	
	[HideInInspector]
	public EnemyController enemyController;
	[HideInInspector]
	public int points = 10;
	[HideInInspector]
	public float warnTime = 3f;
	
	private void Awake() {
		// despawnEnemy uses the level generator's transform as the parent to put the instance
		// under.
		lg = SWGM.shared.lg;
	}

	private void Start() {
	}
	
	/// <summary>
	/// Returning the placeholder also returns its enemy, so no live enemy is left without its
	/// placeholder.
	/// </summary>
	private void OnAboutToDespawn() {
		despawnEnemy();
	}

	private void OnDespawned() {
	}
	
	private void OnDrawGizmos() {
		if (epType == EnemyPlaceholderType.Garlian) {
			Gizmos.DrawIcon(transform.position, "epc_garlian");
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position + new Vector3(0, -0.12f, 0), 0.33f);
			Gizmos.DrawLine(new Vector3(transform.position.x - 0.2f, transform.position.y - 0.317f, 1f), new Vector3(transform.position.x + 0.2f, transform.position.y - 0.317f, 1f));
		} else if (epType == EnemyPlaceholderType.GhostCloud) {
			Gizmos.DrawIcon(transform.position, "epc_cloud");
			Gizmos.DrawWireCube(transform.position + new Vector3(-0.02f, 0.05f, 0), new Vector3(1.1f, 0.63f, 1f));
		} else if (epType == EnemyPlaceholderType.Rocket) {
			Gizmos.DrawIcon(transform.position, "epc_rocket");
			Gizmos.DrawWireCube(transform.position + new Vector3(0.01f, 0), new Vector3(0.78f, 0.64f, 1f));
		} else if (epType == EnemyPlaceholderType.Hand) {
			Gizmos.DrawIcon(transform.position, "epc_zombiehand");
			Gizmos.DrawWireCube(transform.position + new Vector3(-0.02f, 0.109999985f, 0), new Vector3(0.56f, 0.95f, 1f));
		} else if (epType == EnemyPlaceholderType.BigGarlian) {
			Gizmos.DrawIcon(transform.position + Vector3.up * 0.5f, "epc_garlian_big");
			Gizmos.color = Color.magenta;
			Gizmos.DrawWireSphere(transform.position + new Vector3(0, 0.76f, 0), 0.33f);
			Gizmos.DrawLine(new Vector3(transform.position.x - 0.2f, transform.position.y + 0.1f, 1f), new Vector3(transform.position.x + 0.2f, transform.position.y + 0.1f, 1f));
		} else if (epType == EnemyPlaceholderType.UFO) {
			Gizmos.DrawIcon(transform.position, "epc_ufo");
			Gizmos.DrawWireSphere(transform.position + new Vector3(0, 0, 0), 0.74f);
		}
	}
	
	public GameObject ExchangePlaceholderWithEnemy() {
		return ExchangePlaceholderWithEnemy(false);
	}

	public void despawnEnemy() {
		if (enemyController != null) {
			enemyController.ResetBeforeDespawn();
			// Moves the instance under the level generator before despawning, so it no longer
			// hangs under the placeholder's parent.
			enemyController.transform.parent = lg.transform;
			PoolManager.Pools["Enemies"].Despawn(enemyController.transform);
			// Clearing both links makes the next exchange spawn a new instance instead of reusing
			// a pooled one.
			enemyController.enemyPlaceholder = null;
			enemyController = null;
		}
	}
	
	public GameObject ExchangePlaceholderWithEnemy(bool destroySource) {
		string name = GetEnemyPrefabName(epType);
		// The z is fixed at -0.3 and the per-type offset is subtracted. Example: a Garlian at
		// local y 2 ends up at 1.66943.
		Vector3 localPos = new Vector3(transform.localPosition.x, transform.localPosition.y, -0.3f) - GetEnemyOffset(epType);

		Transform enemyTransform = null;
		// An instance that is still linked is reactivated rather than spawned a second time.
		if (enemyController == null) {
			enemyTransform = PoolManager.Pools["Enemies"].Spawn(PoolManager.Pools["Enemies"].prefabs[name]);
		} else {
			enemyTransform = enemyController.transform;
			enemyTransform.gameObject.SetActive(true);
		}

		GameObject newEnemy = enemyTransform.gameObject;
		// The instance shares the placeholder's parent, so localPos stays in the same space.
		enemyTransform.parent = transform.parent;
		newEnemy.transform.localPosition = localPos;
		EnemyController ec = newEnemy.GetComponent<EnemyController>();
		ec.enemyType = epType;
		ec.killColliderPriority = killColliderPriority;

		enemyController = ec;
		ec.enemyPlaceholder = this;
		ec.warnTime = warnTime;
		ec.points = points;
		ec.crownType = crownType;

		if (destroySource) {
			Destroy(gameObject);
		}
		return newEnemy;
	}

	/// <summary>
	/// Only Garlian and Hand are shifted. Every other type gets a zero offset.
	/// </summary>
	public static Vector3 GetEnemyOffset(EnemyPlaceholderType eType) {
		switch(eType) {
		case EnemyPlaceholderType.Garlian:
			return new Vector3(0, 0.33057f, 0);
		case EnemyPlaceholderType.GhostCloud:
			break;
		case EnemyPlaceholderType.Hand:
			return new Vector3(0, 0.27f, 0);
		}
		return Vector3.zero;
	}

	public static string GetEnemyPrefabName(EnemyPlaceholderType eType) {
		string name = null;
		switch(eType) {
		case EnemyPlaceholderType.Garlian:
			name = "Enemy_Garlic";
			break;
		case EnemyPlaceholderType.GhostCloud:
			name = "Enemy_Cloud";
			break;
		case EnemyPlaceholderType.Rocket:
			name = "Enemy_Rocket";
			break;
		case EnemyPlaceholderType.Hand:
			name = "Enemy_Hand";
			break;
		case EnemyPlaceholderType.BigGarlian:
			name = "Enemy_Garlic_Big";
			break;
		case EnemyPlaceholderType.UFO:
			name = "Enemy_Ufo";
			break;
		}
		return name;
	}
}
