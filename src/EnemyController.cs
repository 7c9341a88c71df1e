/*
 * Runs one pooled enemy through its life: it resets its per-type state and points when
 * reactivated, watches the player each frame to raise rocket warnings or start hand animations,
 * and on death awards score, spawns effects and hands itself back to its placeholder.
 * EnemyPlaceholder sets its type, warn time, points and crown type when it places the instance.
 * Start links the child jump and kill colliders back to this controller. Death comes through the
 * public EnemyDied, the speedburst auto-kill in Update, or the destroy-all event, which it listens
 * to only while enabled.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class EnemyController : MonoBehaviour {

	/// <summary>
	/// Picks the branches in OnActivated, Update and EnemyDied. Awake runs once per instance, so it
	/// reads the value set on the prefab to choose the alternative animation clip.
	/// </summary>
	public EnemyPlaceholderType enemyType;
	[HideInInspector]
	public EnemyPlaceholder enemyPlaceholder;
	[HideInInspector]
	public CrownType crownType;
	[HideInInspector]
	public bool isDead = false;
	[HideInInspector]
	public tk2dSprite spriteWarning;
	[HideInInspector]
	public GameObject goParticleSystem;
	[HideInInspector]
	public int points = 50;
	private EnemyColliderController ekcc;
	private EnemyColliderController ejcc;

	[HideInInspector]
	public float warnTime = 3f;
	private bool warnShown = false;
	/// <summary>
	/// Player x at which the rocket warning starts. Update treats zero or less as "not computed",
	/// so a rocket with this value never warns.
	/// </summary>
	private float warnAtPosition = 0f;
	private float rocketTargetX;
	private bool rocketLaunched = false;
	private float rocketSpeed = 4f;
	/// <summary>
	/// Level speed captured when warnAtPosition was computed. Update compares the player's live
	/// speed against it.
	/// </summary>
	private float curPlayerReferenceSpeed;
	private ParticleSystem psEffect;

	// --- pointsEnemies
	private int pointsEnemyGarlic = 50;
	private int pointsEnemyHands = 50;
	private int pointsEnemyCloud = 50;
	private int pointsEnemyRocket = 50;
	private int pointsEnemyBigGarlic = 50;
	private bool triggerActivated = false;
	private float triggerDistanceHand = 7f;
	private bool evaded = false;
	private tk2dSpriteAnimator spriteAnimator;

	[HideInInspector]
	public tk2dSprite spriteRocket;
	[HideInInspector]
	public KillColliderPriority killColliderPriority;
	private string alternativeAnimationClipName;
	private Camera cam;
	protected bool isPaused = false;
	private Transform _transform;
	
	/// <summary>
	/// Caches the Transform on first access so that later reads skip GetComponent.
	/// </summary>
	public Transform transform {
		get {
			if (_transform == null) {
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}
	
	private void OnPauseGame() {
		if (spriteAnimator != null) {
			spriteAnimator.Pause();
		}
		isPaused = true;
	}
	
	private void OnResumeGame() {
		if (spriteAnimator != null) {
			spriteAnimator.Resume();
		}
		isPaused = false;
	}
	
	private void Awake() {
		// Needs an object tagged MainCamera when Awake runs. LateUpdate and
		// DestroyOnCommandWhenVisible use this camera, while EnemyIsInAutoKillRange reads
		// Camera.main.
		cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		spriteAnimator = transform.GetComponentInChildren(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
		
		if (enemyType == EnemyPlaceholderType.Garlian) {
			alternativeAnimationClipName = (string)SWGM.shared.GetTemporaryValue("enemyGarlianAnimation");
		} else if (enemyType == EnemyPlaceholderType.BigGarlian) {
			alternativeAnimationClipName = (string)SWGM.shared.GetTemporaryValue("enemyBigGarlianAnimation");
		}

		if (goParticleSystem != null) {
			// On low specs the particle object is destroyed and psEffect stays null, so
			// StartHandAnimation plays no effect. Unity's null check on the destroyed object also
			// makes the later SetActive guards skip it.
			if (SWGM.shared.OptionsLowSpecsEnabled) {
				Destroy(goParticleSystem);
			} else {
				psEffect = goParticleSystem.GetComponent<ParticleSystem>();
			}
		}
	}

	void OnEnable() {
		// The destroy-all event is static. Unsubscribing in OnDisable stops pooled, disabled
		// instances from reacting to it.
		playerController.On_DestroyAllHostileObjectsOnScreen += DestroyOnCommandWhenVisible;
	}
	
	void OnDisable() {
		playerController.On_DestroyAllHostileObjectsOnScreen -= DestroyOnCommandWhenVisible;
	}

	/// <summary>
	/// Clears every per-life flag, including isDead and evaded, so a reused pooled instance behaves
	/// like a new one.
	/// </summary>
	private void OnActivated() {
		if (!enabled) {
			gameObject.SetActive(true);
		}
		isDead = false;
		warnShown = false;
		rocketLaunched = false;
		triggerActivated = false;
		warnAtPosition = 0;
		evaded = false;

		if (enemyType == EnemyPlaceholderType.Rocket) {
			spriteWarning.GetComponent<Renderer>().enabled = false;
			points = pointsEnemyRocket;
			// While the level is being populated, the rocket's final position is not known yet.
			// PatternControllerHasFinalPosition computes the warn point at that later stage.
			if (SWGM.shared.lg.isPopulating) {
				// warn will be calcuted by its placeholder
			} else {
				CalculateWarnAtPosition();
			}

			// low specs, no particle effect
			if (SWGM.shared.isLowSpecsVersion && goParticleSystem != null) {
				goParticleSystem.SetActive(false);
			}
		}

		if (enemyType == EnemyPlaceholderType.Hand) {
			points = pointsEnemyHands;

			// Hand enemies stay invisible until StartHandAnimation turns the animator's renderer
			// back on.
			if (GetComponent<Renderer>() != null) GetComponent<Renderer>().enabled = false;
			spriteAnimator.gameObject.GetComponent<Renderer>().enabled = false;
			if (goParticleSystem != null) goParticleSystem.SetActive(false);
		}

		if (enemyType == EnemyPlaceholderType.Garlian) {
			points = pointsEnemyGarlic;
		}

		if (enemyType == EnemyPlaceholderType.BigGarlian) {
			points = pointsEnemyBigGarlic;
		}

		if (enemyType == EnemyPlaceholderType.GhostCloud) {
			points = pointsEnemyCloud;
		}
	}

	/// <summary>
	/// Clears only the rocket and trigger state. OnActivated resets isDead and evaded on the next
	/// use.
	/// </summary>
	public void ResetBeforeDespawn() {
		warnShown = false;
		rocketLaunched = false;
		triggerActivated = false;
		warnAtPosition = 0;
	}

	private void OnSpawned() {
	}

	/// <summary>
	/// A rocket's warn point depends on its x, so it is computed again once the pattern has placed
	/// it.
	/// </summary>
	void PatternControllerHasFinalPosition() {
		if (enemyType == EnemyPlaceholderType.Rocket) {
			CalculateWarnAtPosition();
		}
		if (alternativeAnimationClipName != null) {
			spriteAnimator.Play(alternativeAnimationClipName);
		}
	}

	private void Start() {
		// Keeps the first jump collider and the first kill collider found. Any further ones are
		// logged and ignored. ShowDigit depends on the kill collider found here.
		EnemyColliderController[] colliders = transform.GetComponentsInChildren<EnemyColliderController>();
		foreach (EnemyColliderController ac in colliders) {
			if (ac.colliderType == EnemyColliderType.JumpCollider) {
				if (ejcc != null) {
					SWDebug.LogWarning("There's already an enemy jump collider " + ac.gameObject.name);
				} else {
					ejcc = ac;
				}
			} else if (ac.colliderType == EnemyColliderType.KillCollider) {
				if (ekcc != null) {
					SWDebug.LogWarning("There's already an enemy kill collider " + ac.gameObject.name);
				} else {
					ekcc = ac;
				}
			}
		}
		if (ejcc != null) {
			ejcc.SetEnemyController(this);
		}
		if (ekcc != null) {
			ekcc.SetEnemyController(this);
		}
	}

	private void Update() {
		// Order matters: the speedburst kill comes first, then Flyer mode returns early. That
		// early return also freezes a rocket that has already launched.
		if (isPaused) return;

		if (!isDead) {
			if (SWGM.shared.pc.activePowerUp == PowerUpType.Speedburst && EnemyIsInAutoKillRange()) {
				EnemyDied();
				return;
			}
		}

		// check gamemode à la flyer -> enemies are no part of flight gameplay
		if (SWGM.shared.pc.gameMode == GameMode.Flyer) return;

		if (enemyType == EnemyPlaceholderType.Rocket) {
			if (warnAtPosition > 0) {
				// recalculate the as player is speeding up or down
				// if player stops warn stops as well
				if (SWGM.shared.gsc.gameState == GameState.running) {
					// Worked example: reference speed 10 and player speed 12 give curV 2, so over
					// 0.5 s the warn point moves 1 unit back toward the player and the faster
					// player is warned sooner.
					float curV = SWGM.shared.pc.speed - curPlayerReferenceSpeed;
					if (curV != 0) {
						warnAtPosition -= curV * Time.deltaTime;
					}
				}
			}

			if (!warnShown && warnAtPosition > 0) {
				// warnShown makes the countdown start only once per life.
				if (warnAtPosition <= SWGM.shared.pc.transform.position.x) {
					warnShown = true;
					StartCountdownForRocket();
				}
			}

			if (!evaded) {
				// Counted as evaded once the rocket is 2.5 units behind the player; evaded is
				// reset in OnActivated, so a reused instance counts once per life.
				if (transform.position.x < SWGM.shared.pc.transform.position.x - 2.5f) {
					evaded = true;
					SWGM.shared.pc.RecordStatistics_SkunkEvaded();
				}
			}

		} else if (enemyType == EnemyPlaceholderType.Hand) {
			// check if an animation needs to be triggered;
			if (!triggerActivated) {
				// With triggerDistanceHand 7, a hand at x 50 starts its animation when the player
				// reaches x 43.
				if (SWGM.shared.pc.transform.position.x >= transform.position.x - triggerDistanceHand) {
					triggerActivated = true;
					StartHandAnimation();
				}
			}

		}

		if (rocketLaunched) {
			if (spriteWarning.GetComponent<Renderer>().enabled && !SWGM.shared.pc.isDead) {		// countdown without pc=dead
				// While the warning shows, the rocket is placed where, flying left at rocketSpeed,
				// it would arrive at rocketTargetX when the player does. Example: target 100,
				// player 88, speed 6 gives 100 + (12 / 6) * 4 = 108.
				float newPosX = rocketTargetX + ((rocketTargetX - SWGM.shared.pc.transform.position.x) / SWGM.shared.pc.speed) * rocketSpeed;
				transform.position = new Vector3(newPosX, transform.position.y, transform.position.z);
			} else {		// after countdown or pc=dead start moving left
				// Once the warning is hidden, the rocket flies left at rocketSpeed, 4 units per
				// second.
				transform.position = transform.position - new Vector3(rocketSpeed, 0, 0) * Time.deltaTime;
			}
		}
	}
	
	private void LateUpdate() {
		if (rocketLaunched && spriteWarning.GetComponent<Renderer>().enabled) {
			// Pins the warning sprite 0.5 units inside the right edge of the screen. The screen's
			// half width is orthographicSize * aspect. The sprite sits at the rocket's height and
			// at z -8.
			spriteWarning.transform.position = new Vector3(cam.transform.position.x + cam.orthographicSize * cam.aspect - 0.5f, transform.position.y, -8f);
		}
	}

	private void OnBecameVisible() {
	}
	
	private void DestroyOnCommandWhenVisible() {
		// Uses the full view height as the half range. With orthographicSize 5, enemies within 10
		// units of the camera on either side die.
		if (!isDead && EnemyIsInAutoKillRange(cam.orthographicSize * 2)) {
			EnemyDied();
		}
	}

	public bool EnemyIsInAutoKillRange() {
		return EnemyIsInAutoKillRange(7f);
	}

	/// <summary>
	/// Both bounds are strict, so an enemy exactly range units away is not in range.
	/// </summary>
	public bool EnemyIsInAutoKillRange(float range) {
		if (transform.position.x > Camera.main.transform.position.x - range)  {	
			if (transform.position.x < Camera.main.transform.position.x + range)  {
				return true;
			}
		}
		return false;
	}
	
	public void EnemyDied() {
		EnemyDied("Pop");
	}

	public void EnemyDied(string soundName) {
		// The Giant effect's sound replaces the requested sound.
		if (SWGM.shared.pc.effectDurationGiant > 0) {
			DarkTonic.MasterAudio.MasterAudio.PlaySound("Giant Destroy");
		} else {
			DarkTonic.MasterAudio.MasterAudio.PlaySound(soundName);
		}

		isDead = true;
		// Example: points 50 and multiplier 1.5 give 75. A buff of 5 makes 80, and the bonus for
		// the enemy's type is added on top.
		int finalPoints = Mathf.RoundToInt(points * SWUserData.shared.totalEnemyPointsMulti);
		finalPoints = finalPoints + SWGM.shared.pc.buffValues.EnemyScore;
		if (enemyType == EnemyPlaceholderType.Garlian) {
			finalPoints += SWUserData.shared.totalEnemyGarlianPointsBonus;
		} else if (enemyType == EnemyPlaceholderType.BigGarlian) {
			finalPoints += SWUserData.shared.totalEnemyBigGarlianPointsBonus;
		} else if (enemyType == EnemyPlaceholderType.GhostCloud) {
			finalPoints += SWUserData.shared.totalEnemyCloudPointsBonus;
		} else if (enemyType == EnemyPlaceholderType.Hand) {
			finalPoints += SWUserData.shared.totalEnemySpikePointsBonus;
		} else if (enemyType == EnemyPlaceholderType.Rocket) {
			finalPoints += SWUserData.shared.totalEnemySkunkPointsBonus;
		}

		SWGM.shared.pc.AddPoints(finalPoints, true, true);

		// UFO kills count toward the Garlian total even though UFO has no score bonus branch
		// above.
		if (enemyType == EnemyPlaceholderType.Garlian
		    || enemyType == EnemyPlaceholderType.BigGarlian
		    || enemyType == EnemyPlaceholderType.UFO) {
			SWGM.shared.pc.AddGarlianKill(1);
		}
		SWGM.shared.pc.RecordStatistics_EnemyKilled(enemyType);
		
		if (points > 0) {
			CheckCrownSpawn();
		}
		
		// The explosion comes from the "Particles" pool. It is reparented to the shared temp
		// container so it plays on after this enemy despawns.
		Transform particleEffectTransform = PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["Explosion"]);
		if (particleEffectTransform != null) {
			
			ParticleSystem particleSystem = particleEffectTransform.GetComponent<ParticleSystem>();
			particleSystem.transform.parent = SWGM.shared.tempContainer.transform;
			
			Vector3 newPos = this.gameObject.transform.position;
			newPos.z -= 0.1f; // for the camera facing issue - particleeffect seems to be behind the scene
			// The explosion is raised 0.5 units for Garlian and 1 unit for BigGarlian.
			if (enemyType == EnemyPlaceholderType.Garlian) {
				particleSystem.transform.position = new Vector3(newPos.x, newPos.y + 0.5f, newPos.z);
			} else if (enemyType == EnemyPlaceholderType.BigGarlian) {
				particleSystem.transform.position = new Vector3(newPos.x, newPos.y + 1f, newPos.z);
			} else {
				particleSystem.transform.position = newPos;
			}
			particleSystem.Play(true);
		}

		if (points > 0) {
			ShowDigit(finalPoints);
		}

		// With a placeholder, the placeholder despawns this instance and clears both links.
		// Without one, the object is only deactivated.
		if (enemyPlaceholder != null) {
			enemyPlaceholder.despawnEnemy();
		} else {
			gameObject.SetActive(false);
		}

		// Ends any rocket countdown coroutine that is still running.
		StopAllCoroutines();
	}

	private void CheckCrownSpawn() {
		// The upper bound is exclusive, so rand ranges from 0 to 99 and the chance acts as a
		// percentage. A chance of 25 spawns a crown for rolls 0 to 24; a chance of 100 or more
		// always spawns one.
		int rand = Random.Range(0, 100);
		int check = (int) SWUserData.shared.GetTotalCrownChance();
		if (rand < check) {
			Transform flyingCrown = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["FlyingCrown"]);
			if (flyingCrown != null) {
				FlyingCrownController cc = flyingCrown.GetComponent<FlyingCrownController>();
				flyingCrown.parent = SWGM.shared.tempContainerTransform;
				cc.SetCrownType(crownType, transform.position);
			}
		}
	}

	private void ShowDigit(int valueDigit) {
		Transform d = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["Digit"]);
		if (d != null) {
			DigitController dc = d.GetComponent<DigitController>();
			d.parent = SWGM.shared.tempContainerTransform;
			dc.SetColor(Color.green);
			// The digit appears at the enemy's position offset by the kill collider's extents. It
			// needs the kill collider that Start found.
			dc.Play("" + valueDigit, gameObject.transform.position + ekcc.GetComponent<Collider>().bounds.extents);
		}
	}

	private void CalculateWarnAtPosition() {
		curPlayerReferenceSpeed = SWGM.shared.lg.GetCurrentSpeed();
		
		// Example: rocket at x 200, warnTime 3, speed 8 gives a warn point of 176. If the result
		// is NaN or infinite, the previous value stays, which is 0 after a reset.
		float pos = transform.position.x - (warnTime * curPlayerReferenceSpeed);
		if (!float.IsNaN (pos) && !float.IsInfinity (pos)) {
			warnAtPosition = pos;
		}
		SWDebug.Log("WARN at:" + warnAtPosition);
	}

	private void StartCountdownForRocket() {
		DarkTonic.MasterAudio.MasterAudio.PlaySound("Alarm Rocket");
		// The rocket's current x becomes the target, and the rocket then moves ahead by warnTime *
		// rocketSpeed, which is 12 for the defaults.
		rocketTargetX = transform.position.x;
		spriteWarning.GetComponent<Renderer>().enabled = true;
		rocketLaunched = true;

		// adjust pos of rocket
		float posX = transform.position.x + (warnTime * rocketSpeed);
		transform.position = new Vector3(posX, transform.position.y, transform.position.z);
		
		StartCoroutine("countdownToLaunch", warnTime);
	}
	
	private IEnumerator countdownToLaunch(float duration) {
		// let warning in for a second before rocket actually launches
		yield return new WaitForSeconds(duration - 1);
		DarkTonic.MasterAudio.MasterAudio.PlaySound("RocketLaunch");
		spriteWarning.GetComponent<Renderer>().enabled = false;
	}

	private void StartHandAnimation() {
		DarkTonic.MasterAudio.MasterAudio.PlaySound("Enemy Hands Cast");
		spriteAnimator.gameObject.GetComponent<Renderer>().enabled = true;
		spriteAnimator.Play("cast");
		// Assigning the callback replaces any earlier one. When the cast clip completes, the hand
		// returns to its idle clip.
		spriteAnimator.AnimationCompleted = ZombieHandCastCompletedDelegate;
		if (psEffect != null) {
			goParticleSystem.SetActive(true);
			psEffect.Play();
		}
	}
	
	private void ZombieHandCastCompletedDelegate(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		spriteAnimator.Play("idle");
	}
}
