/*
 * Declares the shared state of the partial player class. This covers movement and jump state,
 * references to scene objects and effects, score counters paired with validators, effect timers,
 * and the flight values the other parts read and tween. Many public fields carry HideInInspector,
 * so they stay public but are hidden from the Inspector. Two nested classes hold per-run data: a
 * buff value read once, and statistics that GetStatisticsData serializes.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class playerController : MonoBehaviour
{	
	/// <summary>
	/// Current movement state. MovementUpdate calls MoveDash while it is Dash and does no runner
	/// movement while it is Inactive, and the animation helpers set it.
	/// </summary>
	public MoveMode moveMode	= MoveMode.Inactive; 
	[HideInInspector]
	public Vector3 moveDirection				= Vector3.zero;
	
	private bool mTouchEnabled					= true;
	
	[HideInInspector]
	public bool isJumping;
	
	[HideInInspector]
	public Vector3 ccCenter						=  Vector3.zero;

	[HideInInspector]
	public bool isDead;

	[HideInInspector]
	public bool isFinalDashing;
	
	[HideInInspector]
	public string strMount						= "Gargoyle";		// the mount which the character is riding
	
	private string mountAnimationSuffix			= string.Empty;		// the suffix which is appended to a specific base animation-name 

	/// <summary>
	/// Jumps since the player was last grounded. On_TouchStart allows a jump while this is below
	/// maxJumpCount, and MoveCharacter resets it to 0 on landing.
	/// </summary>
	private int countJump;

	// Fixed Jump vars
	[HideInInspector]
	public bool isFixedJump				= false;
	/// <summary>
	/// Height gained in the current jump, compared with maxJumpHeight or smallJumpHeight to end the
	/// upward push.
	/// </summary>
	[HideInInspector]
	public float curJumpHeight			= 0;
	
	private JumpType jumpType				= JumpType.None;
	
	private PlayerDeath deathType;
	
	// GameObjects
	[HideInInspector]
	public camera2d cam2d;
	[HideInInspector]
	public SkeletonAnimation skeletonAnimation;
	private GameObject goRelayCharacter;
	[HideInInspector]
	public BoxCollider footCollider;
	[HideInInspector]
	public BoxCollider bodyCollider;
	[HideInInspector]
	public BoxCollider coinCollider;
	
	[HideInInspector]
	public CharacterController characterController;
	/// <summary>
	/// Local skeleton position recorded at Start and restored by changeMount.
	/// </summary>
	private Vector3 offsetBoneAnimation		= Vector3.zero;

	private Vector3 offsetFootCollider		= Vector3.zero;
	private Vector3 scaleFootCollider		= Vector3.zero;

	private Vector3 offsetBodyCollider		= Vector3.zero;
	
	private Vector3 scaleBodyCollider 		= Vector3.zero;
	
	/// <summary>
	/// Character-controller shape used without a mount; changeMount writes ccCenter, ccRadius and
	/// ccHeight back.
	/// </summary>
	[HideInInspector]
	public float ccRadius					= 0;
	[HideInInspector]
	public float ccHeight					= 0;
	
	[HideInInspector]
	public MountController mountController;
	[HideInInspector]
	public PetController flyingPet;
	
	[HideInInspector]
	public PetController runningPet;
	[HideInInspector]
	public Vector3 offsetFlyingPet				= Vector3.zero;
	[HideInInspector]
	public float xOffsetRunningPet				= 2;
	[HideInInspector]
	public Vector3 offsetDashFlyingPet			= Vector3.one;
	[HideInInspector]
	public Vector3 offsetDashRunningPet			= Vector3.one;

	[HideInInspector]
	public ShadowController shadowController;
	[HideInInspector]
	public Vector3 shadowScale					= Vector3.zero;
	[HideInInspector]
	public Vector3 shadowOffset					= Vector3.zero;
	
	[HideInInspector]
	public long valCurrentPoints;
	
	[HideInInspector]
	public long RelayValCurrentPoints;
	
	/// <summary>
	/// Starts at Int64.MaxValue and falls by exactly what valCurrentPoints gains, so Int64.MaxValue
	/// minus it equals the points added since the last reset; GetScoreData sends both.
	/// </summary>
	[HideInInspector]
	private long validatorPoints				= System.Int64.MaxValue;
	
	[HideInInspector]
	private long RelayValidatorPoints				= System.Int64.MaxValue;
	
	/// <summary>
	/// Same scheme for event items: AddEventItem subtracts here what it adds to valEventItems.
	/// </summary>
	[HideInInspector]
	public long validatorEventItems			= System.Int64.MaxValue;
	
	[HideInInspector]
	public int valCoinGroupsCollected;
	[HideInInspector]
	public int valCoinGroupBonusTotal;
	
	/// <summary>
	/// Coins counted toward the next flight section; reset to 0 whenever a flight section is
	/// triggered.
	/// </summary>
	[HideInInspector]
	public int valCoinsCollectedForNextFlightMode;
	
	[HideInInspector]
	public int valKills;
	
	[HideInInspector]
	public long valItemPoints = 0;

	public InGameStatistics ingameStatistics = new InGameStatistics();
	
	/// <summary>
	/// Seconds of unpaused play while alive.
	/// </summary>
	[HideInInspector]
	public float timeRun = 0;
	
	[HideInInspector]
	public long valEventItems = 0;
	
	[HideInInspector]
	public int valCrownsCollected;
	
	[HideInInspector]
	public ParticleSystem particlesRunning;
	[HideInInspector]
	public Vector3 offsetParticlesRunning		= Vector3.zero;
	public Vector3 offsetParticleCoinCollecting	= Vector3.zero;
	public Vector3 offsetParticleCoinCollectingMount = Vector3.zero;
	
	[HideInInspector]
	public GameObject goDashEffect;
	
	[HideInInspector]
	public tk2dSprite spriteDash;
	 
	[HideInInspector]
	public GameObject goSpeedEffect;
	[HideInInspector]
	public GameObject goGiantEffect;
	[HideInInspector]
	public GameObject goGiantEffectMount;
	[HideInInspector]
	public TrailRenderer trailJumpEffect;

	[HideInInspector]
	public GameObject goShield;
	[HideInInspector]
	public GameObject goShieldExplosion;
	[HideInInspector]
	public GameObject goInvincibility;
	/// <summary>
	/// Length of the invincibility after a shield charge is used; _curTimeShieldPostInvincibility
	/// counts it down.
	/// </summary>
	[HideInInspector]
	public float timeShieldPostInvincibility;
	private float _curTimeShieldPostInvincibility;
	
	[HideInInspector]
	public GameObject goDizzyEffect;
	
	private Vector3 origDizzyOffset 			= Vector3.zero;
	
	/// <summary>
	/// Remaining dizzy seconds; any positive value means dizzy.
	/// </summary>
	private float timeCurDizzy;
	
	[HideInInspector]
	public float maxJumpHeight		= 5.0f;
	
	[HideInInspector]
	public float smallJumpHeight	= 2.0f;
	
	[HideInInspector]
	public float flightJumpHeight	= 1.5f;
	
	/// <summary>
	/// Subtracted from moveDirection.y per second while airborne.
	/// </summary>
	[HideInInspector]
	public float gravity 			= 0.4f;
	
	[HideInInspector]
	public  float flightGravity 			= 0.3f;
	
	[HideInInspector]
	public  float jumpPower 				= 1.0f;
	
	[HideInInspector]
	public  float jumpPowerFlightMode 	= 1.0f;
	
	/// <summary>
	/// Latest target speed; the speed property returns the eased current value from speedTweener
	/// instead.
	/// </summary>
	[HideInInspector]
	public float _speed						= 1.0f;
	
	// animation maker
	[HideInInspector]
	public float fallAnimTriggerFactor = 5;
	
	/// <summary>
	/// A controller vertical velocity below minus this raises countJump to at least 1, so walking
	/// off a ledge uses up the first jump.
	/// </summary>
	[HideInInspector]
	public float fallJump1Count = 5;
	
	private float maxTimeDizzy 				= 1.0f;
	
	/// <summary>
	/// Horizontal speed while dizzy; InitDizzy tweens it by name through the property below.
	/// </summary>
	private float _speedDizzy;
	
	public float speedDizzy
	{
		get{ return _speedDizzy; }
		set{
			  this._speedDizzy = value;
			}
	}
	
	
	// Variables for adjusting the character rotation to the path
	private Vector3 lastPlayerPosition		= Vector3.zero;
	private Vector3 curPlayerPosition		= Vector3.zero;
	[HideInInspector]
	public bool adjustCharacterRotation;
	
	// Dash-specific vars
	public bool isDashing
	{
		// Derived from elapsed dash time, so it stays false after InitDash until the next Update
		// adds time.
		get{
			return _curEffectDurationDash > 0;
		}
	}
	private Vector3 origDashPosition		= Vector3.zero;
	private Vector3 origDashScale			= Vector3.zero;
	
	private Vector3 origShieldPosition		= Vector3.zero;
	private Vector3 origShieldScale			= Vector3.zero;
	
	private Vector3 origMagnetPosition		= Vector3.zero;
	
	[HideInInspector]public float MagnetRange				= 8; 
	[HideInInspector]public float negMagnetRange 			= 0.5f;
	
	[HideInInspector]public float speedStartDash			= 20.0f;
	/// <summary>
	/// Horizontal dash speeds; the start dash uses speedStartDash. curveDashDampY turns the
	/// vertical distance to the dash height into vertical speed.
	/// </summary>
	[HideInInspector]public float speedDash				= 10.0f;
	[HideInInspector]public AnimationCurve curveDashDampY;

	[HideInInspector]public float heightDash				= 3.0f;
	[HideInInspector]public float durationBridgesAfterDash	= 4;
	/// <summary>
	/// Meter mark at which a distance-based dash ends; 0 means the dash is time-based.
	/// </summary>
	private float dashEndsAtMeters=0;

	[HideInInspector]public PowerUpType activePowerUp		= PowerUpType.None;
	/// <summary>
	/// A positive effect duration means active, and the matching _cur field counts elapsed seconds.
	/// </summary>
	[HideInInspector]public float effectDurationDash		= 0;
	private float _curEffectDurationDash=0;
	
	[HideInInspector]
	public float effectDurationMagnet 		= 0;
	private float _curEffectDurationMagnet 	= 0;
	
	[HideInInspector]
	public float effectDurationBridge 		= 0;
	private float _curEffectDurationBridge 	= 0;
	
	[HideInInspector]
	public float effectDurationGiant			= 0;
	private float _curEffectDurationGiant 	= 0;
	
	/// <summary>
	/// Set true by InitFlyingMode and FlyingMode_AnimateTransitionToFinalStep, and false once
	/// flying or running resumes.
	/// </summary>
	[HideInInspector]
	public bool destroyOnCollision;
	
	[HideInInspector]
	public bool flagStartDashActive;
	
	// Postprocess
	[HideInInspector]
	public bool isPostFxActive;
	
	private EchoPFX pfxSepiaFilm;
	private EchoPFX pfxRessurection;
	
	// Flyer variables
	public GameMode gameMode				= GameMode.Runner;

	[HideInInspector]
	public HudController hud;
	[HideInInspector]
	public ParallaxController parallaxBackground;
	
	/// <summary>
	/// Peak vertical speed of the lift-off and descent tweens.
	/// </summary>
	[HideInInspector]
	public float maxCurFlyingSpeed 		= 15;
	/// <summary>
	/// Tweened by name through this property.
	/// </summary>
	public float _curFlyingUpSpeed			
	{ 
		get{ return __curFlyingUpSpeed; }
		set{ __curFlyingUpSpeed = value; }
	}
	private float __curFlyingUpSpeed 		= 0;
	
	private float metersToTransition 		= 10;
	
	private float zoneTransitFlying 		= 0;
	/// <summary>
	/// -1 keeps the descent check in MovementUpdate off until the last flight pattern sets a real
	/// x.
	/// </summary>
	private float zoneTransitRunning		= -1;
	
	/// <summary>
	/// Horizontal flight speed; InitFlyingMode replaces it with the level's highest speed.
	/// </summary>
	private float flyingXSpeed				= 8.5f;
	public float curDownhillXSpeed 			{get{return _curDownhillXSpeed;} set{ _curDownhillXSpeed = value; }}
	private float _curDownhillXSpeed=0;
	private float downhillYDistance			= 1;
	public float curDownhillYDistance			{get{return _curDownhillYDistance;} set{ _curDownhillYDistance = value; }}
	private float _curDownhillYDistance=0;
	
	[HideInInspector]public FlyingModeController flyingModeController;
	
	private Vector2 flyingDeltaPos			= Vector2.zero;
	private float flightModeSensitivity		= 1;
	
	private float _curMusicVolume;
	
	private EnemyBossController enemyBoss;
	private bool hasAcceptedDoubleDamageOffer;
	
	private string startCharacter;
	private string relayCharacter;
	/// <summary>
	/// Frames left in the collision lock; SetCollisionLock sets it to numberCollisionFramesWait,
	/// which is 3.
	/// </summary>
	private int lockedCollisionFrames = 0;
	private int numberCollisionFramesWait = 3;

	[HideInInspector]public bool cameraIsAttached = true;
	
	private int damageVsBoss = 1;
	
	// Movement state
	private bool wasGrounded;
	/// <summary>
	/// True for one frame after snapping onto a slope, which forces MoveCharacter's airborne branch
	/// to run again on the next frame.
	/// </summary>
	private bool wasAttachedToGround;
	private bool jumpTrailIsEnabled;
	private float dTime;
	/// <summary>
	/// Highest meter value shown so far; CountMeters updates the HUD only when it grows.
	/// </summary>
	private long lastMeters;
	private long tempMeters;
	/// <summary>
	/// World x where meter counting starts; the relay copy restarts when a relay character takes
	/// over.
	/// </summary>
	private float _xStartPos;
	private float _xStartPosRelay;
	private LayerMask groundLayerMask;
	private Transform tempContainerTransform;
	
	protected bool isPaused;
	protected AnimationClip currentClip;
	
	private Transform _transform;
	
	/// <summary>
	/// Hides Component.transform with a cached GetComponent lookup; code in this class that uses
	/// transform goes through it.
	/// </summary>
	public new Transform transform
	{
		get
		{
			if(_transform == null)
				_transform = GetComponent<Transform>();
			
			return _transform;
		}
	}
		
	public TemporaryStoredBuffValues buffValues = new TemporaryStoredBuffValues();

	/// <summary>
	/// Buff values read once per run by Init, which Start calls.
	/// </summary>
	public class TemporaryStoredBuffValues
	{
		public int EnemyScore;
		
		public TemporaryStoredBuffValues()
		{
		}
		
		public void Init()
		{
			EnemyScore = (int)SWUserData.shared.GetValueForBuffAdvantage("enemyScoreBonus");
		}
	}

	// This class should be used for stats per level, and reported after the level
	public class InGameStatistics
	{
		public int killedSmallGarlian = 0;
		public int killedBigGarlian = 0;
		public int killedCloud = 0;
		public int killedSkunk = 0;
		public int killedBoss = 0;
		public int evadedSkunk = 0;
		public int jumpedOnSmallGarlian = 0;
		public int jumpedOnBigGarlian = 0;
		public int flyLevelReached = 0;
		public int PowerUpsCollected = 0;
		public int coinsCollected = 0;
		/// <summary>
		/// Flight titles earned, joined with commas by GetStatisticsData.
		/// </summary>
		public ArrayList listFlightLevelTitles = new ArrayList();
	}
}
