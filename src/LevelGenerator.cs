/*
 * Builds an endless level from pattern prefabs described by decoded JSON level data held in
 * Hashtables. InitLevel converts each level table in place: difficulty keys become ints, numeric
 * pattern ids become prefab names, and the first table's speeds, loop bounds and per-pattern rules
 * are cached. PreloadSpawnPools fills PoolManager pools from Resources or from asset bundles.
 * AddNextRandomPattern then spawns pooled patterns, placing each one's start anchor on the
 * previous one's end anchor, and advances currentPatternNumber and curArrayIndex through the
 * sorted difficulty keys. Flying mode spawns a precomputed fly-pattern list,
 * CreateTransitionToRunnerLevel returns to running, and SwitchToSecondLevel re-inits from the
 * copied second level data.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using PathologicalGames;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;

public class LevelGenerator : MonoBehaviour
{
    /// <summary>
    /// Gets this generator as its lg in Start. Its listActivePatterns holds the spawned patterns.
    /// The filling loops here count that list until it reaches its target size.
    /// </summary>
    public PatternLayerController plc;
    /// <summary>
    /// Folder name under Prefabs/Levels used by the Resources loads. InitLevel overwrites it with
    /// the level data's "patx" value.
    /// </summary>
    public string currentLevel = "Level_01";
    [HideInInspector]
    public int currentPatternNumber = 1;
    /// <summary>
    /// The player; its gameMode picks runner or flyer spawning, and its position is matched against
    /// pattern anchors.
    /// </summary>
    public playerController pc;
    public HudController hudController;
    /// <summary>
    /// Base name of the Resources text asset read by InitLevelWithLocalLevelData, loaded as
    /// LevelData/&lt;name&gt;_lvldat.
    /// </summary>
    public string levelDataName = "RandomDefault";
    [HideInInspector]
    public string currentVariation;
    [HideInInspector]
    public int currentRunningPattern;

    /// <summary>
    /// The first level's data after InitLevel. It holds the "preload", "preloadFly", "cpfx" and
    /// speed entries read during pool creation. SwitchToSecondLevel replaces it with the second
    /// level's data.
    /// </summary>
    private Hashtable htLevel;
    /// <summary>
    /// Maps an int difficulty key to an ArrayList of pattern Hashtables, each holding its prefab
    /// name under "pn".
    /// </summary>
    private Hashtable htPatterns;
    /// <summary>
    /// Fly patterns keyed like htPatterns. CreateFlyingLevel reads keys 1 up to the key count, so
    /// the keys must run contiguously from 1.
    /// </summary>
    private Hashtable htFlyPatterns;
    /// <summary>
    /// The second level's data, used only for its preload tables until SwitchToSecondLevel promotes
    /// the copy.
    /// </summary>
    private Hashtable htLevel2;
    /// <summary>
    /// A shallow copy of the second level taken before InitLevel rewrites it. It keeps the
    /// string-keyed pattern tables so SwitchToSecondLevel can run InitLevel on it again.
    /// </summary>
    private Hashtable copyLevel2;
    /// <summary>
    /// Per-pattern rules keyed by prefab name: "xcfp" lists names that may not follow the pattern,
    /// and "itb" sets how many later picks the pattern is blocked for.
    /// </summary>
    private Hashtable htPatternData;
    /// <summary>
    /// Ascending difficulty keys of htPatterns; curArrayIndex points into it.
    /// </summary>
    private ArrayList sortedPatternList;
    /// <summary>
    /// Prefab name of the pattern placed when leaving flying mode. It is always added to the
    /// preload table, and AddPattern leaves its number unchanged.
    /// </summary>
    private string patnameFlyEndTransition;

    /// <summary>
    /// Speed level shown on the HUD; starts at 1 and goes up by one per speed value applied.
    /// </summary>
    private int speedValue = 1;
    /// <summary>
    /// Thresholds of running pattern numbers, one per speed-up. CheckForSpeedUp unboxes them as
    /// double, so the entries must be boxed doubles.
    /// </summary>
    private ArrayList listSpeedUp;
    /// <summary>
    /// Speeds in order. Entry 0 is the start speed, and entry curSpeedUpIndex is applied after each
    /// speed-up.
    /// </summary>
    private ArrayList listSpeedValue;
    [HideInInspector]
    public int curSpeedUpIndex;
    /// <summary>
    /// Index into sortedPatternList of the difficulty bucket that GetNextRandomPattern draws from.
    /// </summary>
    public int curArrayIndex;
    public int coinsForNextFlightMode;
    public float multiForNextFlightMode = 1f;
    [HideInInspector]
    public bool isTutorial;

    /// <summary>
    /// Name of the last pattern spawned by AddPattern. Its "xcfp" rules filter the next random
    /// pick.
    /// </summary>
    public string lastAddedPattern;
    /// <summary>
    /// Position in listPatternsFlyingMode of the next fly pattern to place; -1 outside flying mode.
    /// While negative, flyer-mode calls to AddNextRandomPattern spawn nothing.
    /// </summary>
    private int curFlyingModePatternIndex = -1;
    private ArrayList listPatternsFlyingMode;

    /// <summary>
    /// Chaining point for fly patterns, kept apart from lastAnchor because fly patterns are placed
    /// by world position.
    /// </summary>
    private Vector3 lastAnchorPosition = Vector3.zero;
    public bool isPopulating;
    /// <summary>
    /// The download currently in progress. Each bundle step replaces it, and OnDestroy disposes it.
    /// </summary>
    private WWW www;
    private bool wwwInProgress;

    // Iteration Blocks
    private int startLoop = -1;
    private int endLoop = -1;
    /// <summary>
    /// Scratch list reused for the filtered candidates and for the expired block keys, so its
    /// contents only last until the next clear.
    /// </summary>
    private ArrayList _tempPatList = new ArrayList();
    /// <summary>
    /// Maps a pattern name to the number of upcoming picks it is still excluded from.
    /// </summary>
    private Hashtable htIterationBlock = new Hashtable();
    /// <summary>
    /// Snapshot of htIterationBlock's keys. Changing a Hashtable while enumerating its Keys would
    /// invalidate the enumerator.
    /// </summary>
    private ArrayList _iterList = new ArrayList();
	/// <summary>
	/// Name of the event item prefab in the "Misc" pool. It is set when the event bundle loads and
	/// spawned by HandleSpecialEvent.
	/// </summary>
	private string eventItemName;

    /// <summary>
    /// Power-up overrides that InitLevelWithLocalLevelData passes on. Zero or empty values are left
    /// out.
    /// </summary>
    [HideInInspector]
    public float ppuOverrideStartDash = 0;
    [HideInInspector]
    public float ppuOverrideFinalDash = 0;
    [HideInInspector]
    public int ppuOverrideShield;
    [HideInInspector]
    public int ppuOverrideRessurection;
    [HideInInspector]
    public string ppuOverrideRelay;

    /// <summary>
    /// Object whose position the next runner pattern starts from. PopulatePatternList seeds it,
    /// then each added pattern's endAnchor replaces it.
    /// </summary>
    [HideInInspector]
    public GameObject lastAnchor;
    
    private Transform _transform;
    /// <summary>
    /// Looks up the Transform once and caches it for later reads.
    /// </summary>
    public Transform transform
    {
        get
        {
            if ( this._transform == null ) {
                this._transform = GetComponent<Transform>();
            }
            return this._transform;
        }
    }

    private Camera cam;
	/// <summary>
	/// Runs FindObjectOfType on every access without caching, and yields null when no generator
	/// exists.
	/// </summary>
	public static LevelGenerator current{
		get{
			return FindObjectOfType( typeof( LevelGenerator ) ) as LevelGenerator;

		}
	}

    /// <summary>
    /// Loads the event item data before the level so HandleSpecialEvent can rely on it. Pattern
    /// numbering restarts at 1.
    /// </summary>
    private void Awake()
    {
        this.InitEventItem();

        this.currentPatternNumber = 1;
        this.InitLevel( SWGM.shared.htCurLevel );

        // The copy is filled before InitLevel re-keys the tables, so it keeps string keys. The
        // pattern Hashtables it shares get deref'd in place. That is why SwitchToSecondLevel
        // passes alreadyDerefed.
        if ( SWGM.shared.htCurLevel2 != null ) {
            this.copyLevel2 = new Hashtable();
            foreach ( string key in SWGM.shared.htCurLevel2.Keys ) {
                copyLevel2.Add( key, SWGM.shared.htCurLevel2[ key ] );
            }
            this.InitLevel( SWGM.shared.htCurLevel2, true );
            // InitLevel put the pattern rules keyed by name in a new "pdat" table; the copy gets it too.
            this.copyLevel2[ "pdat" ] = SWGM.shared.htCurLevel2[ "pdat" ];
        }
    }
    
    // Use this for initialization
    void Start()
    {
        // listActivePatterns must hold at least one entry here, since index 0 is read without a
        // check.
        this.cam = SWGM.shared.mainCamera;
        this.plc.lg = this;
        
        // destroy first dummy pattern
        PatternController toBeDel = plc.listActivePatterns[ 0 ];
        if (toBeDel != null) {
            GameObject.Destroy(toBeDel.gameObject);
        }
        plc.listActivePatterns.Clear();
    }
    
	/// <summary>
	/// Releases any pending bundle download when the generator goes away.
	/// </summary>
	void OnDestroy()
    {
		if(www != null) {
			www.Dispose();
		}
    }

    #region Preload Pattern Prefabs
    
    /// <summary>
    /// Standalone game scenes build pools from Resources at once and broadcast the PlayMaker "DONE"
    /// event. Otherwise the bundle coroutine does the loading and sends "DONE" at its end. It sends
    /// nothing if it exits early.
    /// </summary>
    public void PreloadSpawnPools()
    {
        SWDebug.Log("Preload Spawn Pools");

        if (SWGM.shared.isGameSceneStandalone) {
            this.LoadLevelResourcePrefabFromResources();
            this.CreateSpawnPools();
            PlayMakerFSM.BroadcastEvent( "DONE" );
        } else {
            StartCoroutine(this.CreateSpawnPoolsFromAssetBundles());
        }
    }

    #endregion
    
	/// <summary>
	/// Feeds the current download's progress to the transition screen while wwwInProgress is set.
	/// </summary>
	void Update(){
		if(wwwInProgress){
			if(SWGM.shared.tsc != null){
				SWGM.shared.tsc.SetProgress(www.progress);
			}
		}
	}

    // After Pattern was added to stage, proceed the pattern index for the next pattern
    private void ProceedToNextPatternIndex() {
        // Runs after a pattern is stamped with the current number, so the number moves on only
        // afterwards. Example: keys [1,5,10], index 0. After pattern 1, the number becomes 2,
        // which exceeds key 1, so the index moves to key 5. Patterns 2–5 then draw from bucket 5,
        // and pattern 6 onward from bucket 10. With startLoop 20 and endLoop 30, number 31 wraps
        // to 20.
        SWDebug.Log("Pattern Added:" + this.lastAddedPattern + " patNr.:" + this.currentPatternNumber);

        // find next pattern
        this.currentPatternNumber++;

        if ( this.endLoop > 0 && this.currentPatternNumber > this.endLoop ) {
            this.currentPatternNumber = this.startLoop;
            this.curArrayIndex = GetArrayIndexForPatternNumber( this.currentPatternNumber );
        }

        // Advances at most one bucket per call and never past the last key.
        if ( this.currentPatternNumber > (int)sortedPatternList[ curArrayIndex ] && curArrayIndex + 1 < sortedPatternList.Count ) {
            curArrayIndex++;
        }
    }

    // returns the index of given pattern number in sorted array
    private int GetArrayIndexForPatternNumber( int number ) {
        // Returns the index of the largest key not above number, or 0 below the first key.
        // Example: keys [1,5,10] give 3→0, 5→1, 7→1, 12→2. The list must not be empty.
        if ( number >= (int)sortedPatternList[ sortedPatternList.Count - 1 ] ) {
            return sortedPatternList.Count - 1;
        }

        int itemIndex = 0;
        for ( int i = 0; i < sortedPatternList.Count; i++ ) {
            if ( (int)sortedPatternList[ i ] > number ) {
                itemIndex = Mathf.Max( 0, i - 1 );
                break;
            }
        }
        return itemIndex;
    }

    /// <summary>
    /// Starts the chain at the game start object and adds runner patterns until three are active.
    /// The loop relies on each add growing listActivePatterns.
    /// </summary>
    private void PopulatePatternList()
    {
        SWDebug.Log("Populate Pattern List");
        PowerUpController.lastPickUpAtMeters = 0;

        this.lastAnchor = SWGM.shared.gsc.gameObject;
        this.isPopulating = true;

        while ( this.plc.listActivePatterns.Count < 3 ) {
            this.AddNextRandomPattern(true);
        }

        this.isPopulating = false;
        SWDebug.Log("Levelgenerator: PatternList Populated");
	}
	
	/// <summary>
	/// Places the pattern at lastAnchor, the end of the previous pattern.
	/// </summary>
	void AddPattern( string namePattern )
	{
        AddPattern( namePattern, null );
	}

    /// <summary>
    /// Spawns the named prefab from the "Patterns" pool and shifts it so its start anchor lands on
    /// the anchor, scaled by the pattern's scale. Example: anchor (100, 5), start anchor local (-4,
    /// 2), scale 1 give position (104, 3). This lines up when the start anchor sits at or left of
    /// the pattern origin, because x uses its absolute value. z always comes from the game layer.
    /// </summary>
    void AddPattern( string namePattern, Vector3? anchorPos)
    {
        SWDebug.Log("Add pattern:"+namePattern);
        GameObject goPat = null;
        Transform tfPattern = PoolManager.Pools[ "Patterns" ].Spawn( PoolManager.Pools[ "Patterns" ].prefabs[ namePattern ] );
        if ( tfPattern == null ) {
            SWDebug.Log( "Not found in pool" );
        }
        goPat = tfPattern.gameObject;
        goPat.transform.parent = this.plc.gameObject.transform;
        
        PatternController pc = goPat.GetComponent<PatternController>();
        if ( anchorPos != null ) {
            goPat.transform.position = new Vector3( anchorPos.Value.x + Mathf.Abs( pc.startAnchor.transform.localPosition.x ) * pc.transform.localScale.x, anchorPos.Value.y - pc.startAnchor.transform.localPosition.y * pc.transform.localScale.y, SWGM.shared.gameLayer.transform.position.z );
            
        } else {
            goPat.transform.position = new Vector3( this.lastAnchor.transform.position.x + Mathf.Abs( pc.startAnchor.transform.localPosition.x ) * pc.transform.localScale.x, this.lastAnchor.transform.position.y - pc.startAnchor.transform.localPosition.y * pc.transform.localScale.y, SWGM.shared.gameLayer.transform.position.z );
        }

        SWDebug.Log( "PATTERN ADDED" );
        // The next pattern chains from this one's end anchor.
        this.lastAnchor = pc.endAnchor;

        
        this.plc.AddNewPattern( pc );

        // Patterns with a negative number keep it, and so does the fly-end transition. All others
        // get the current sequence number.
        if ( pc.number >= 0 && !namePattern.Equals( this.patnameFlyEndTransition ) ) {
            pc.number = this.currentPatternNumber;
        }

        // The event item check runs before positioning is announced, so it sees the final world
        // position.
        this.HandleSpecialEvent( pc );

        pc.RaiseEvent_PositioningInWorldFinished();

        this.lastAddedPattern = namePattern;
        this.ProceedToNextPatternIndex();
    }

    /// <summary>
    /// Started by name, so it can be stopped by the same string.
    /// </summary>
    void AddPatternAsync( string namePattern )
    {
        StartCoroutine( "AddPatternAsyncCoroutine", namePattern );
    }

    /// <summary>
    /// Instantiates straight from Resources instead of the pool, with a fixed z of 2. All the work
    /// happens before the single yield. It does not stamp a number, check event items or set
    /// lastAddedPattern.
    /// </summary>
    IEnumerator AddPatternAsyncCoroutine( string namePattern )
    {
        GameObject goPattern = ( GameObject )Instantiate( Resources.Load( "Prefabs/Levels/" + this.currentLevel + "/" + namePattern ) );
        goPattern.transform.parent = this.plc.gameObject.transform;

        PatternController pc = goPattern.GetComponent<PatternController>();
        goPattern.transform.position = new Vector3( this.lastAnchor.transform.position.x + Mathf.Abs( pc.startAnchor.transform.localPosition.x ) * pc.transform.localScale.x, this.lastAnchor.transform.position.y - pc.startAnchor.transform.localPosition.y * pc.transform.localScale.y, 2f );

        this.lastAnchor = pc.endAnchor;
        this.plc.AddNewPattern( pc );
        this.ProceedToNextPatternIndex();

        yield return new WaitForFixedUpdate();
    }

    #region Random Patterns

    /// <summary>
    /// In runner mode, draws and spawns the next random pattern. In flyer mode, places the next
    /// precomputed fly pattern, and does nothing once the index is negative during the return to
    /// running.
    /// </summary>
    public void AddNextRandomPattern()
    {
        if ( this.pc.gameMode == GameMode.Runner ) {
            // add to level
             AddNextRandomPattern( true );
        }
        else if ( this.pc.gameMode == GameMode.Flyer ) {
            if ( this.curFlyingModePatternIndex >= 0 ) {// index is negative when transition to runner level
                // in flying mode
                this.AddFlyingModePattern();
            }
        }
    }

    /// <summary>
    /// The pick always happens, so iteration block counters tick down even when fromSpawnPool is
    /// false and nothing is spawned.
    /// </summary>
    public void AddNextRandomPattern(bool fromSpawnPool)
    {
        Hashtable ht = this.GetNextRandomPattern();

        

        if (fromSpawnPool) {
            this.AddPattern((string)ht["pn"]);
        }
    }

    /// <summary>
    /// Draws from the bucket at curArrayIndex. When the last added pattern has a rules entry, the
    /// candidates drop names in its "xcfp" list and names still in htIterationBlock. Without such
    /// an entry, the whole bucket is eligible, blocked patterns included.
    /// </summary>
    private Hashtable GetNextRandomPattern()
    {
        int difficultyKey = (int)sortedPatternList[ this.curArrayIndex ];

        ArrayList items = (ArrayList)this.htPatterns[ difficultyKey ];

        if ( this.lastAddedPattern != null && this.htPatternData != null && this.htPatternData.ContainsKey( this.lastAddedPattern ) ) {
            Hashtable htPataData = (Hashtable)this.htPatternData[ this.lastAddedPattern ];
            this._tempPatList.Clear();
            ArrayList xcfp = (ArrayList)htPataData[ "xcfp" ];
            foreach ( Hashtable htData in items ) {
                if ( xcfp == null || !xcfp.Contains( SWHelper.SafeStringCast( htData[ "pn" ] ) ) ) {
                    if ( !this.htIterationBlock.ContainsKey( SWHelper.SafeStringCast( htData[ "pn" ] ) ) ) {
                        this._tempPatList.Add( htData );
                    }
                }
            }
            items = this._tempPatList;
        }

        // If filtering removes every candidate, the draw falls back to the whole bucket. The
        // iteration block update is skipped in that case, so no counter ticks.
        if ( items.Count == 0 ) {
            Debug.LogError( "There's no pattern left! ( " + this.lastAddedPattern + " excluded all patterns for P" + difficultyKey + " )" );
            // add random P1 pattern
            ArrayList stagePatterns = (ArrayList)this.htPatterns[ difficultyKey ];
            return (Hashtable)stagePatterns[ UnityEngine.Random.Range( 0, stagePatterns.Count ) ];
        }

        // The int overload of Random.Range excludes its max, so every index of items can come out.
        int rdm = UnityEngine.Random.Range(0, items.Count);

        Hashtable randomPattern = (Hashtable)items[ rdm ];

        // Runs after the pick, because this call clears _tempPatList, which items may be referring
        // to.
        this.ProcessIterationBlock( SWHelper.SafeStringCast( randomPattern[ "pn" ] ) );
        
        return randomPattern;
    }

    /// <summary>
    /// Counts down every block by one pick and drops those that reach zero. It then (re)starts the
    /// chosen pattern's block from its "itb" value. Example: with "itb" 2, picking A sets A=2. The
    /// next pick lowers A to 1, and the one after removes it. A is thus left out of the next two
    /// filtered draws.
    /// </summary>
    private void ProcessIterationBlock( string currentPattern ) {
        this._tempPatList.Clear();
        this._iterList.Clear();
        foreach ( string key in this.htIterationBlock.Keys ) {
            this._iterList.Add( key );
        }

        foreach ( string key in this._iterList ) {
            int val = SWHelper.SafeIntCast( this.htIterationBlock[ key ] );
            val--;
            if ( val <= 0 ) {
                this._tempPatList.Add( key );
            } else {
                this.htIterationBlock[ key ] = val;
            }
        }

        foreach ( string key in this._tempPatList ) {
            this.htIterationBlock.Remove( key );
        }

        if ( this.htPatternData != null && this.htPatternData.ContainsKey( currentPattern ) ) {
            Hashtable htPataData = (Hashtable)this.htPatternData[ currentPattern ];
            if ( htPataData.ContainsKey( "itb" ) ) {
                if ( this.htIterationBlock.ContainsKey( currentPattern ) ) {
                    this.htIterationBlock[ currentPattern ] = SWHelper.SafeIntCast( htPataData[ "itb" ] );
                } else {
                    this.htIterationBlock.Add( currentPattern, SWHelper.SafeIntCast( htPataData[ "itb" ] ) );
                }
            }

        }
    }

    /// <summary>
    /// Returns the first active pattern whose anchors bracket the player's x, inclusive at both
    /// ends. Where two patterns meet at the same x, the earlier one in the list wins. Returns null
    /// when the player is outside every pattern.
    /// </summary>
    public string GetCurrentPatternName(){
        Vector3 pos = pc.transform.position;
        
        foreach (PatternController pat in plc.listActivePatterns){
            Vector3 posStart = pat.startAnchor.transform.position;
            
            if( posStart.x <= pos.x ) {
                Vector3 posEnd = pat.endAnchor.transform.position;
                if( posEnd.x >= pos.x ) {
                    return pat.name;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same anchor test as GetCurrentPatternName, returning the controller itself.
    /// </summary>
    public PatternController GetCurrentPattern()
    {
        Vector3 pos = pc.transform.position;
        
        foreach ( PatternController pat in plc.listActivePatterns ) {
            Vector3 posStart = pat.startAnchor.transform.position;
            
            if( posStart.x <= pos.x ) {
                Vector3 posEnd = pat.endAnchor.transform.position;
                if( posEnd.x >= pos.x ) {
                    return pat;
                }
            }
        }
        return null;
    }

    #endregion

    #region Flying Level

    // flying mode
    public void PrepareFlyingLevel() {
        // Numbering resumes from the furthest pattern the player reached, and all iteration blocks
        // are lifted for the flight.
        this.currentPatternNumber = currentRunningPattern;
        this.htIterationBlock.Clear();
    }

    /// <summary>
    /// Removes the runner patterns and precomputes the fly list. It then spawns the whole list at
    /// once, starting one full camera height (twice orthographicSize) ahead of the player at camera
    /// height. The list holds three patterns plus the user's fly level length, or one in tutorials.
    /// </summary>
    public void CreateFlyingLevel()
    {
        foreach (PatternController pat in plc.listActivePatterns) {
            this.plc.DeletePattern( pat );
        }
        this.curArrayIndex = this.GetArrayIndexForPatternNumber( this.currentPatternNumber );
        
        int maxFlyPatterns = 3 + SWUserData.shared.totalFlyLevelLength;

        if (this.isTutorial)
        {
            maxFlyPatterns = 1;
        }
			
        if ( this.listPatternsFlyingMode == null ) {
            this.listPatternsFlyingMode = new ArrayList();
        } else {
            this.listPatternsFlyingMode.Clear();
        }
		
		for( int i = 0; i < maxFlyPatterns; i++ ) {
            // Pattern i draws from key 1+i, capped at the last key. Example: three keys and five
            // patterns use keys 1,2,3,3,3.
            int key = 1 + Mathf.Min( i, htFlyPatterns.Keys.Count - 1 );
			ArrayList arr = (ArrayList)htFlyPatterns[ key ];
            Hashtable htPat = (Hashtable)arr[ UnityEngine.Random.Range( 0, arr.Count ) ];
            this.listPatternsFlyingMode.Add( (string)htPat[ "pn" ] );
		}	

        this.curFlyingModePatternIndex = 0;
		
        this.lastAnchorPosition = new Vector3(pc.transform.position.x + (cam.orthographicSize * 2f), cam.transform.position.y, 0);

		this.plc.listActivePatterns.Clear();
        // Each call places the next list entry via plc.AddNewPattern. The loop relies on that
        // growing listActivePatterns up to maxFlyPatterns.
        while ( this.plc.listActivePatterns.Count < maxFlyPatterns ) {
            this.AddFlyingModePattern();
        }
    }
    
    // Flying mode pattern
    private void AddFlyingModePattern() {
        if ( curFlyingModePatternIndex < this.listPatternsFlyingMode.Count ) {
            string pattern = (string)this.listPatternsFlyingMode[ curFlyingModePatternIndex ];
            PatternController pc = AddFlyingModePattern( pattern );
            curFlyingModePatternIndex++;

            if ( curFlyingModePatternIndex >= this.listPatternsFlyingMode.Count ) {
                this.pc.FlyingMode_LastPatternAdded( pc );
            }
        }
    }
    
    // Flying Mode Pattern
    private PatternController AddFlyingModePattern( string namePattern )
    {
        GameObject goPat = null;

        // check pool
        Transform tfPattern = PoolManager.Pools[ "Patterns" ].Spawn( PoolManager.Pools[ "Patterns" ].prefabs[ namePattern ] );
        if ( tfPattern == null ) {
            SWDebug.Log( "Not found in pool" );
        }
        goPat = tfPattern.gameObject;
        goPat.transform.parent = this.plc.gameObject.transform;

        PatternController pc = goPat.GetComponent<PatternController>();
        goPat.transform.position = new Vector3( this.lastAnchorPosition.x + Mathf.Abs( pc.startAnchor.transform.localPosition.x ) * pc.transform.localScale.x, this.lastAnchorPosition.y - pc.startAnchor.transform.localPosition.y * pc.transform.localScale.y, SWGM.shared.gameLayer.transform.position.z );

        this.lastAnchorPosition = pc.endAnchor.transform.position;
        this.plc.AddNewPattern( pc );
        
        return pc;
    }
    
    // Show the End Transition Scene while switching from flying to run mode
    public Vector3 CreateTransitionToRunnerLevel()
    {
        this.curFlyingModePatternIndex = -1;
        this.plc.listActivePatterns.Clear();
        Vector3 pos = new Vector3( pc.transform.position.x - ( cam.orthographicSize * .5f ), pc.transform.position.y - cam.orthographicSize, 0f );
        this.AddPattern( patnameFlyEndTransition, pos );
        while ( plc.listActivePatterns.Count < 3 ) {
            this.AddNextRandomPattern( true );
        }

        return pos;
    }

    #endregion

    // switch to the second part of the level after flight mode
    public void SwitchToSecondLevel()
    {
        // Restores the copied second level into SWGM and re-inits it as the main level, skipping
        // deref because its pattern entries already hold names. Loop bounds the copy lacks keep
        // their current values.
        this.currentPatternNumber = 1;
        SWGM.shared.htCurLevel2 = this.copyLevel2;
        this.InitLevel(SWGM.shared.htCurLevel2, false, true);
        SWGM.shared.htCurLevel2 = null;
        this.isTutorial = false;
    }

    // called after its dead
    [System.Obsolete( "unused" )]
    public void Reset()
    {
        this.currentPatternNumber = 1;
        this.plc.RemoveAllPatternsImmediate();

        this.PopulatePatternList();
    }

    #region Sort

    /// <summary>
    /// Sorts in place and returns the same list. Every element must be a boxed int.
    /// </summary>
    public static ArrayList SortIntArray(ArrayList sourceArray)
    {
        sourceArray.Sort(new PatternIdCompare());
        return sourceArray;
    }

    /// <summary>
    /// Uses string.CompareTo, which compares by the current culture.
    /// </summary>
    public static ArrayList SortStringArray(ArrayList sourceArray)
    {
        sourceArray.Sort(new AlphabeticCompare());
        return sourceArray;
    }

    private class PatternIdCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            int nr1 = (int)x;
            int nr2 = (int)y;
            return (nr1 > nr2 ? 1 : nr1 == nr2 ? 0 : -1);
        }
    }

    private class AlphabeticCompare : IComparer
    {
        public int Compare(object x, object y)
        {
            string nr1 = (string)x;
            string nr2 = (string)y;
            return nr1.CompareTo(nr2);
        }
    }
    #endregion

    /// <summary>
    /// Ignores numbers that are not higher, so the running pattern only grows. Each increase
    /// applies at most one speed-up. A jump past two thresholds catches up on later increases.
    /// </summary>
    public void SetRunningPatternNumber(int newNumber)
    {
        if (newNumber > currentRunningPattern)
        {
            currentRunningPattern = newNumber;
            CheckForSpeedUp();
        }
    }

    /// <summary>
    /// Example: thresholds [10, 20] and speeds [5, 6, 7]. Reaching pattern 10 moves the index to 1
    /// and sets speed 6, and the HUD shows 2.
    /// </summary>
    private void CheckForSpeedUp()
    {
        if ( this.listSpeedUp != null && this.listSpeedUp.Count > 0 
            && curSpeedUpIndex >= 0 && curSpeedUpIndex < this.listSpeedUp.Count 
            && currentRunningPattern >= (System.Double)this.listSpeedUp[ curSpeedUpIndex ] ) {
            curSpeedUpIndex++;
            IncreasePlayerSpeed();
        }
    }

    /// <summary>
    /// The sound plays on every speed-up. The speed changes only while a matching entry exists,
    /// using the index already advanced by CheckForSpeedUp.
    /// </summary>
    private void IncreasePlayerSpeed()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound( "Speed Up" );
        if ( this.curSpeedUpIndex < this.listSpeedValue.Count ) {
            pc.SetSpeed( SWHelper.SafeFloatCast( this.listSpeedValue[ curSpeedUpIndex ] ), false );
            speedValue++;
            this.hudController.SetSpeed( speedValue );
        }
    }

    /// <summary>
    /// curSpeedUpIndex can reach listSpeedUp.Count, so listSpeedValue needs at least one more entry
    /// than listSpeedUp.
    /// </summary>
    public float GetCurrentSpeed()
    {
        return curSpeedUpIndex < 0 ? SWHelper.SafeFloatCast( this.listSpeedValue[ this.listSpeedUp.Count - 1 ] ) : SWHelper.SafeFloatCast( this.listSpeedValue[ curSpeedUpIndex ] );
    }

    /// <summary>
    /// Returns the last entry in the speed list.
    /// </summary>
    public float getHighestSpeed()
    {
        return SWHelper.SafeFloatCast( this.listSpeedValue[ this.listSpeedValue.Count - 1 ] );
    }

    /// <summary>
    /// Rewrites levelData in place. "Patterns" and "FlyPatterns" must both exist with numeric
    /// string keys, since they are cast to string and parsed. A table that was already re-keyed
    /// cannot pass through here again. Second data is only re-keyed and deref'd; everything else is
    /// cached from the first data alone.
    /// </summary>
    public void InitLevel(Hashtable levelData, bool isSecondData = false, bool alreadyDerefed = false) {
        if ( !isSecondData ) {
            this.htLevel = levelData;
        } else {
            this.htLevel2 = levelData;
        }
        Hashtable htOldPatterns = (Hashtable)levelData[ "Patterns" ];
        Hashtable htPatternsTemp = new Hashtable();
        foreach ( string key in htOldPatterns.Keys ) {
            htPatternsTemp.Add( int.Parse( key ), htOldPatterns[ key ] );
        }
        htOldPatterns = htPatternsTemp;
        levelData[ "Patterns" ] = htOldPatterns;

        Hashtable htOldFlyPatterns = (Hashtable)levelData[ "FlyPatterns" ];
        htPatternsTemp = new Hashtable();
        foreach ( string key in htOldFlyPatterns.Keys ) {
            htPatternsTemp.Add( int.Parse( key ), htOldFlyPatterns[ key ] );
        }
        htOldFlyPatterns = htPatternsTemp;
        levelData[ "FlyPatterns" ] = htOldFlyPatterns;

        if ( !alreadyDerefed ) {
            UnDerefLevelData( levelData );
        }

        if ( !isSecondData ) {
            this.htPatterns = (Hashtable)levelData[ "Patterns" ];
            this.sortedPatternList = new ArrayList( this.htPatterns.Keys );
            SortIntArray( this.sortedPatternList );

            // htLevel was set to levelData above, so these reads come from the same table.
            listSpeedUp = htLevel[ "SpeedUp" ] as ArrayList;

            listSpeedValue = htLevel[ "Speed" ] as ArrayList;
            SWGM.shared.pc.speed = SWHelper.SafeFloatCast( listSpeedValue[ 0 ] );
            patnameFlyEndTransition = SWHelper.SafeStringCast( htLevel[ "flyEndTrans" ] );
            coinsForNextFlightMode = SWHelper.SafeIntCast( htLevel[ "cnsFM" ] );
            multiForNextFlightMode = SWHelper.SafeFloatCast( htLevel[ "mltFM" ] );

            // Tutorials drop the minimum distance between power-ups to zero.
            this.isTutorial = SWHelper.SafeIntCast( htLevel[ "tut" ] ) > 0 ? true : false;
            
            if ( isTutorial ) {
                PowerUpController.minDistanceToNextPowerUp = 0;
            }


            this.currentLevel = SWHelper.SafeStringCast( htLevel[ "patx" ] );

            htFlyPatterns = (Hashtable)levelData[ "FlyPatterns" ];
            this.htPatternData = (Hashtable)levelData[ "pdat" ];
            // Loop bounds change only when present, so missing keys keep earlier values.
            if ( levelData.Contains( "Loop" ) ) {
                Hashtable htLoop = (Hashtable)levelData[ "Loop" ];
                if ( htLoop.ContainsKey( "sl" ) ) {
                    this.startLoop = SWHelper.SafeIntCast( htLoop[ "sl" ] );
                }
                if ( htLoop.ContainsKey( "el" ) ) {
                    this.endLoop = SWHelper.SafeIntCast( htLoop[ "el" ] );
                }
            }
        }
    }

    /// <summary>
    /// Loads the raw level data from Resources and runs it through InitLevel. It then sends only
    /// the positive or non-empty power-up overrides to the user data.
    /// </summary>
    public void InitLevelWithLocalLevelData() {
        this.htLevel = LevelGenerator.LoadLevelDataFromResources( levelDataName );
        this.InitLevel( this.htLevel );

        Hashtable htNewPPUData = new Hashtable();
        if ( ppuOverrideStartDash > 0 ) {
            htNewPPUData.Add("sDash", ppuOverrideStartDash);
        }
        if ( ppuOverrideShield > 0 ) {
            htNewPPUData.Add("shield", (float)ppuOverrideShield);
        }
        if ( ppuOverrideRelay != null && ppuOverrideRelay != "" ) {
            htNewPPUData.Add( "scRelay", ppuOverrideRelay );
        }
        if ( ppuOverrideFinalDash > 0 ) {
            htNewPPUData.Add("fDash", ppuOverrideFinalDash);
        }
        SWUserData.shared.SetActivePPUData( htNewPPUData );
    }

    /// <summary>
    /// Loads The level data from a given File.
    /// </summary>
    /// <returns>The level data.</returns>
    public static Hashtable LoadLevelData(string levelName)
    {
        // The path is relative to the working directory, pointing inside the project's Assets
        // folder.
        string path = GetLevelDataPath(levelName);
        if (System.IO.File.Exists(path))
        {
            string json = System.IO.File.ReadAllText(path);
            SWDebug.Log("Loaded:\n" + json);
            Hashtable levelData = null;
            // The returned table is already re-keyed and deref'd, unlike the Resources loader's
            // output. InitLevel would fail to parse its int keys again. "FlyPatterns" is optional
            // here.
            levelData = (Hashtable)SWMiniJSON.jsonDecode(json);

            // convert into integer
            Hashtable htOldPatterns = (Hashtable)levelData["Patterns"];
            Hashtable htPatternsTemp = new Hashtable();
            foreach (string key in htOldPatterns.Keys)
            {
                htPatternsTemp.Add(int.Parse(key), htOldPatterns[key]);
            }
            htOldPatterns = htPatternsTemp;

            levelData["Patterns"] = htOldPatterns;

            // convert into integer
            if (levelData.ContainsKey("FlyPatterns"))
            {
                htOldPatterns = (Hashtable)levelData["FlyPatterns"];
                htPatternsTemp = new Hashtable();
                foreach (string key in htOldPatterns.Keys)
                {
                    htPatternsTemp.Add(int.Parse(key), htOldPatterns[key]);
                }
                htOldPatterns = htPatternsTemp;

                levelData["FlyPatterns"] = htOldPatterns;
            }

            UnDerefLevelData(levelData);

            return levelData;
        }
        SWDebug.Log("File:\"" + path + "\" not found");

        return null;
    }

    /// <summary>
    /// Returns the decoded JSON untouched, with string keys and numeric ids, as InitLevel expects.
    /// Returns null when the asset is missing.
    /// </summary>
    public static Hashtable LoadLevelDataFromResources(string levelName)
    {
        string path = "LevelData/" + levelName + "_lvldat";
        TextAsset textAsset = (TextAsset)Resources.Load(path);
        if (textAsset != null) {
            string json = textAsset.text;
            Hashtable levelData = null;
            SWDebug.Log("JSON:\n" + json);
            levelData = (Hashtable)SWMiniJSON.jsonDecode(json);
			return levelData;
        }
        else {
            Debug.LogError("File:\"" + path + "\" not found");
            return null;
        }
    }

    /// <summary>
    /// "drf" maps prefab name to numeric id. The reverse map is keyed by the id's string form.
    /// Example: {"Forest_A": 12} gives {"12": "Forest_A"}, turning "pn" 12 into "Forest_A". "pv" is
    /// looked up by its raw value and "pn" by its string form; a miss yields null. Without "drf"
    /// nothing changes. Pattern tables must already have int keys.
    /// </summary>
    public static void UnDerefLevelData(Hashtable levelData)
    {
        Hashtable htNames = (Hashtable)levelData["drf"];
        if (htNames == null)
            return;

        Hashtable htKeyNames = new Hashtable();

        foreach (string name in htNames.Keys)
        {
            htKeyNames.Add(string.Empty + htNames[name], name);
        }

        foreach (int key in ((Hashtable)levelData["Patterns"]).Keys)
        {
            ArrayList arr = (ArrayList)((Hashtable)levelData["Patterns"])[key];
            if (arr != null)
            {
                foreach (Hashtable htPat in arr)
                {
                    if (htPat["pv"] != null)
                    {
                        htPat["pv"] = htKeyNames[htPat["pv"]];
                    }
                    htPat["pn"] = htKeyNames[string.Empty + htPat["pn"]];
                }
            }
        }

        if (levelData.ContainsKey("FlyPatterns"))
        {
            foreach (int key in ((Hashtable)levelData["FlyPatterns"]).Keys)
            {
                ArrayList arr = (ArrayList)((Hashtable)levelData["FlyPatterns"])[key];
                if (arr != null)
                {
                    foreach (Hashtable htPat in arr)
                    {
                        if (htPat["pv"] != null)
                        {
                            htPat["pv"] = htKeyNames[htPat["pv"]];
                        }
                        htPat["pn"] = htKeyNames[string.Empty + htPat["pn"]];
                    }
                }
            }
        }

        // Preload counts are re-keyed by prefab name. Keys that resolve to no name are dropped
        // with a log message.
        if (levelData.ContainsKey("preload"))
        {
            Hashtable ht = (Hashtable)levelData["preload"];
            Hashtable htTemp = new Hashtable();
            foreach (object key in ht.Keys)
            {
                if (htKeyNames.ContainsKey(key))
                {
                    htTemp.Add(htKeyNames[key], ht[key]);
                }
                else if (htKeyNames.ContainsKey(int.Parse((string)key)))
                {
                    htTemp.Add(htKeyNames[int.Parse((string)key)], ht[key]);
                }
                else
                {
                    Debug.Log("Doesn't contain key:" + key);
                }
            }

            levelData.Remove("preload");
            levelData.Add("preload", htTemp);
        }


        if (levelData.ContainsKey("preloadFly"))
        {
            Hashtable ht = (Hashtable)levelData["preloadFly"];
            Hashtable htTemp = new Hashtable();
            foreach (object key in ht.Keys)
            {
                if (htKeyNames.ContainsKey(key))
                {
                    htTemp.Add(htKeyNames[key], ht[key]);
                }
                else if (htKeyNames.ContainsKey(int.Parse((string)key)))
                {
                    htTemp.Add(htKeyNames[int.Parse((string)key)], ht[key]);
                }
                else
                {
                    Debug.Log("Doesn't contain key:" + key);
                }
            }

            levelData.Remove("preloadFly");
            levelData.Add("preloadFly", htTemp);
        }

        // Rule entries are re-keyed by prefab name, and their "xcfp" ids become names. Unresolved
        // ids and patterns are dropped with a log message.
        if (levelData.ContainsKey("pdat"))
        {
            Hashtable ht = (Hashtable)levelData["pdat"];
            Hashtable htTemp = new Hashtable();
            foreach (object key in ht.Keys)
            {
                Hashtable htPData = (Hashtable)ht[key];
                
                if ( htPData.ContainsKey( "xcfp" ) ) {
                    ArrayList excludedIds = (ArrayList)htPData[ "xcfp" ];
                    ArrayList excludedNames = new ArrayList();
                    foreach ( object pat in excludedIds ) {
                        string keyName = SWHelper.SafeStringCast( pat );
                        if ( htKeyNames.ContainsKey( keyName ) ) {
                            excludedNames.Add( htKeyNames[ keyName ] );
                        }
                        else if ( htKeyNames.ContainsKey( pat ) ) {
                            excludedNames.Add( htKeyNames[ pat ] );
                        } else {
                            Debug.Log( "Doesn't contain key:" + pat );
                        }
                    }
                    htPData[ "xcfp" ] = excludedNames;
                }
                

                string realPatKey = SWHelper.SafeStringCast( key );
                if ( htKeyNames.ContainsKey( realPatKey ) ) {
                    htTemp.Add( htKeyNames[ realPatKey ], htPData );
                } else {
                    Debug.Log( "Doesn't contain pattern:" + key );
                }
            }
            levelData["pdat"] = htTemp;
        }

    }

    /// <summary>
    /// Builds the file path of the text asset that Resources.Load reaches as
    /// LevelData/&lt;name&gt;_lvldat, since Resources paths omit the extension.
    /// </summary>
    public static string GetLevelDataPath( string levelName )
    {
        string normalDir = "Assets" + System.IO.Path.DirectorySeparatorChar + "Resources" + System.IO.Path.DirectorySeparatorChar + "LevelData" + System.IO.Path.DirectorySeparatorChar;
        string path = normalDir + levelName + "_lvldat.txt";
        return path;
    }

    #region Asset Bundles
    
	/// <summary>
	/// Downloads the "level_01" bundle and instantiates its first asset. Unload(false) keeps the
	/// loaded objects alive.
	/// </summary>
	IEnumerator TestAssetBundles() {
    	Debug.Log("-------- TEST ASSET BUNDLE ----------");
		
		string pathBundle = ResourcesDownloadManager.GetAssetBundlePath( "level_01" );
        if (pathBundle == null) {
            yield break;
        }
		Debug.Log( "Load Assets:" + pathBundle );
		
		if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( pathBundle ) ) {
			Debug.LogWarning( "File not found:" + pathBundle );
			yield break;
		}
		
		this.www = new WWW( pathBundle );
		yield return this.www;
		if(this.www.error != null) {
			Debug.LogError("WWW download had an error:" + www.error);
		}
		
		var bundle = this.www.assetBundle;
        Debug.Log( "Assets: " + bundle.GetAllAssetNames().Length );
        Debug.Log( "First Asset:" + bundle.GetAllAssetNames()[ 0 ] );
		
		AssetBundleRequest request = bundle.LoadAssetAsync(bundle.GetAllAssetNames()[ 0 ]);
		yield return request;
        if ( request.asset != null ) {
            Debug.Log( "Instantiate: " + request.asset.name );
        }
        UnityEngine.Object.Instantiate( request.asset );
		
		bundle.Unload(false);
		www.Dispose();
    }

    /// <summary>
    /// Loads the main runner bundle, instantiates its LevelResources and pools each preloaded
    /// pattern one per frame. It does the same for the fly bundle, then both second-level bundles
    /// when htLevel2 exists. Next come the event item bundle, the boss and ammo from Resources, and
    /// the camera effect. Bundle names come from temporary values with "level_01" defaults. A
    /// missing bundle or path ends the coroutine without "DONE".
    /// </summary>
    IEnumerator CreateSpawnPoolsFromAssetBundles()
    {
        SWDebug.Log("CreateSpawnPoolsFromAssetBundles");
        string pathMain = SWHelper.SafeStringCast( SWGM.shared.GetTemporaryValue( "abMain" ) ) ?? "level_01";
		string pathBundle = ResourcesDownloadManager.GetAssetBundlePath( pathMain != null ? pathMain : "level_01" );
        if (pathBundle == null) {
            yield break;
        }
        SWDebug.Log("Load Assets:" + pathBundle);
		
		if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( pathBundle ) ) {
			Debug.LogWarning( "File not found:" + pathBundle );
			yield break;
		}
		
        this.www = new WWW(pathBundle);
        yield return this.www;

        var bundle = this.www.assetBundle;
        if (this.www.error != null)
        {
            Debug.LogError("WWW download had an error:" + www.error);
        }
        Hashtable htPreload = (Hashtable)this.htLevel["preload"];

        if (htPreload == null)
        {
            Debug.LogError("preload is null!");
        }

        Hashtable htFlyPreload = (Hashtable)this.htLevel["preloadFly"];

        if (htFlyPreload == null)
        {
            Debug.LogError("preloadFly is null!");
        }
        // The fly-end transition is pooled once even if the level data does not list it.
        if (!htPreload.ContainsKey(patnameFlyEndTransition))
            htPreload.Add(patnameFlyEndTransition, 1);
        wwwInProgress = false;

        if (!bundle.Contains("LevelResources"))
        {
            Debug.LogError("LevelResources doesn't exists in " + pathMain);
        }
        // Bundle asset names are lower-case project paths, so prefabs are addressed by their full
        // path under the bundle's folder.
        string completeAssetName = "assets/resources/prefabs/levels/" + pathMain + "/levelresources.prefab";
		AssetBundleRequest requestLevelResource = this.www.assetBundle.LoadAssetAsync<GameObject>( completeAssetName );
		yield return requestLevelResource;
		SWDebug.Log( "Assets:" + requestLevelResource.allAssets.Length );
        if(requestLevelResource.asset == null) {
            Debug.LogError("LevelResources asset is null!");
        }
        GameObject goResourceLink = requestLevelResource.asset as GameObject;
        if (goResourceLink == null)
        {
            Debug.LogError("original is null!");
        }
        GameObject newLR = Instantiate(goResourceLink) as GameObject;

        // LevelResources is placed beside the generator under the same parent.
        newLR.transform.parent = transform.parent;
        yield return null;

        ParallaxController.InitializeAllParallaxControllers();

        SWDebug.Log("Preload...");
        if ( SWGM.shared.tsc != null ) {
            SWGM.shared.tsc.SetStatusMessage( "loadMessage2" );
        }

        // Total prefab count across every preload table, used as the progress denominator.
        // Example: 20+5+18+4 = 47, so after 10 prefabs the bar shows about 0.21.
        int maxCount = htPreload.Count + htFlyPreload.Count;
        Hashtable htPreload2 = null;
        Hashtable htFlyPreload2 = null;
        if ( this.htLevel2 != null ) {
            htPreload2 = (Hashtable)this.htLevel2[ "preload" ];
            if ( this.htLevel2.ContainsKey( "flyEndTrans" ) ) {
                string flyEndTransition = SWHelper.SafeStringCast( this.htLevel2[ "flyEndTrans" ] );
                // The second level's transition is added only when it is new to that table and
                // differs from the first level's, which is already pooled.
                if ( !htPreload2.ContainsKey( flyEndTransition ) && !this.patnameFlyEndTransition.Equals( flyEndTransition ) ) {
                    htPreload2.Add( flyEndTransition, 1 );
                }
            }
            htFlyPreload2 = (Hashtable)this.htLevel2[ "preloadFly" ];
            maxCount += htPreload2.Count + htFlyPreload2.Count;
        }
        

        float curNumber = 0;

        if ( SWGM.shared.tsc != null ) {
            SWGM.shared.tsc.SetProgress( 0 );
        }

        foreach (string prefabName in htPreload.Keys)
        {
            completeAssetName = "assets/resources/prefabs/levels/" + pathMain + "/" + prefabName + ".prefab";
            if ( !bundle.Contains( completeAssetName ) ) {
                Debug.LogError( prefabName + " not found in Asset Bundle!" );
            }

			AssetBundleRequest requestPatterns = this.www.assetBundle.LoadAssetAsync( completeAssetName );
			yield return requestPatterns;
			if(requestPatterns.asset == null) {
				Debug.LogError( prefabName + " asset is null!" );
			}
			GameObject goPattern = requestPatterns.asset as GameObject;
			if(goPattern == null) {
				Debug.LogError( "GameObject is null ( " + prefabName + " )" );
			}
            // The pool is looked up by prefab name in AddPattern, so the loaded prefab takes the
            // level-data name.
            goPattern.name = prefabName;
            SWDebug.Log("Preloaded Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htPreload[ prefabName ] ) + " Times )");
            this.CreatePrefabPoolOption(goPattern, "Patterns", SWHelper.SafeIntCast(htPreload[prefabName]));
            yield return null;

            curNumber++;
            if ( SWGM.shared.tsc != null ) {
                SWGM.shared.tsc.SetProgress( curNumber / maxCount );
            }
        }
        // Unloading with false frees the bundle but keeps the prefabs the pools hold.
        this.www.assetBundle.Unload( false );

        // FLY PATTERNS

        string pathFly = SWHelper.SafeStringCast( SWGM.shared.GetTemporaryValue( "abFly" ) ) ?? "level_01_fly";
		pathBundle = ResourcesDownloadManager.GetAssetBundlePath( pathFly != null ? pathFly : "level_01_fly" );

        if (pathBundle == null) {
            yield break;
        }
		if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( pathBundle ) ) {
			Debug.LogWarning( "File not found:" + pathBundle );
			yield break;
		}

        this.www = new WWW(pathBundle);
        yield return this.www;

        foreach (string prefabName in htFlyPreload.Keys)
        {
            completeAssetName = "assets/resources/prefabs/levels/" + pathFly + "/" + prefabName + ".prefab";
            GameObject goPattern = (GameObject)this.www.assetBundle.LoadAsset(completeAssetName, typeof(GameObject));
            if (goPattern == null)
            {
                Debug.LogError("GameObject is null ( " + prefabName + " )");
            }
            goPattern.name = prefabName;
            SWDebug.Log("Preloaded Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htFlyPreload[ prefabName ] ) + " Times )");
            this.CreatePrefabPoolOption(goPattern, "Patterns", SWHelper.SafeIntCast(htFlyPreload[prefabName]));

            yield return null;
            curNumber++;
            if ( SWGM.shared.tsc != null ) {
                SWGM.shared.tsc.SetProgress( curNumber / maxCount );
            }
        }

        this.www.assetBundle.Unload( false );


        if ( htLevel2 != null ) {
            SWDebug.Log( "Load second level part..." );
            // load second bundle

            pathMain = SWHelper.SafeStringCast( SWGM.shared.GetTemporaryValue( "abMain2" ) ) ?? "level_01";
            pathBundle = ResourcesDownloadManager.GetAssetBundlePath( pathMain != null ? pathMain : "level_01" );
            if ( pathBundle == null ) {
                yield break;
            }
            if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( pathBundle ) ) {
                Debug.LogWarning( "File not found:" + pathBundle );
                yield break;
            }

            this.www = new WWW( pathBundle );
            yield return this.www;

            foreach ( string prefabName in htPreload2.Keys ) {
                completeAssetName = "assets/resources/prefabs/levels/" + pathMain + "/" + prefabName + ".prefab";
                GameObject goPattern = ( GameObject )this.www.assetBundle.LoadAsset( completeAssetName, typeof( GameObject ) );
                if ( goPattern == null ) {
                    Debug.LogError( "GameObject is null ( " + prefabName + " )" );
                }
                goPattern.name = prefabName;
                SWDebug.Log( "Preloaded Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htPreload2[ prefabName ] ) + " Times )" );
                this.CreatePrefabPoolOption( goPattern, "Patterns", SWHelper.SafeIntCast( htPreload2[ prefabName ] ) );
                yield return null;

                curNumber++;
                if ( SWGM.shared.tsc != null ) {
                    SWGM.shared.tsc.SetProgress( curNumber / maxCount );
                }
            }
            this.www.assetBundle.Unload( false );


            // FLY PATTERNS

            pathFly = SWHelper.SafeStringCast( SWGM.shared.GetTemporaryValue( "abFly2" ) ) ?? "level_01_fly";
            pathBundle = ResourcesDownloadManager.GetAssetBundlePath( pathFly != null ? pathFly : "level_01_fly" );
            if ( pathBundle == null ) {
                yield break;
            }
            if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( pathBundle ) ) {
                Debug.LogWarning( "File not found:" + pathBundle );
                yield break;
            }

            this.www = new WWW( pathBundle );
            yield return this.www;

            foreach ( string prefabName in htFlyPreload2.Keys ) {
                completeAssetName = "assets/resources/prefabs/levels/" + pathFly + "/" + prefabName + ".prefab";
                GameObject goPattern = ( GameObject )this.www.assetBundle.LoadAsset( completeAssetName, typeof( GameObject ) );
                if ( goPattern == null ) {
                    Debug.LogError( "GameObject is null ( " + prefabName + " )" );
                }
                goPattern.name = prefabName;
                SWDebug.Log( "Preloaded Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htFlyPreload2[ prefabName ] ) + " Times )" );
                this.CreatePrefabPoolOption( goPattern, "Patterns", SWHelper.SafeIntCast( htFlyPreload2[ prefabName ] ) );
                yield return null;

                curNumber++;
                if ( SWGM.shared.tsc != null ) {
                    SWGM.shared.tsc.SetProgress( curNumber / maxCount );
                }
            }
            this.www.assetBundle.Unload( false );

        }
        #region EventItems

        // Event items come from their own bundle, named by the event data. The prefab is pooled in
        // "Misc", and its name is kept for HandleSpecialEvent.
        if ( specialEventItemData != null ) {

            // load event item

            if ( SWGM.shared.tsc != null ) {
                SWGM.shared.tsc.SetStatusMessage( "..." );
                SWGM.shared.tsc.SetProgress( 0 );
            }

            string abPath = SWHelper.SafeStringCast( specialEventItemData[ "assetBundleName" ] );
            string eiPath = ResourcesDownloadManager.GetAssetBundlePath( abPath );
            
            if ( !ResourcesDownloadManager.AssetBundleExistsAtPath( eiPath ) ) {
                Debug.LogWarning( "File not found:" + eiPath );
                yield break;
            }

            this.www = new WWW( eiPath );
            yield return this.www;
            
            if ( SWGM.shared.tsc != null ) {
                SWGM.shared.tsc.SetProgress( 0.5f );
            }
            yield return null;

            eventItemName = SWHelper.SafeStringCast( specialEventItemData[ "assetName" ] );
            if( eventItemName == null ) {
                Debug.LogError( "no assetName found in Bundle:" +  abPath);
            }

            completeAssetName = "assets/_prefabs/eventitems/" + eventItemName + ".prefab";
            GameObject goEventItem = ( GameObject )this.www.assetBundle.LoadAsset( completeAssetName, typeof( GameObject ) );
            goEventItem.name = eventItemName;

            this.CreatePrefabPoolOption( goEventItem, "Misc", SWHelper.SafeIntCast( specialEventItemData[ "preloadAmount" ] ), 1024 );
            
            yield return null;

            this.www.assetBundle.Unload( false );
            
            if ( SWGM.shared.tsc != null ) {
                SWGM.shared.tsc.SetProgress( 1f );
            }
        }

        #endregion

        #region Enemy Boss
        // This call also clears the boss entry from temporary storage. The data stays cached here
        // for CreateEnemyBoss.
        Hashtable bossData = GetCurrentEnemyBossData();
        // add enemy boss
        if ( bossData != null ) {
            string prefabName = SWHelper.SafeStringCast( bossData[ "pfName" ] );
            if ( prefabName == null ) {
                Debug.LogError( "Prefabname of boss is missing!" );
            } else {

                // The scene instance serves as the pool's prefab and is then deactivated.
                GameObject goBoss = Instantiate( Resources.Load( "Prefabs/Enemies/Bosses/" + prefabName ) ) as GameObject;
                goBoss.name = prefabName;
                this.CreatePrefabPoolOption( goBoss, "Enemies", 1, 1024 );
                goBoss.SetActive( false );

                // enemy ammo
                int ammoPreloadAmount = SWHelper.SafeIntCast( bossData[ "ammoPreloadAmount" ] );
                // Ammo falls back to 10 pooled shots when the value reads as 0.
                if ( ammoPreloadAmount == 0 ) {
                    ammoPreloadAmount = 10;
                }

                GameObject goEnemyAmmo = Instantiate( Resources.Load( "Prefabs/Enemies/Misc/EnemyAmmo" ) ) as GameObject; ;
                goEnemyAmmo.name = "EnemyAmmo";
                this.CreatePrefabPoolOption( goEnemyAmmo, "Misc", ammoPreloadAmount, 1024 );
                goEnemyAmmo.SetActive( false );
            }
        }

        #endregion

        // Load Camera effect from Resources
        if (!SWGM.shared.OptionsLowSpecsEnabled && htLevel.ContainsKey("cpfx"))
        {
            UnityEngine.Object resourceObject = Resources.Load( SWHelper.SafeStringCast( htLevel[ "cpfx" ] ) );
            if (resourceObject != null )
            {
                GameObject goParticle = Instantiate( resourceObject ) as GameObject;
                if ( goParticle != null ) {
                    goParticle.transform.parent = cam.transform;
                    pc.flyingModeController.GOCamEffect = goParticle;

                    Transform tf = ( ( GameObject )resourceObject ).GetComponent<Transform>();
                    if ( tf != null ) {
                        goParticle.transform.localPosition = tf.localPosition;
                    }
                }
            }
            else
            {
                Debug.LogWarning(SWHelper.SafeStringCast( htLevel[ "cpfx" ] ) + " not found!");
            }
        }
        
        PlayMakerFSM.BroadcastEvent("DONE");

        if ( SWGM.shared.tsc != null ) {
            SWGM.shared.tsc.SetStatusMessage( "loadMessage3" );
        }

        yield return null;
    }
    
    #endregion

    /// <summary>
    /// Resources counterpart of the bundle loader. It loads the prefabs without instantiating them
    /// and pools them. Fly patterns come from the "&lt;level&gt;_Fly" folder, and second-level
    /// prefabs always come from the "Level_01" folders. The camera effect is loaded whatever the
    /// low-spec option says.
    /// </summary>
    public void CreateSpawnPools()
    {
        string pathLR = "Prefabs/Levels/" + currentLevel + "/LevelResources";
        GameObject goResourceLink = Resources.Load(pathLR) as GameObject;
        GameObject newLR = Instantiate(goResourceLink) as GameObject;

        newLR.transform.parent = transform.parent;
        ParallaxController.InitializeAllParallaxControllers();

        Hashtable htPreload = (Hashtable)this.htLevel["preload"];

        SWDebug.Log("CREATE SPAWN POOLS! " + htPreload.Count);
        if (htPreload == null)
        {
            Debug.LogError("preload is null!");
        }
        // Same one-copy guarantee for the fly-end transition as in the bundle path.
        if (!htPreload.ContainsKey(patnameFlyEndTransition))
            htPreload.Add(patnameFlyEndTransition, 1);

        foreach (string prefabName in htPreload.Keys)
        {
            string path = "Prefabs/Levels/" + currentLevel + "/" + prefabName;
            GameObject goPattern = Resources.Load(path) as GameObject;
            if(goPattern != null){
                SWDebug.Log("Preload Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htPreload[ prefabName ] ) + " Times )");
            }else{
                SWDebug.Log("Pattern is null:"+path);
            }
            this.CreatePrefabPoolOption(goPattern, "Patterns", SWHelper.SafeIntCast(htPreload[prefabName]));
        }

        Hashtable htPreloadFly = (Hashtable)this.htLevel["preloadFly"];

        if (htPreloadFly == null)
        {
            Debug.LogError("preload Fly is null!");
        }
        foreach (string prefabName in htPreloadFly.Keys)
        {
            string path = "Prefabs/Levels/" + currentLevel + "_Fly/" + prefabName;
            GameObject goPattern = Resources.Load(path) as GameObject;
            SWDebug.Log("Preload Flying Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htPreloadFly[ prefabName ] ) + " Times )");
            this.CreatePrefabPoolOption( goPattern, "Patterns", SWHelper.SafeIntCast( htPreloadFly[ prefabName ] ) );
        }

        // add second data
        if ( htLevel2 != null ) {
            Hashtable htPreloadX = (Hashtable)this.htLevel2[ "preload" ];
            string currentLevelX = "Level_01"; 
            if ( htPreloadX == null ) {
                Debug.LogError( "preload is null!" );
            }

            if ( this.htLevel2.ContainsKey( "flyEndTrans" ) ) {
                string flyEndTransition = SWHelper.SafeStringCast( this.htLevel2[ "flyEndTrans" ] );
                if ( !htPreloadX.ContainsKey( flyEndTransition ) && !this.patnameFlyEndTransition.Equals( flyEndTransition ) ) {
                    htPreloadX.Add( flyEndTransition, 1 );
                }
            }

            foreach ( string prefabName in htPreloadX.Keys ) {
                string path = "Prefabs/Levels/" + currentLevelX + "/" + prefabName;
                SWDebug.Log("Preload Pattern Prefab: " + prefabName + " (" + SWHelper.SafeIntCast( htPreloadX[ prefabName ] ) + " Times )");
                GameObject goPattern = Resources.Load( path ) as GameObject;
                this.CreatePrefabPoolOption( goPattern, "Patterns", SWHelper.SafeIntCast( htPreloadX[ prefabName ] ) );
            }

            Hashtable htPreloadFlyX = (Hashtable)this.htLevel2[ "preloadFly" ];

            if ( htPreloadFlyX == null ) {
                Debug.LogError( "preload Fly is null!" );
            }
            foreach ( string prefabName in htPreloadFlyX.Keys ) {
                string path = "Prefabs/Levels/" + currentLevelX + "_Fly/" + prefabName;
                GameObject goPattern = Resources.Load( path ) as GameObject;
                SWDebug.Log( "Preload Flying Pattern Prefab: " + goPattern.name + " (" + SWHelper.SafeIntCast( htPreloadFlyX[ prefabName ] ) + " Times )" );
                this.CreatePrefabPoolOption( goPattern, "Patterns", SWHelper.SafeIntCast( htPreloadFlyX[ prefabName ] ) );
            }
        }

        // Load Camera effect from Resources
        if (htLevel.ContainsKey("cpfx"))
        {
            UnityEngine.Object resourceObject = Resources.Load(SWHelper.SafeStringCast(htLevel["cpfx"]));
            if (resourceObject != null)
            {
                GameObject goParticle = Instantiate(resourceObject) as GameObject;
                pc.flyingModeController.GOCamEffect = goParticle;
                if (goParticle != null)
                {
                    goParticle.transform.parent = cam.transform;
                }
            }
            else
            {
                Debug.LogWarning(SWHelper.SafeStringCast(htLevel["cpfx"]) + " not found!");
            }
        }
    }

    /// <summary>
    /// Uses a preload amount of 3.
    /// </summary>
    public void CreatePrefabPoolOption(GameObject prefab, string poolname)
    {
        CreatePrefabPoolOption(prefab, poolname, 3);
    }

    /// <summary>
    /// Registers a pool for the prefab in the named PoolManager pool. Despawned copies are never
    /// culled and the instance count is unlimited. A missing pool only logs an error.
    /// </summary>
    public void CreatePrefabPoolOption(GameObject prefab, string poolname, int preloadAmount, int cullAbove = 4, int cullDelay = 5)
    {
        PrefabPool prefabPool = new PrefabPool(prefab.transform);

        prefabPool.preloadAmount = preloadAmount;
        prefabPool.cullDespawned = false;
        prefabPool.cullAbove = 4;
        prefabPool.cullDelay = 5;
        prefabPool.cullMaxPerPass = 1;
        prefabPool.limitInstances = false;
        prefabPool.limitAmount = 0;

        // Pattern prefabs get their Ferr2D colliders built on the prefab itself before the pool is
        // registered.
        if (poolname.Equals("Patterns"))
        {
            PatternController pc = prefab.GetComponent<PatternController>();
            pc.CreateFerr2dColliders();
        }

        if (PoolManager.Pools.ContainsKey(poolname))
        {
            PoolManager.Pools[poolname].CreatePrefabPool(prefabPool);
        }
        else
        {
            SWDebug.LogError("Pool not found:" + poolname);
        }
    }

    /// <summary>
    /// Gets all pattern prefab names from level specific "_patl" file.
    /// </summary>
    /// <returns>The pattern prefab names.</returns>
    public ArrayList GetPatternPrefabNames()
    {
        ArrayList arrList = null;
        string path = "LevelData/" + currentLevel + "_patl";
        TextAsset textAsset = (TextAsset)Resources.Load(path);
        if (textAsset != null)
        {
            arrList = (ArrayList)SWMiniJSON.jsonDecode(textAsset.text);
        }
        else
        {
            SWDebug.LogError("PatternList not found: " + path);
        }

        return arrList;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old and new containers both exist until
    /// then.
    /// </summary>
    private void LoadLevelResourcePrefabFromResources() {
        // remove old container
        LevelResources lr = LevelResources.current;
        if(lr != null){
            Destroy(lr.gameObject);
        }

        this.CreateNewLevelResourceInScene();
    }

    /// <summary>
    /// Instantiates the level's LevelResources prefab next to the generator and returns its
    /// component.
    /// </summary>
    public LevelResources CreateNewLevelResourceInScene() {
        string pathLR = "Prefabs/Levels/" + currentLevel + "/LevelResources";
        GameObject goResourceLink = Resources.Load(pathLR) as GameObject;
        if (goResourceLink == null)
        {
            Debug.LogError("LevelResources prefab not found in \"" + pathLR + "\"");
        }

        GameObject container = (GameObject)Instantiate(goResourceLink);
        container.name = "LevelResources";
        container.tag = "EditorOnly";
        container.transform.parent = transform.parent;

        LevelResources lrc = container.GetComponent<LevelResources>();

        return lrc;
    }

    /// <summary>
    /// Fades out the transition scene when one is present.
    /// </summary>
    public void RemoveTransitionScene()
    {
        if ( SWGM.shared.tsc != null ) {
            SWGM.shared.tsc.FadeOutTransitionScene();
        }
    }

    #region Special Event Item

    /// <summary>
    /// Active event item settings taken from SWGM in Awake; null means no event item is spawned or
    /// loaded.
    /// </summary>
    private Hashtable _htSpecialEventItemData;
    private Hashtable specialEventItemData {
        get { return this._htSpecialEventItemData; }
        set { this._htSpecialEventItemData = value; }
    }
    private int nextMetersEventItem;
    private int curEventItemInterval;
    /// <summary>
    /// The first item is due once the player reaches the minimum interval in meters.
    /// </summary>
    private void InitEventItem()
    {
        this.specialEventItemData = SWGM.shared.GetActiveEventItemData();
        this.curEventItemInterval = EventItemController.minIntervalMeters;
        this.nextMetersEventItem = this.curEventItemInterval;
    }
    
    /// <summary>
    /// Spawns an event item on a newly added pattern once its meter mark reaches the next due
    /// point. The interval is then multiplied and floored. Example: interval 500 and factor 1.5,
    /// spawned at 520 m, give interval 750 and the next item at 1270 m. With a minimum of 0 every
    /// pattern gets one.
    /// </summary>
    private void HandleSpecialEvent(PatternController pc)
    {
        int meters = (int)SWGM.shared.pc.getMeters( pc.transform.position );

        if ( this.specialEventItemData != null ) {
            if ( EventItemController.minIntervalMeters == 0 || meters >= this.nextMetersEventItem ) {
                this.curEventItemInterval = Mathf.FloorToInt( this.curEventItemInterval * EventItemController.multiIntervalMeters );
                this.nextMetersEventItem = meters + this.curEventItemInterval;
                Transform t = PoolManager.Pools[ "Misc" ].Spawn( PoolManager.Pools[ "Misc" ].prefabs[ this.eventItemName ] );
                EventItemController eic = t.GetComponent<EventItemController>();
                eic.Init( pc );
            }
        }
    }
    #endregion

    #region Boss
    /// <summary>
    /// Reads the cached boss data only. It returns false when there is no boss or no
    /// "offerDoubleDamage" entry.
    /// </summary>
    public bool ShowOfferDoubleDamage() {
        return ( this._enemyBossData != null && _enemyBossData.ContainsKey( "offerDoubleDamage" ) ) ? (bool)_enemyBossData[ "offerDoubleDamage" ] : false;
    }

    /// <summary>
    /// True when the boss's "appearanceFlightLevel" equals the flight level the player has reached.
    /// </summary>
    public bool ShowBossInFlightLevel() {
        if ( this.GetCurrentEnemyBossData() != null ) {
            int flevel = SWHelper.SafeIntCast( this._enemyBossData[ "appearanceFlightLevel" ] );
            if ( flevel == this.pc.ingameStatistics.flyLevelReached ) {
                return true;
            }
        }
        return false;
    }

    private Hashtable _enemyBossData;
    /// <summary>
    /// The first call moves the boss data out of temporary storage. Later calls return the cached
    /// table, so the boss is never read from storage twice.
    /// </summary>
    public Hashtable GetCurrentEnemyBossData() {
        if ( this._enemyBossData == null ) {
            this._enemyBossData = (Hashtable)SWGM.shared.GetTemporaryValue( "enemyBoss" );
        }
        if ( this._enemyBossData != null ) {
            // erase, boss shouldn't appear twice
            SWGM.shared.SetTemporaryValue( "enemyBoss", null );
        }
        return this._enemyBossData;
    }

    private EnemyBossController _enemyBossController;
    /// <summary>
    /// Found in the scene on first access when not already set by CreateEnemyBoss.
    /// </summary>
    public EnemyBossController enemyBossController {
        get {
            if ( this._enemyBossController == null ) {
                this._enemyBossController = FindObjectOfType<EnemyBossController>();
            }
            return this._enemyBossController;
        }
        set { this._enemyBossController = value; }
    }
    /// <summary>
    /// Spawns the boss pooled during preload, looked up by its prefab name. It parents the boss to
    /// the temp container, deactivates it and passes it the boss data.
    /// </summary>
    public void CreateEnemyBoss() {
        // add enemy boss
        Hashtable bossData = GetCurrentEnemyBossData();
        if ( bossData != null ) {
            string prefabName = SWHelper.SafeStringCast( bossData[ "pfName" ] );
            Transform t = PoolManager.Pools[ "Enemies" ].Spawn( PoolManager.Pools[ "Enemies" ].prefabs[ prefabName ] );
            this._enemyBossController = t.GetComponent<EnemyBossController>();
            t.parent = SWGM.shared.tempContainer.transform;
            this._enemyBossController.gameObject.SetActive( false );
            this._enemyBossController.Init( bossData );
        }
    }
    #endregion
}
