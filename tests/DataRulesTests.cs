using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using PathologicalGames;
using UnityEngine;
using Xunit;

// Level data and server numbers as the game reads them: JSON text decoded by SWMiniJSON, level ids
// turned back into pattern names by LevelGenerator, numbers read through SWHelper's Safe*Cast.
public class DataRulesTests
{
	static string DataFolder([CallerFilePath] string file = "")
	{
		return Path.Combine(Path.GetDirectoryName(file), "data");
	}

	// As in the game scene: the downloaded level data is in SWGM.shared.htCurLevel when the
	// LevelGenerator wakes, next to the player.
	static LevelGenerator WakeLevelGenerator(Hashtable levelData, Hashtable secondLevelData = null)
	{
		new GameObject("Player").AddComponent<playerController>();
		SWGM.shared.htCurLevel = levelData;
		SWGM.shared.htCurLevel2 = secondLevelData;
		return new GameObject("LevelGenerator").AddComponent<LevelGenerator>();
	}

	static string PatternName(Hashtable level, string table, int key, int index = 0)
	{
		return (string)((Hashtable)((ArrayList)((Hashtable)level[table])[key])[index])["pn"];
	}

	// On a device whose language writes decimals with a comma, the level's numbers stay as written.
	[Fact]
	public void LevelDataFromTextAssetNamesItsPatternsThroughDrf()
	{
		StandIn.Reset();
		StandIn.ResourcesFolder = DataFolder();
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		Hashtable level;
		LevelGenerator lg;
		try {
			level = LevelGenerator.LoadLevelDataFromResources("DataRules");
			lg = WakeLevelGenerator(level);
		} finally {
			CultureInfo.CurrentCulture = culture;
		}

		// Ids arrive as numbers or strings; both find their name.
		Assert.Equal("Pat_Bridge", PatternName(level, "Patterns", 1));
		Assert.Equal("Pat_Rocks", PatternName(level, "Patterns", 1, 1));
		Assert.Equal("Fly_Clouds", PatternName(level, "FlyPatterns", 1));
		Assert.Equal(new[] { "Pat_Bridge", "Pat_Rocks" }, SortedKeys((Hashtable)level["preload"]));
		Assert.Equal(new[] { "Fly_Clouds" }, SortedKeys((Hashtable)level["preloadFly"]));
		// Pattern rules are keyed by name and exclude by name; the rules of an unknown id are dropped.
		Hashtable rules = (Hashtable)level["pdat"];
		Assert.Equal(new[] { "Pat_Bridge", "Pat_Rocks" }, SortedKeys(rules));
		Assert.Equal(new ArrayList { "Pat_Bridge" }, (ArrayList)((Hashtable)rules["Pat_Bridge"])["xcfp"]);
		Assert.Equal(new ArrayList { "Pat_Rocks" }, (ArrayList)((Hashtable)rules["Pat_Rocks"])["xcfp"]);
		// The run's numbers come from the same data.
		Assert.Equal(6.5f, SWGM.shared.pc.speed);
		Assert.Equal(50, lg.coinsForNextFlightMode);
		Assert.Equal(1.5f, lg.multiForNextFlightMode);
		Assert.Equal("Level_02", lg.currentLevel);
	}

	// After flight mode the run goes on with the second level's data: its pattern rules still
	// apply. Each pattern excludes itself ("xcfp"), so the picks alternate.
	[Fact]
	public void SecondLevelKeepsItsPatternRules()
	{
		StandIn.Reset();
		StandIn.ResourcesFolder = DataFolder();
		new GameObject("GameLayer");
		LevelGenerator lg = WakeLevelGenerator(LevelGenerator.LoadLevelDataFromResources("DataRules"),
			LevelGenerator.LoadLevelDataFromResources("DataRules"));
		lg.plc = new GameObject("PatternLayer").AddComponent<PatternLayerController>();
		lg.lastAnchor = new GameObject("Anchor");
		SpawnPool pool = PoolManager.Pools.Create("Patterns");
		foreach (string name in new[] { "Pat_Bridge", "Pat_Rocks" }) {
			GameObject prefab = new GameObject(name);
			prefab.SetActive(false);
			prefab.AddComponent<PatternController>();
			pool.CreatePrefabPool(new PrefabPool(prefab.transform));
		}

		lg.SwitchToSecondLevel();

		for (int i = 0; i < 16; i++) {
			string last = lg.lastAddedPattern;
			lg.AddNextRandomPattern(true);
			Assert.NotEqual(last, lg.lastAddedPattern);
		}
	}

	// A pattern going back to its pool sends its placeholders' objects back to theirs.
	[Fact]
	public void DespawnedPatternReturnsWhatItsPlaceholdersSpawned()
	{
		StandIn.Reset();
		StandIn.ResourcesFolder = DataFolder();
		WakeLevelGenerator(LevelGenerator.LoadLevelDataFromResources("DataRules"));
		GameObject tree = new GameObject(ParallaxPlaceholder.GetPrefabName(ParallaxPlaceholderType.BackgroundTree01));
		tree.SetActive(false);
		PoolManager.Pools.Create("Misc").CreatePrefabPool(new PrefabPool(tree.transform));
		GameObject prefab = new GameObject("Pat_Bridge");
		prefab.SetActive(false);
		prefab.AddComponent<PatternController>();
		GameObject placeholder = new GameObject("Placeholder");
		placeholder.transform.parent = prefab.transform;
		placeholder.AddComponent<ParallaxPlaceholder>().ppType = ParallaxPlaceholderType.BackgroundTree01;
		PatternController pattern = PoolManager.Pools.Create("Patterns").Spawn(prefab.transform).GetComponent<PatternController>();
		GameObject spawned = pattern.GetComponentInChildren<ParallaxPlaceholder>().ExchangePlaceholder();

		pattern.InitDespawn();

		Assert.False(spawned.activeSelf);
		Assert.False(pattern.gameObject.activeSelf);
	}

	[Fact]
	public void LevelDataWithoutDrfKeepsItsNames()
	{
		StandIn.Reset();
		Hashtable level = (Hashtable)SWMiniJSON.jsonDecode(
			"{\"Patterns\":{\"1\":[{\"pn\":\"Pat_Bridge\"}]},\"FlyPatterns\":{},\"Speed\":[6]}");

		WakeLevelGenerator(level);

		Assert.Equal("Pat_Bridge", PatternName(level, "Patterns", 1));
	}

	// Decoded numbers are doubles: an int is cut toward zero, a score past the int range keeps its
	// value as a long, true counts as 1 and a missing value as 0.
	[Fact]
	public void DecodedNumbersFollowTheSafeCastRules()
	{
		Hashtable data = (Hashtable)SWMiniJSON.jsonDecode("{\"neg\":-1.5,\"score\":3000000000,\"tut\":true}");

		Assert.Equal(-1, SWHelper.SafeIntCast(data["neg"]));
		Assert.Equal(3000000000L, SWHelper.SafeLongCast(data["score"]));
		Assert.Equal(1, SWHelper.SafeIntCast(data["tut"]));
		Assert.Equal(0, SWHelper.SafeIntCast(data["missing"]));
	}

	static string[] SortedKeys(Hashtable table)
	{
		string[] keys = new string[table.Count];
		table.Keys.CopyTo(keys, 0);
		System.Array.Sort(keys, System.StringComparer.Ordinal);
		return keys;
	}
}
