/*
 * Drives a single coin: activation with a staggered animation frame, a pull toward the player
 * while a dash or magnet effect runs, and collection on trigger contact that scores points, plays
 * a sound and hides the coin. ChangeCoinType sets sprite, clip, value and an optional scale,
 * restoring the recorded sprite and collider sizes first. The low-spec flag and the clip frame
 * count are static and shared by all coins.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CoinController : MonoBehaviour
{
	private tk2dSprite sprite;

	[HideInInspector]
	public CoinType coinType;
	[HideInInspector]
	public CoinGroup coinGroup;

	private bool magnetActive = false;
	private float magnetRange = 0f;
	private bool isActive = false;

	public Texture[] coinTextures;
	
	private playerController _pc;
	private Vector3 origSpriteScale = Vector3.zero;
	private Vector3 origColliderSize = Vector3.zero;
	public int coinValue = 50;
	
	private SWTweenData tweenerMagnet;
	
	private tk2dSpriteAnimator _animator;
	/// <summary>
	/// Read lazily from SWGM once for all coins; ResetCoinController clears it so the next read
	/// queries the option again.
	/// </summary>
	private static bool? _isLowSpec = null;
	
	
	private bool isLowSpec
	{
		get
		{
			if(!_isLowSpec.HasValue)
				_isLowSpec = SWGM.shared.OptionsLowSpecsEnabled;
			
			return _isLowSpec.Value;
		}
	}
	
	private tk2dSpriteAnimator animator {
		get {
			if(_animator == null)
				_animator = GetComponent<tk2dSpriteAnimator>();
			return _animator;
		}
	}

    public static void ResetCoinController()
	{
		_isLowSpec = null;
	}

	private Transform _transform;
	public Transform transform
	{
		get
		{
			if (_transform == null)
				_transform = GetComponent<Transform>();

			return _transform;
		}
	}
	public playerController pc
	{
		get
		{
			if(_pc == null)
				_pc = SWGM.shared.pc;
			return _pc;
		}
	}	

	private void Awake()
	{
		sprite = GetComponent<tk2dSprite>();
		// Copied once at Awake, so later changes to the player's MagnetRange do not reach existing
		// coins.
		magnetRange = pc.MagnetRange;
		
		// Low-spec coins destroy their animator; animator calls elsewhere are guarded by isLowSpec
		// or a null check.
		if(isLowSpec){
			tk2dSpriteAnimator animator = GetComponent<tk2dSpriteAnimator>();
			Destroy(animator);
		}
	}
	
	void OnActivated () {
		isActive = true;
		GetComponent<Renderer>().enabled = true;
		GetComponent<Collider>().enabled = true;
		magnetActive = false;
		
		if(!isLowSpec && animator != null){
			// maxClipFrames is static, so the clip of the first coin to activate sets it for all
			// coins.
			if(maxClipFrames == null)
				maxClipFrames = animator.GetClipByName(clipName).frames.Length - 1;
			
			// Spreads starting frames by world x: x = 10.4 gives int(15.6) = 15, and with
			// maxClipFrames 7 the clip starts at frame 15 % 7 = 1; results lie in 0 to
			// maxClipFrames - 1.
			int randomFrame = (int)(Mathf.Abs(transform.position.x) * 1.5f) % maxClipFrames.Value;
			
			animator.PlayFromFrame(clipName, randomFrame);
		}
	}


	private void Start()
	{
	}
	private void Update()
	{
		if(SWGM.shared.GameisPaused)
			return;
		
		if(pc.effectDurationDash > 0f || pc.effectDurationMagnet > 0f) {
			if(!magnetActive && isActive){
				// Attracts the coin when its x lies strictly between the player's x minus
				// negMagnetRange and plus magnetRange; with the player at 100, negMagnetRange 2
				// and magnetRange 10, coins between 98 and 110 start moving.
				if(transform.position.x > pc.transform.position.x - pc.negMagnetRange){
					if(transform.position.x < pc.transform.position.x + magnetRange){
						InitMagnetEffect(pc.activePowerUp);
					}
				}
			}
		}		
		
		if(magnetActive){
			AddMagnetForce();
		}
	}
	
	void OnPauseGame(){
		if(animator != null){
			animator.Pause();
		}
	}
	
	void OnResumeGame(){
		if(animator != null){
			animator.Resume();
		}
	}

	private void OnTriggerEnter(Collider colider)
	{
		// Either the player's collider or its separate coinCollider counts; a dizzy player passes
		// through without collecting.
		if(isActive && (colider == pc.GetComponent<Collider>() || colider == pc.coinCollider))
		{
			if(!pc.isDizzy) {
				
				PlayCoinSound();
				if(!isLowSpec && animator != null)
					animator.Stop();
				if(!SWGM.shared.isLowSpecsVersion)
					pc.PlayParticleEffectCoinsCollecting(this.transform.position);
				
				SendMessageUpwards("CoinGotCollected", this);
				// Small coins are scaled by multiFlightModeCoinBonus and rounded down, so value 50
				// with a bonus of 1.5 adds 75; big coins add their value unscaled.
				if(!IsBigCoin())
					pc.AddPoints(Mathf.FloorToInt(coinValue * SWGM.constants.multiFlightModeCoinBonus), true, true);
				else
					pc.AddPoints(coinValue, true, true);
				
				
				pc.AddCoin();
				
				// Disabling collider and renderer and clearing both flags prevents a second
				// collection or magnet pull until OnActivated runs again.
				GetComponent<Collider>().enabled = false;
				magnetActive = false;
				isActive = false;
				GetComponent<Renderer>().enabled = false;
			}
		}
	}
	
	bool IsBigCoin(){
		if(sprite.scale.x > 1|| transform.localScale.x > 1)
			return true;
		else
			return false;
	}
	
	public bool ChangeCoinType(CoinType newType){		
		return ChangeCoinType(newType, Vector3.one);
	}
	
	
	public bool ChangeCoinType(CoinType newType, Vector3 newScale){		
		
		if(sprite == null)
			sprite = GetComponent<tk2dSprite>();
		
		if(sprite != null){
			// An x of zero marks the original scale as not yet recorded; once recorded it is
			// restored before each change, so scales never compound: scale 2 then 3 gives 3, not
			// 6.
			if(origSpriteScale.x == 0f){
				origSpriteScale = sprite.scale;
			} else {
				sprite.scale = origSpriteScale;
			}
			
			if(!isLowSpec && animator != null){
				// Names come from the enum position plus one, so the first CoinType uses clip
				// Coin1 and sprite coin_Lvl1_4.
				clipName = "Coin" + ((int)newType + 1);
				sprite.SetSprite("coin_Lvl" + ((int)newType + 1) + "_4");
			}
			else
				sprite.SetSprite("coin_Lvl" + ((int)newType + 1) + "_4");
			
			coinValue = (int)SWGM.shared.htCoinValues[newType];
			coinType = newType;
			
			// Returns true only when a non-unit x or y scale was applied; a unit scale restores
			// any recorded collider size and returns false.
			if(newScale.x != 1f || newScale.y != 1f){
				sprite.scale = new Vector3(sprite.scale.x * newScale.x, sprite.scale.y * newScale.y, sprite.scale.z * newScale.z);				
				
				BoxCollider box = (BoxCollider)GetComponent<Collider>();					
				if(origColliderSize.x == 0){
					origColliderSize = box.size;
				}
				box.size = new Vector3(origColliderSize.x * newScale.x, origColliderSize.y * newScale.y, origColliderSize.z * newScale.z);
				return true;
			} else if(origColliderSize.x != 0){
				((BoxCollider)GetComponent<Collider>()).size = origColliderSize;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Per-type weight rising from 1 to 3; any type not listed gives 0.
	/// </summary>
	public float valuerInCoinGroup
	{
		get {
			switch(coinType)
			{
			case CoinType.Bronze_1:
				return 1f;
			case CoinType.Bronze_2:
				return 1.2f;
			case CoinType.Silber_1:
				return 1.4f;
			case CoinType.Silber_2:
				return 1.6f;
			case CoinType.Gold_1:
				return 1.8f;
			case CoinType.Gold_2:
				return 2f;
			case CoinType.Rainbow_1:
				return 2.5f;
			case CoinType.Rainbow_2:
				return 3f;
			}

			return 0f;
		}
	}

	private void InitMagnetEffect(PowerUpType pType){
		magnetActive = true;
		// Speedburst (the dash) pulls with a speed of 0.5, other power-ups with 0.75.
		float speed = pType == PowerUpType.Speedburst ? 0.5f: 0.75f;
		SWTweener.InitTweener(ref tweenerMagnet, 0.5f, 0,speed);
	}
	
	public void ResetBeforeDespawn(){
		magnetActive = false;
	}
	
	private void AddMagnetForce(){
		// Each frame moves toward the player's character controller center by the tweened step, so
		// the pull speed follows the tween.
		transform.position = Vector3.MoveTowards(transform.position, pc.transform.position + pc.characterController.center, SWTweener.ProcessTweener(ref tweenerMagnet));
	}
	
	private void PlayCoinSound(){
		string variationName = null;
		// Gold_2 and both rainbow types share the coin6 variation; an unlisted type passes a null
		// variation name.
		switch(coinType)
			{
			case CoinType.Bronze_1:
				variationName ="coin1";
				break;
			case CoinType.Bronze_2:
				variationName ="coin2";
				break;
			case CoinType.Silber_1:
				variationName ="coin3";
				break;
			case CoinType.Silber_2:
				variationName ="coin4";
				break;
			case CoinType.Gold_1:
				variationName ="coin5";
				break;
			case CoinType.Gold_2:
				variationName ="coin6";
				break;
			case CoinType.Rainbow_1:
				variationName ="coin6";
				break;
			case CoinType.Rainbow_2:
				variationName ="coin6";
				break;
			}
		
		MasterAudio.PlaySound("CoinCollect", 1f, null, 0f, variationName);
	}
	
	public float PitchForCoin{
		get{
			switch(coinType)
			{
			case CoinType.Bronze_1:
				return 0.9f;
			case CoinType.Bronze_2:
				return 1;
			case CoinType.Silber_1:
				return 1.05f;
			case CoinType.Silber_2:
				return 1.1f;
			case CoinType.Gold_1:
				return 1.2f;
			case CoinType.Gold_2:
				return 1.3f;
			case CoinType.Rainbow_1:
				return 1.5f;
			case CoinType.Rainbow_2:
				return 2;
			default:
				return 1f;
			}
		}
	}
	
		
	private string clipName;
	private static int? maxClipFrames = null;
}
