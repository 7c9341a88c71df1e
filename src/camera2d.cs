/*
 * Moves an orthographic camera with a target that carries a playerController. Start enlarges the
 * view on narrow screens and places the camera ahead of and above the target. LateUpdate then
 * advances x by the player's speed in running modes, or sets x to the target's x plus offset in
 * the other modes. Update reports the player once it drops behind the left edge. The Go tweens for
 * ground shake and centring animate yMod and yTween by property name, and the pause messages stop
 * both the follow and those tweens.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class camera2d : MonoBehaviour {

	public GameObject target;
	public float zOffset;
	/// <summary>
	/// Both factors are multiples of the orthographic size: with size 5, an x factor of 0.75 places
	/// the camera 3.75 units ahead of the target.
	/// </summary>
	public float xOffsetFactor = 0.75f;
	public float yOffsetFactor = 0.6f;
	public Vector2 mountOffset = Vector2.zero;

	private float _yMod;
	/// <summary>
	/// Added to the camera's y in running modes; the shake tween finds it by the name "yMod", so
	/// renaming it breaks the shake.
	/// </summary>
	public float yMod {
		get { return _yMod; }
		set { _yMod = value; }
	}

	private float _yTween;
	/// <summary>
	/// Used as the camera's y during TransitToRunnerStep1 until the centring tween finishes; the
	/// tween finds it by the name "yTween".
	/// </summary>
	public float yTween {
		get { return _yTween; }
		set { _yTween = value; }
	}

	private float zOriginal;
	private playerController pc;

	[HideInInspector]
	public float orthographicWidth;

	private float xOffset;
	private float negXOffset;

	protected bool isPaused;
	/// <summary>
	/// Saved in Awake so that SetMountOffset(false) can restore the inspector factors after mount
	/// factors have replaced them.
	/// </summary>
	private Vector2 storedOffset = Vector2.zero;

	private Transform _transform;
	public new Transform transform {
		get {
			if (_transform == null) {
				_transform = GetComponent<Transform>();
			}
			
			return _transform;
		}
	}

	private float? _orthographicSize;
	public float orthographicSize {
		get {
			if (_orthographicSize == null) {
				_orthographicSize = GetComponent<Camera>().orthographicSize;
			}
			
			return (float)_orthographicSize;
		}
	}

	void OnPauseGame() {
		isPaused = true;
		SWHelper.PauseAllTweensForObject(this);
	}
	
	void OnResumeGame() {
		isPaused = false;
		SWHelper.ResumeAllTweensForObject(this);
	}
	
	void Awake() {
		storedOffset = new Vector2(xOffsetFactor, yOffsetFactor);
		SWDebug.Log("STORED OFFSET:" + storedOffset);
	}

	void Start () {
		zOriginal = GetComponent<Camera>().transform.position.z;
		pc = target.GetComponent<playerController>();

		GetComponent<Camera>().transparencySortMode = TransparencySortMode.Orthographic;

		//settings camera position  - adjust for ratios smaller than 1.67
		if ((float)Screen.currentResolution.width/(float)Screen.currentResolution.height<1.6666666f) {
			// Keeps the visible width of a 5:3 screen: on 4:3 the factor is 1.6666666/1.3333 =
			// 1.25, so size 5 becomes 6.25 and the half-width stays 6.25*1.333 = 8.33.
			GetComponent<Camera>().orthographicSize = 1.6666666f/((float)Screen.currentResolution.width/(float)Screen.currentResolution.height)*GetComponent<Camera>().orthographicSize;
		}

		// Half of the visible width; Update uses it to find the left screen edge.
		orthographicWidth = GetComponent<Camera>().orthographicSize*GetComponent<Camera>().aspect;
		// Both x offsets are fixed here, so later calls to SetMountOffset change only the y
		// factor, which is read every frame.
		xOffset = GetComponent<Camera>().orthographicSize*xOffsetFactor;
		negXOffset = GetComponent<Camera>().orthographicSize*xOffsetFactor;
		GetComponent<Camera>().transform.position = new Vector3(target.transform.position.x + xOffset,target.transform.position.y + GetComponent<Camera>().orthographicSize*yOffsetFactor,zOriginal + zOffset);

	}
	
	public void ResetCamera() {
		GetComponent<Camera>().transform.position = new Vector3(target.transform.position.x + xOffset,target.transform.position.y + GetComponent<Camera>().orthographicSize*yOffsetFactor,zOriginal + zOffset);
	}

	public void ResetCameraX() {
		GetComponent<Camera>().transform.position = new Vector3(target.transform.position.x + xOffset,GetComponent<Camera>().transform.position.y,zOriginal + zOffset);
	}

	void Update () {
		// The check is skipped during a final dash and while a dash effect is still running.
		if (!pc.isFinalDashing && pc.effectDurationDash <= 0) {
			// The collider's half-width is subtracted so the player counts as gone only once past
			// the edge by that much, which assumes a centred pivot.
			if (target.transform.position.x < GetComponent<Camera>().transform.position.x - orthographicWidth - pc.GetComponent<Collider>().bounds.extents.x) { //out of screen - depends on pivot!
				pc.CharacterIsOutOfBounds();
			}
		}
	}

	public void SetMountOffset(bool isMountOffset) {
		if (isMountOffset) {
			yOffsetFactor = mountOffset.y;
			xOffsetFactor = mountOffset.x;
		} else {
			yOffsetFactor = storedOffset.y;
			xOffsetFactor = storedOffset.x;
		}
	}

	void LateUpdate () {
		if (!pc.isDead && !isPaused && pc.cameraIsAttached) {
			float delta = Time.deltaTime;

			float speed = 0f;
			if (pc.moveMode == MoveMode.Dash) {
				speed = pc.flagStartDashActive ? pc.speedStartDash : pc.speedDash;
			} else {
				speed = pc.speed;
			}
			// TransitToRunnerStep2 replaces any other speed with the downhill x speed.
			speed = pc.gameMode == GameMode.TransitToRunnerStep2 ? pc.curDownhillXSpeed : speed;
			
			float desiredPosX = 0f;	
			
			if (pc.gameMode != GameMode.Flyer && pc.gameMode!=GameMode.BossFightPreparation && pc.gameMode!=GameMode.TransitToRunnerStep1) {
				
				// The camera moves at the player's speed instead of copying its x: at speed 8 and
				// a 0.02 s frame it moves 0.16 units.
				desiredPosX = transform.position.x + speed * delta;

				//slow down camera a bit - so that player does not run out of screen
				if (pc.transform.position.x < transform.position.x-negXOffset) {
					// The camera is slowed by 5 units per second when dashing and 0.2 otherwise,
					// so that a player who lags behind can catch up.
					desiredPosX -= pc.moveMode == MoveMode.Dash ? 5f * delta :  0.2f * delta;
				} 

				transform.position = new Vector3(desiredPosX,target.transform.position.y + GetComponent<Camera>().orthographicSize*yOffsetFactor + yMod, zOriginal + zOffset);
				
			} else {
				desiredPosX = target.transform.position.x + xOffset;
				if (pc.gameMode == GameMode.TransitToRunnerStep1) {
					if (!tweenFinished) {
						transform.position = new Vector3(desiredPosX,yTween, zOriginal + zOffset);
					} else {
						transform.position = new Vector3(desiredPosX,target.transform.position.y, zOriginal + zOffset);
					}
				} else {
					transform.position = new Vector3(desiredPosX,transform.position.y, zOriginal + zOffset); //flyer: only update x pos
				}
			}
		}
	}

	private GoTween shakeTween;

	public void InitGroundShake (float velocity) {
		// Only landings faster than 6.5 play the sound and shake the camera.
		if (velocity > 6.5f) {
			MasterAudio.PlaySound("Giant Landing");
			if (shakeTween != null) {
				Go.killAllTweensWithTarget(this);
			}
			yMod = 0f;
			GoTweenConfig tweenConfig = new GoTweenConfig();
			tweenConfig.setEaseType(GoEaseType.SineInOut);
			// yMod moves between 0 and 0.35 and back, over four ping-pong iterations of 0.1
			// seconds each.
			tweenConfig.floatProp("yMod",0.35f,false);
			tweenConfig.setLoopType(GoLoopType.PingPong);
			tweenConfig.setIterations(4);
			tweenConfig.onComplete(obj => {
				shakeTween = null;
			});
			Go.to(this,0.1f,tweenConfig);
		}
	}

	public void CenterCameraOnCharacter(float duration) {
		tweenFinished = false;
		// The tween starts at the current y so that the camera does not jump.
		yTween = transform.position.y;
		GoTweenConfig tweenConfig = new GoTweenConfig();
		tweenConfig.setEaseType(GoEaseType.SineInOut);
		// The end value is the player's y when the call is made; when the tween ends, LateUpdate
		// switches to the target's live y.
		tweenConfig.floatProp("yTween",pc.transform.position.y,false);
		tweenConfig.onComplete(obj => { 
			tweenIsFinished();
		});
		Go.to(this,duration,tweenConfig);
	}

	private bool tweenFinished;
	private void tweenIsFinished() {
		tweenFinished = true;
	}
	
}
