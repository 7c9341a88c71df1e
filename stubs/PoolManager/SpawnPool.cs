// Stand-in for PoolManager (PathologicalGames): a stand-in. A pool of reusable instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	/// <summary>
	/// Spawn reuses a despawned instance of the prefab or clones a new one, activates it under the
	/// pool's transform and broadcasts OnSpawned; Despawn broadcasts OnDespawned and deactivates.
	/// An instance with the game's SWActivatorScript is (de)activated through SWActivatorUtility,
	/// which is written for the pooled patterns (they require the script) and which nothing else
	/// calls, else directly.
	/// The pool's name is poolName, else its GameObject's name without "Pool".
	/// </summary>
	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();
		public readonly Dictionary<string, PrefabPool> prefabPools = new Dictionary<string, PrefabPool>();
		private readonly List<PrefabPool> pools = new List<PrefabPool>();

		public Transform group
		{
			get { return transform; }
		}

		private void Awake()
		{
			if (string.IsNullOrEmpty(poolName))
				poolName = gameObject.name.Replace("Pool", "");
			PoolManager.Pools.Add(this);
		}

		private void OnDestroy()
		{
			PoolManager.Pools.Remove(this);
		}

		public void CreatePrefabPool(PrefabPool prefabPool)
		{
			if (prefabPools.ContainsKey(prefabPool.prefab.name))
				return;
			prefabPool.spawnPool = this;
			pools.Add(prefabPool);
			prefabs[prefabPool.prefab.name] = prefabPool.prefab;
			prefabPools[prefabPool.prefab.name] = prefabPool;
			prefabPool.Preload();
		}

		public Transform Spawn(Transform prefab)
		{
			var prefabPool = pools.Find(p => p.prefab == prefab);
			if (prefabPool == null)
			{
				prefabPool = new PrefabPool(prefab);
				CreatePrefabPool(prefabPool);
			}
			Transform inst = prefabPool.SpawnInstance();
			inst.parent = group;
			inst.gameObject.BroadcastMessage("OnSpawned", null, SendMessageOptions.DontRequireReceiver);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			var prefabPool = pools.Find(p => p.spawned.Contains(instance));
			if (prefabPool == null)
			{
				Debug.LogError("SpawnPool " + poolName + ": " + instance.name + " was not spawned by this pool");
				return;
			}
			FastDespawn(instance, prefabPool);
		}

		/// <summary>Despawn when the caller already knows the instance's PrefabPool.</summary>
		public void FastDespawn(Transform instance, PrefabPool prefabPool)
		{
			if (!prefabPool.spawned.Remove(instance))
				return;
			instance.gameObject.BroadcastMessage("OnDespawned", null, SendMessageOptions.DontRequireReceiver);
			PrefabPool.SetActive(instance, false);
			instance.parent = group;
			prefabPool.despawned.Add(instance);
		}
	}

	/// <summary>The instances of one prefab in a pool. The cull and limit settings are kept only.</summary>
	public class PrefabPool
	{
		public Transform prefab;
		public int preloadAmount = 1;
		public bool cullDespawned;
		public int cullAbove = 50;
		public int cullDelay = 60;
		public int cullMaxPerPass = 5;
		public bool limitInstances;
		public int limitAmount = 100;

		internal SpawnPool spawnPool;
		internal readonly List<Transform> spawned = new List<Transform>();
		internal readonly List<Transform> despawned = new List<Transform>();
		private int totalCount;

		public PrefabPool(Transform prefab)
		{
			this.prefab = prefab;
		}

		internal void Preload()
		{
			while (totalCount < preloadAmount)
			{
				Transform inst = SpawnNew();
				SetActive(inst, false);
				despawned.Add(inst);
			}
		}

		internal Transform SpawnInstance()
		{
			despawned.RemoveAll(t => t == null);
			Transform inst;
			if (despawned.Count > 0)
			{
				inst = despawned[0];
				despawned.RemoveAt(0);
			}
			else
			{
				inst = SpawnNew();
			}
			inst.position = Vector3.zero;
			inst.rotation = Quaternion.identity;
			spawned.Add(inst);
			SetActive(inst, true);
			return inst;
		}

		internal static void SetActive(Transform inst, bool state)
		{
			if (!DordeNex.SWActivatorUtility.SetActive(inst.gameObject, state))
				inst.gameObject.SetActive(state);
		}

		private Transform SpawnNew()
		{
			var go = (GameObject)Object.Instantiate(prefab.gameObject);
			totalCount++;
			go.name += totalCount.ToString("#000");
			go.transform.parent = spawnPool.group;
			return go.transform;
		}
	}
}
