using System;
using PathologicalGames;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The prefabs of a run, as blank placeholders: the level's patterns (a PatternController with
	/// its start and end anchors, coins, two enemies and a jump's landing), its LevelResources, and
	/// the objects that the game scene's pools Misc, Enemies and Particles hold, which the code spawns
	/// by name. The level prefabs are registered by their Resources path, which the asset bundle
	/// loads of the level also find them by.
	/// The names are those of the level data (stubs/GameSparks/answers/files/level_01.json).
	/// The tutorial's patterns (files/level_tut.json) hold its event triggers; its start answer names
	/// no bundles of its own, so they are loaded from the level's, by name.
	/// </summary>
	public static class RunPrefabs
	{
		public const string Level = "Level_01";
		public static readonly string[] Patterns = {"Pattern_01", "Pattern_02", "Pattern_03", "Pattern_FlyEnd"};
		public static readonly string[] FlyPatterns = {"FlyPattern_01", "FlyPattern_02"};
		public const string Tutorial = "Tutorial";

		/// <summary>Pattern length: the end anchor's distance from the start anchor.</summary>
		public const float PatternLength = 30f;

		/// <summary>
		/// The height the runner runs at: it is dropped from 100 by 1000 at the start
		/// (playerController.SetStartPosition) and no ground stops it.
		/// </summary>
		public const float RunnerHeight = -900f;

		/// <summary>The Misc pool's objects, spawned by name, and the components each carries.</summary>
		static readonly (string name, Type[] components)[] Misc = {
			("Coin", new[] {typeof(CoinController)}),
			("SafetyBridge", new[] {typeof(SafetyBridgeController)}),
			("tk2dSpriteDummy", new[] {typeof(tk2dSprite)}),
			("Digit", new[] {typeof(tk2dTextMesh), typeof(DigitController)}),
			("CoinExplosion", new[] {typeof(CoinExplosionController)}),
			("JumpOffFlash", new[] {typeof(tk2dSprite)}),
			("FlyingCrown", new[] {typeof(tk2dSpriteAnimator), typeof(FlyingCrownController)}),
		};

		/// <summary>The Enemies pool's enemy, spawned by a pattern's EnemyPlaceholder (a Garlian).</summary>
		const string Enemy = "Enemy_Garlic";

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
				StandIn.RegisterPrefab("Prefabs/Levels/" + Level + "/" + name, () => Pattern(name));
			}
			foreach (string name in FlyPatterns) {
				StandIn.RegisterPrefab("Prefabs/Levels/" + Level + "_Fly/" + name, () => Pattern(name));
			}
			StandIn.RegisterPrefab("Prefabs/Levels/" + Tutorial + "/Tutorial_Jump",
				() => TutorialPattern("Tutorial_Jump", Window("tut_jump", "Tutorial:Jump", WindowActionType.CharacterJump)));
			StandIn.RegisterPrefab("Prefabs/Levels/" + Tutorial + "/Tutorial_DoubleJump",
				() => TutorialPattern("Tutorial_DoubleJump", Window("tut_doublejump", "Tutorial:DoubleJump", WindowActionType.CharacterDoubleJump)));
			StandIn.RegisterPrefab("Prefabs/Levels/" + Tutorial + "/Tutorial_Flight",
				() => TutorialPattern("Tutorial_Flight", null, SWEventTriggerType.InitFlightMode));
			// The one flight pattern, placed at the camera's height (LevelGenerator.CreateFlyingLevel):
			// the flight ends, and on the way down the last window.
			StandIn.RegisterPrefab("Prefabs/Levels/" + Tutorial + "_Fly/TutorialFly_01", () => {
				GameObject go = TutorialPattern("TutorialFly_01", null, SWEventTriggerType.EndFlightMode, 0f);
				Trigger(go, 10f, 0f, SWEventTriggerType.PauseAndShowWindow, Window("tut_done", "Tutorial:Done", WindowActionType.LoadMainGame));
				return go;
			});
			foreach ((string name, Type[] components) in Misc) {
				StandIn.RegisterPrefab(PoolPath("Misc", name), () => {
					GameObject go = new GameObject(name);
					foreach (Type t in components) {
						go.AddComponent(t);
					}
					return go;
				});
			}
			foreach (string name in Particles) {
				StandIn.RegisterPrefab(PoolPath("Particles", name), () => Prefabs.One<ParticleSystem>(name));
			}
			StandIn.RegisterPrefab(PoolPath("Enemies", Enemy), Garlic);
		}

		/// <summary>
		/// A pattern: its PatternController with a start anchor at its origin and an end anchor
		/// PatternLength further right. There is no ground in it: the runner falls. On its way, at
		/// the runner's height: a row of coins, then a garlic enemy that the falling runner stomps and
		/// one whose body it runs into, and the mark where a jump over the pattern lands (a revive
		/// lands there).
		/// </summary>
		public static GameObject Pattern(string name)
		{
			GameObject go = EmptyPattern(name);
			for (int i = 0; i < 5; i++) {
				Coin(Place(go, "Coin", 4f + i, RunnerHeight));
			}
			// The placeholders' enemies are spawned when the pattern is activated. The first stands
			// low: the runner (fallen a fifth of a unit, its feet, on the mount, at its middle)
			// stomps its top and bounces up slowly, into the body of the second, which stands higher.
			PlaceEnemy(go, "EnemyPlaceholderStomped", 10f, RunnerHeight - 0.69f);
			PlaceEnemy(go, "EnemyPlaceholder", 12f, RunnerHeight + 0.12f);
			Anchor(go, "PetJumpEnd", PatternLength * 0.5f, RunnerHeight);
			return go;
		}

		/// <summary>
		/// A pattern's PatternController with its start anchor at its origin and its end anchor
		/// PatternLength further right.
		/// </summary>
		static GameObject EmptyPattern(string name)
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

		/// <summary>A tutorial pattern: an empty pattern with one event trigger early on, at height y.</summary>
		static GameObject TutorialPattern(string name, WindowTemplate window,
			SWEventTriggerType type = SWEventTriggerType.PauseAndShowWindow, float y = RunnerHeight)
		{
			GameObject go = EmptyPattern(name);
			Trigger(go, 6f, y, type, window);
			return go;
		}

		/// <summary>
		/// An event trigger: its type and window, as the editor fills them in, on a trigger box tall
		/// enough for the runner's body collider to pass through it whether it falls, jumps or flies.
		/// </summary>
		static void Trigger(GameObject pattern, float x, float y, SWEventTriggerType type, WindowTemplate window)
		{
			GameObject go = Place(pattern, "EventTrigger", x, y);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1f, 40f, 1f);
			SWEventTrigger trigger = go.AddComponent<SWEventTrigger>();
			trigger.triggerType = type;
			trigger.windowTemplate = window;
		}

		/// <summary>
		/// A tutorial window: its headline and description keys (KEY_headline and KEY_desc in en.loc),
		/// its tracking event and what closing it does.
		/// </summary>
		static WindowTemplate Window(string key, string trackingEvent, WindowActionType action)
		{
			WindowTemplate window = new WindowTemplate();
			window.headline = key + "_headline";
			window.description = key + "_desc";
			window.trackingEvent = trackingEvent;
			window.actionOnWindowClose = action;
			return window;
		}

		static void PlaceEnemy(GameObject pattern, string name, float x, float y)
		{
			EnemyPlaceholder enemy = Place(pattern, name, x, y).AddComponent<EnemyPlaceholder>();
			enemy.killColliderPriority = KillColliderPriority.Kill;
			Parts.Unset(enemy, "enemyController");
		}

		static GameObject Anchor(GameObject pattern, string tag, float x, float y = 0f)
		{
			GameObject anchor = Place(pattern, tag, x, y);
			anchor.tag = tag;
			return anchor;
		}

		static GameObject Place(GameObject pattern, string name, float x, float y)
		{
			GameObject go = Parts.Make(name, pattern.transform);
			go.transform.localPosition = new Vector3(x, y, 0f);
			return go;
		}

		/// <summary>A coin: its sprite, and the renderer and trigger that its activation switches on.</summary>
		static void Coin(GameObject go)
		{
			go.AddComponent<tk2dSprite>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<CoinController>();
		}

		/// <summary>
		/// The garlic enemy, standing on its origin: a kill collider over its body and a jump
		/// collider on top, where a falling runner's feet stomp it.
		/// </summary>
		static GameObject Garlic()
		{
			GameObject go = new GameObject(Enemy);
			// Its placeholder is handed on when it is spawned, its colliders' controller when it starts.
			Parts.Unset(go.AddComponent<EnemyController>(), "enemyPlaceholder");
			EnemyCollider(go, "KillCollider", EnemyColliderType.KillCollider, 0.33f, 0.66f).tag = "EnemyKillCollider";
			EnemyCollider(go, "JumpCollider", EnemyColliderType.JumpCollider, 0.76f, 0.2f);
			return go;
		}

		static GameObject EnemyCollider(GameObject enemy, string name, EnemyColliderType type, float y, float height)
		{
			GameObject go = Parts.Make(name, enemy.transform);
			go.transform.localPosition = new Vector3(0f, y, 0f);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.66f, height, 1f);
			EnemyColliderController collider = go.AddComponent<EnemyColliderController>();
			collider.colliderType = type;
			Parts.Unset(collider, "ec");
			return go;
		}

		/// <summary>
		/// Gives the Misc, Enemies and Particles pools the objects that their scene set holds (a real
		/// scene configures them in the pool's inspector); the level's pools are filled by
		/// LevelGenerator.
		/// </summary>
		public static void FillPools(SpawnPool misc, SpawnPool enemies, SpawnPool particles)
		{
			foreach ((string name, Type[] components) in Misc) {
				AddToPool(misc, PoolPath("Misc", name));
			}
			AddToPool(enemies, PoolPath("Enemies", Enemy));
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
