using System;
using PathologicalGames;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The prefabs of a run, as blank placeholders: the level's patterns (a PatternController with
	/// its start and end anchors), its LevelResources, and the objects that the game scene's pools
	/// Misc and Particles hold, which the code spawns by name. The level prefabs are registered by
	/// their Resources path, which the asset bundle loads of the level also find them by.
	/// The names are those of the level data (stubs/GameSparks/answers/files/level_01.json).
	/// </summary>
	public static class RunPrefabs
	{
		public const string Level = "Level_01";
		public static readonly string[] Patterns = {"Pattern_01", "Pattern_02", "Pattern_03", "Pattern_FlyEnd"};
		public static readonly string[] FlyPatterns = {"FlyPattern_01", "FlyPattern_02"};

		/// <summary>Pattern length: the end anchor's distance from the start anchor.</summary>
		public const float PatternLength = 30f;

		/// <summary>The Misc pool's objects, spawned by name, and the component each carries.</summary>
		static readonly (string name, Type component)[] Misc = {
			("Coin", typeof(CoinController)),
			("SafetyBridge", typeof(SafetyBridgeController)),
			("tk2dSpriteDummy", typeof(tk2dSprite)),
			("Digit", typeof(DigitController)),
			("CoinExplosion", typeof(CoinExplosionController)),
			("JumpOffFlash", typeof(tk2dSprite)),
			("FlyingCrown", typeof(FlyingCrownController)),
		};

		/// <summary>The Particles pool's effects, spawned by name.</summary>
		static readonly string[] Particles = {"Explosion", "klitzer", "KnobloidExplosion", "AirExplosion", "JumpEffect"};

		static string PoolPath(string pool, string name)
		{
			return "Example/Pools/" + pool + "/" + name;
		}

		public static void Register()
		{
			StandIn.RegisterPrefab("Prefabs/Levels/" + Level + "/LevelResources", () => Prefabs.One<LevelResources>("LevelResources"));
			// The pets' dash effect, loaded when a pet joins the run.
			StandIn.RegisterPrefab("Prefabs/Effects/DashEffect", () => new GameObject("DashEffect"));
			foreach (string name in Patterns) {
				string n = name;
				StandIn.RegisterPrefab("Prefabs/Levels/" + Level + "/" + n, () => Pattern(n));
			}
			foreach (string name in FlyPatterns) {
				string n = name;
				StandIn.RegisterPrefab("Prefabs/Levels/" + Level + "_Fly/" + n, () => Pattern(n));
			}
			foreach ((string name, Type component) in Misc) {
				string n = name;
				Type t = component;
				StandIn.RegisterPrefab(PoolPath("Misc", n), () => {
					GameObject go = new GameObject(n);
					go.AddComponent(t);
					return go;
				});
			}
			foreach (string name in Particles) {
				string n = name;
				StandIn.RegisterPrefab(PoolPath("Particles", n), () => Prefabs.One<ParticleSystem>(n));
			}
		}

		/// <summary>
		/// A pattern: its PatternController with a start anchor at its origin and an end anchor
		/// PatternLength further right. There is no ground in it: the runner falls.
		/// </summary>
		public static GameObject Pattern(string name)
		{
			GameObject go = new GameObject(name);
			PatternController pattern = go.AddComponent<PatternController>();
			pattern.startAnchor = Anchor(go, "StartAnchor", 0f);
			pattern.endAnchor = Anchor(go, "EndAnchor", PatternLength);
			pattern.storedStartAnchor = pattern.startAnchor;
			pattern.storedEndAnchor = pattern.endAnchor;
			// Found in the scene when the pattern wakes (Awake, Start): not wired in the prefab.
			Parts.Unset(pattern, "plc");
			Parts.Unset(pattern, "lg");
			return go;
		}

		static GameObject Anchor(GameObject pattern, string tag, float x)
		{
			GameObject anchor = Parts.Make(tag, pattern.transform);
			anchor.tag = tag;
			anchor.transform.localPosition = new Vector3(x, 0f, 0f);
			return anchor;
		}

		/// <summary>
		/// Gives the Misc and Particles pools the objects that their scene set holds (a real scene
		/// configures them in the pool's inspector); the level's pools are filled by LevelGenerator.
		/// </summary>
		public static void FillPools(SpawnPool misc, SpawnPool particles)
		{
			foreach ((string name, Type component) in Misc) {
				AddToPool(misc, PoolPath("Misc", name));
			}
			foreach (string name in Particles) {
				AddToPool(particles, PoolPath("Particles", name));
			}
		}

		static void AddToPool(SpawnPool pool, string path)
		{
			GameObject prefab = Resources.Load(path) as GameObject;
			PrefabPool prefabPool = new PrefabPool(prefab.transform);
			prefabPool.preloadAmount = 0;
			pool.CreatePrefabPool(prefabPool);
		}
	}
}
