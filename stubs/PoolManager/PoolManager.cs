// Stand-in for PoolManager (PathologicalGames): a stand-in. The registry of spawn pools.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	/// <summary>The live pools by name. A SpawnPool adds itself when it wakes and leaves when destroyed.</summary>
	public class SpawnPoolsDict
	{
		private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

		public SpawnPool this[string key]
		{
			get { return pools[key]; }
		}

		public bool ContainsKey(string poolName)
		{
			return pools.ContainsKey(poolName);
		}

		/// <summary>Makes a GameObject named poolName + "Pool" carrying a new SpawnPool.</summary>
		public SpawnPool Create(string poolName)
		{
			var owner = new GameObject(poolName + "Pool");
			return owner.AddComponent<SpawnPool>();
		}

		internal void Add(SpawnPool pool)
		{
			pools[pool.poolName] = pool;
		}

		internal void Remove(SpawnPool pool)
		{
			if (pools.TryGetValue(pool.poolName, out var registered) && ReferenceEquals(registered, pool))
				pools.Remove(pool.poolName);
		}
	}
}
