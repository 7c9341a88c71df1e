/*
 * Moves a pooled collectible at the level speed scaled by speedMulti. It follows the ground height
 * with a sine wobble until the player or a pet collects it, or until it falls behind the player
 * and goes back to the "Misc" pool. The static tuning fields are shared by every instance. Init
 * places it above the pattern's start anchor. SetNextFlightPoint and BypassGap switch it to a
 * tweened slope that takes no ground readings. Go tweens on sinVal and varYPos drive the wobble
 * and the slope, and pausing or respawning manages those tweens.
 */
using PathologicalGames;
using UnityEngine;

public class EventItemController : MonoBehaviour {
	
	private float orthoSizeWidth = 0;
	private LayerMask groundLayerMask = 0;
	private bool collected = false;
	private SkeletonAnimation skeleton;
	private bool isPaused = false;
	private float dampVelo = 0;
	private bool isActive = false;
	/// <summary>
	/// These are shared by every instance. A sineMulti of 0 means no sine tween is started and the
	/// wobble terms add nothing.
	/// </summary>
	public static float speedMulti = 0;
	public static float sineMulti = 0;
	public static float heightDistance = 0;
	public static float sineDuration = 0;
	public static int minIntervalMeters = 0;
	public static float multiIntervalMeters = 0;
	private playerController pc;
	private LevelGenerator lg;
	private Transform _transform;
	private float _storedTimeScale;
	/// <summary>
	/// Filled on the first read of speed and never cleared, so an instance keeps the speed from its
	/// first use.
	/// </summary>
	private float? _speed = null;
	private float _varYPos;
	private float _sinVal;
	private bool isBypassingGap = false;
	private Vector3 newPos = Vector3.zero;
	public Transform transform {
		get {
			if (_transform == null) {
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}
	
	private void OnPauseGame() {
		isPaused = true;
		// Stores the skeleton's time scale so that resuming restores it rather than setting it to
		// 1.
		_storedTimeScale = skeleton.timeScale;
		skeleton.timeScale = 0;
		SWHelper.PauseAllTweensForObject(this);
	}
	
	private void OnResumeGame() {
		isPaused = false;
		skeleton.timeScale = _storedTimeScale;
		SWHelper.ResumeAllTweensForObject(this);
	}

	private void OnSpawned() {
		// Kills tweens left over from the instance's previous life before the flags are reset.
		Go.killAllTweensWithTarget(this);
		collected = false;
		isBypassingGap = false;
		isActive = false;
	}

	private void Awake() {
		pc = SWGM.shared.pc;
		lg = SWGM.shared.lg;
		skeleton = transform.GetComponentInChildren<SkeletonAnimation>();
	}
	
	private void Start() {
		groundLayerMask = SWGM.shared.groundLayerMask;
		Camera cam = SWGM.shared.mainCamera;
		// This is half the view width. Example: orthographicSize 5 on a 1920x1080 screen gives
		// about 8.89.
		orthoSizeWidth = cam.orthographicSize * Screen.width / Screen.height;
	}

	public void Init(PatternController pc) {
		GameObject container = SWGM.shared.tempContainer;
		transform.parent = container.transform;
		transform.position = new Vector3(pc.startAnchor.transform.position.x, pc.startAnchor.transform.position.y + heightDistance, SWGM.shared.gameLayer.transform.position.z - 0.5f);
		
		if (sineMulti > 0) {	// if sineMulti == 0 SineEvents won't be triggered anyway
			StartSineMovement();
		}
	}
	
	private void Update() {
		if (isPaused == true) {
			return;
		} 
		
		if (!isActive) {
			// The item stays idle until it is within 2.2 half widths ahead of the player, about
			// 19.6 units in the example above.
			if (transform.position.x > pc.transform.position.x + orthoSizeWidth * 2.2f) {
				return;
			}
			isActive = true;
		}
		
		newPos = transform.position;
		if (isBypassingGap) {
			// if currently bypassing a gap -> just move at constant speed - no raycasting anymore till collected
			// this adds a slope effect
			newPos.y = Mathf.SmoothDamp(newPos.y, varYPos + heightDistance, ref dampVelo, 0.5f) + Mathf.Sin(sinVal) * sineMulti * Time.deltaTime;
			newPos.x = newPos.x + (speed * Time.deltaTime);
			transform.position = newPos;
		} else {
			// raycast to define its height
			RaycastHit hit;
			// Casts from 5 units above the item, 100 units down onto the ground layer.
			Vector3 origin = transform.position + Vector3.up * 5f;
			if (Physics.Raycast(origin, Vector3.down, out hit, 100f, groundLayerMask)) {
				// Eases toward ground height plus heightDistance over about 0.5 s, then adds
				// sin(sinVal) * sineMulti * deltaTime.
				newPos.y = Mathf.SmoothDamp(newPos.y, hit.point.y + heightDistance, ref dampVelo, 0.5f) + Mathf.Sin(sinVal) * sineMulti * Time.deltaTime;
			} else {
				newPos.y += Mathf.Sin (sinVal) * sineMulti * Time.deltaTime;
			}
			newPos.x = newPos.x + (speed * Time.deltaTime);
			transform.position = newPos;
			
			// Falling 0.6 half widths behind the player returns the item to the pool. This happens
			// only while it follows the ground.
			if (transform.position.x < pc.transform.position.x - orthoSizeWidth * 0.6f) {
				RemoveSelf();
			}
		}
	}
	
	private void OnTriggerEnter(Collider collider) {
		if (!collected) {
			// The player and either pet can collect the item. The collected flag stops a second
			// collection in the same life.
			if (collider.gameObject == pc.gameObject || (pc.flyingPet != null && collider.gameObject == pc.flyingPet.gameObject) || (pc.runningPet != null && collider.gameObject == pc.runningPet.gameObject)) {
				
				DarkTonic.MasterAudio.MasterAudio.PlaySound("CrownCollect", 1f, 1.1f);
				
				collected = true;
				pc.AddEventItem(1);
				PlayParticleEffectPuff();
				RemoveSelf();
			}
		}
	}
	
	private float speed {
		get {
			if (_speed == null) {
				_speed = lg.GetCurrentSpeed() * speedMulti;
			}
			return (float) _speed;
		}
	}
	
	public float varYPos {
		get {
			return this._varYPos;
		}
		set {
			this._varYPos = value;
		}
	}
	
	public float sinVal {
		get {
			return this._sinVal;
		}
		set {
			_sinVal = value;
		}
	}
	
	private void StartSineMovement() {
		GoTweenConfig tweenConfig = new GoTweenConfig();
		tweenConfig.easeType = GoEaseType.Linear;
		// Tweens sinVal from its current value to 2π over sineDuration and restarts it forever,
		// giving one full sine cycle per period.
		tweenConfig.floatProp("sinVal", Mathf.PI * 2f, false);
		tweenConfig.loopType = GoLoopType.RestartFromBeginning;
		tweenConfig.iterations = -1; // loop forever;
		Go.to(this, sineDuration, tweenConfig);
	}
	
	public void SetNextFlightPoint(Vector3 nextPos) {
		BypassGap(nextPos);
	}
	
	public void BypassGap(Vector3 point) {
		RaycastHit hit;
		Vector3 origin = point + Vector3.up * 2f;
		if (Physics.Raycast(origin, Vector3.down, out hit, 10f, groundLayerMask)) {
			point.y = hit.point.y;
		}
		
		// start animation tween -> mimic slope over the gap - constant speed
		varYPos = transform.position.y - heightDistance;
		// Duration is the x distance divided by speed, so the slope ends when the item arrives at
		// the point. Example: 12 units at 6 per second gives 2 s.
		float intervalX = (point.x > transform.position.x) ? point.x - transform.position.x : transform.position.x - point.x;
		float duration = intervalX / speed;
		float newYPosTo = point.y;

		GoTweenConfig tweenConfig = new GoTweenConfig();
		tweenConfig.easeType = GoEaseType.Linear;
		tweenConfig.floatProp("varYPos", newYPosTo, false);
		// When the slope tween finishes, Update goes back to raycasting for ground height.
		tweenConfig.onComplete(delegate(AbstractGoTween tween) {
			isBypassingGap = false;
		});
		Go.to(this, duration, tweenConfig);
		isBypassingGap = true;
	}
	
	private void PlayParticleEffectPuff() {
		Transform particleEffectTransform = PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["KnobloidExplosion"]);
		if (particleEffectTransform != null) {
			
			ParticleSystem particleSystem = particleEffectTransform.GetComponent<ParticleSystem>();
			particleSystem.transform.parent = SWGM.shared.tempContainer.transform;
			Collider co = GetComponent<Collider>();
			// The puff spawns at the item's position offset by its collider's extents.
			particleSystem.transform.position = this.gameObject.transform.position + co.bounds.extents;
			particleSystem.Play(true);
		}
	}
	
	void OnDestroy() {
		// Stops Go from keeping tweens whose target has been destroyed.
		Go.killAllTweensWithTarget(this);
	}
	
	private void RemoveSelf() {
		PoolManager.Pools["Misc"].Despawn(transform);
	}
}
