/*
 * Runs a boss enemy through spawn, fight and exit. Init reads tuning values from a hashtable, and
 * Appear tweens the boss down from above the camera; when that tween ends it sets
 * startPositionReached and starts an endless up-and-down tween chain. From then on, Update drops
 * ammo at random intervals and, between beams, starts a beam sequence built from timed tweens on
 * this component, while FixedUpdate reports player overlap with the collider, which is enabled
 * only while the beam fires. SufferDamage leads to Die at zero hitpoints; Die and
 * DisappearVictorious kill tweens, clear tracked ammo and move the boss off screen before
 * RemoveSelf despawns it into the "Enemies" pool.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;
using PathologicalGames;
using System.Collections.Generic;
using Spine;

public class EnemyBossController : MonoBehaviour {

    /// <summary>
    /// Maximum hitpoints, 15 unless Init overrides it; also the divisor in
    /// GetCurrentToMaxHitpointsRatio.
    /// </summary>
    private float hitpoints = 15;
    private float minIntervalAmmo = 1;
    private float maxIntervalAmmo = 1;
    private float nextIntervalAmmo = 1;
    private float minIntervalShot = 1;
    private float maxIntervalShot = 1;
    /// <summary>
    /// Starts at 3, but Init rolls it again between minIntervalShot and maxIntervalShot.
    /// </summary>
    private float nextIntervalShot = 3;
    /// <summary>
    /// Applied to the current up-and-down tween while a beam charges and fires, so the boss moves
    /// more slowly during a shot; it is set back to 1 when the beam ends.
    /// </summary>
    private float shotTimeScale = 0.5f;
    private float shotDuration = 1;
    private float shotCharge = 2;
    //set from prefab
    public float ammoSineMulti = 2.0f;
    public float ammoSpeed = -2.0f;
    public float ammoSineDuration = 1.0f;

    private float speed = 1;
    public string bossName = "Boss";
    /// <summary>
    /// Width and height of a box centred on the boss where damage explosions appear; (3, 2) gives
    /// offsets of up to ±1.5 in x and ±1 in y.
    /// </summary>
    public Vector2 rectDeathExplosions = new Vector2(3, 2);

    private bool isAlive = true;
    private Camera cam;
    private HudController hud;
    public SkeletonAnimation skeletonAnimation;
    public SkeletonAnimation skeletonRay;
    private float curHitpoints;
    [HideInInspector]
    public int points;

    private float curAmmoTime = 0;
    private float curWaitForShotTime = 0;
    /// <summary>
    /// Gates Update; set when the Appear tween completes and cleared in OnSpawned and
    /// DisappearVictorious.
    /// </summary>
    private bool startPositionReached = false;
    /// <summary>
    /// True from the start of ShootBeam until its last timer tween completes; while it is true, the
    /// wait for the next shot does not advance.
    /// </summary>
    private bool isShooting = false;
    private float screenHeight;
    private playerController pc;
    private bool isMovingUp = false;
    private bool isPaused;
    /// <summary>
    /// Ammo spawned by DropAmmo that is still tracked; entries leave through DismissAmmo or
    /// DestroyRemainingAmmo.
    /// </summary>
    private ArrayList listAmmo;
    private Transform _transform;
    private float _storedTimeScale;
    /// <summary>
    /// Once set, FixedUpdate stops testing overlap, so each beam reports at most one hit; ShootBeam
    /// resets it.
    /// </summary>
    private bool beamDidHit = false;
    /// <summary>
    /// Holds the latest up-and-down tween; MoveUpAndDown replaces it on every leg.
    /// </summary>
    private GoTween tweenerMove;

    /// <summary>
    /// Caches the Transform from GetComponent on first access, so later reads skip the component
    /// lookup.
    /// </summary>
    public Transform transform
    {
        get
        {
            if (_transform == null)
            {
                _transform = GetComponent<Transform>();
            }
            return _transform;
        }
    }

    #region pause
    /// <summary>
    /// Stores the Spine time scale so that resume restores it rather than assuming 1. Tweens are
    /// paused on both targets because beam timers target this component and movement tweens target
    /// the transform.
    /// </summary>
    void OnPauseGame()
    {
        _storedTimeScale = skeletonAnimation.timeScale;
        skeletonAnimation.timeScale = 0;

        SWHelper.PauseAllTweensForObject(this);
        SWHelper.PauseAllTweensForObject(transform);

        isPaused = true;
    }

    void OnResumeGame()
    {
        skeletonAnimation.timeScale = _storedTimeScale;

        SWHelper.ResumeAllTweensForObject(this);
        SWHelper.ResumeAllTweensForObject(transform);
        
        isPaused = false;
    }
    #endregion

    /// <summary>
    /// Resets per-use state when the pool hands the object out again; the ray is hidden and the
    /// collider is disabled, so nothing counts as a beam hit before a shot.
    /// </summary>
    void OnSpawned()
    {
        skeletonRay.gameObject.SetActive(false);
        GetComponent<Collider>().enabled = false;

        startPositionReached = false;
        isAlive = true;
        isShooting = false;
    }

    void Awake()
    {
        cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        pc = SWGM.shared.pc;

        if (listAmmo == null)
        {
            listAmmo = new ArrayList();
        }

        // Full vertical extent of the orthographic view; for example, an orthographicSize of 5
        // gives 10 units.
        screenHeight = cam.orthographicSize * 2;
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Every key is optional. A missing key keeps the field's current value, which may still hold a
    /// value from an earlier Init on a pooled instance.
    /// </summary>
    public void Init(Hashtable enemyData)
    {
        if (enemyData.ContainsKey("hitpoints"))
        {
            hitpoints = SWHelper.SafeFloatCast(enemyData["hitpoints"]);
        }
        // curHitpoints is reset to the maximum on every Init.
        curHitpoints = hitpoints;

        if (enemyData.ContainsKey("points"))
        {
            points = SWHelper.SafeIntCast(enemyData["points"]);
        }

        if (enemyData.ContainsKey("minIntervalAmmo"))
        {
            minIntervalAmmo = SWHelper.SafeFloatCast(enemyData["minIntervalAmmo"]);
        }

        if (enemyData.ContainsKey("maxIntervalAmmo"))
        {
            maxIntervalAmmo = SWHelper.SafeFloatCast(enemyData["maxIntervalAmmo"]);
        }

        // The interval is rolled only after both bounds have been read, so it reflects the values
        // just loaded.
        nextIntervalAmmo = Random.Range(minIntervalAmmo, maxIntervalAmmo);

        if (enemyData.ContainsKey("minIntervalShot"))
        {
            minIntervalShot = SWHelper.SafeFloatCast(enemyData["minIntervalShot"]);
        }

        if (enemyData.ContainsKey("maxIntervalShot"))
        {
            maxIntervalShot = SWHelper.SafeFloatCast(enemyData["maxIntervalShot"]);
        }

        nextIntervalShot = Random.Range(minIntervalShot, maxIntervalShot);

        if (enemyData.ContainsKey("shotTimeScale"))
        {
            shotTimeScale = SWHelper.SafeFloatCast(enemyData["shotTimeScale"]);
        }

        if (enemyData.ContainsKey("shotDuration"))
        {
            shotDuration = SWHelper.SafeFloatCast(enemyData["shotDuration"]);
        }

        if (enemyData.ContainsKey("shotCharge"))
        {
            shotCharge = SWHelper.SafeFloatCast(enemyData["shotCharge"]);
        }

        if (enemyData.ContainsKey("speed"))
        {
            speed = SWHelper.SafeFloatCast(enemyData["speed"]);
        }

        if (enemyData.ContainsKey("name"))
        {
            bossName = SWHelper.SafeStringCast(enemyData["name"]);
        }

        if (enemyData.ContainsKey("ammoSineMulti"))
        {
            ammoSineMulti = SWHelper.SafeFloatCast(enemyData["ammoSineMulti"]);
        }

        if (enemyData.ContainsKey("ammoSineDuration"))
        {
            ammoSineDuration = SWHelper.SafeFloatCast(enemyData["ammoSineDuration"]);
        }

        if (enemyData.ContainsKey("ammoSpeed"))
        {
            ammoSpeed = SWHelper.SafeFloatCast(enemyData["ammoSpeed"]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing ticks before the entry tween finishes, after death, or while the game is paused.
        if (!startPositionReached || !isAlive || isPaused)
        {
            return;
        }

        curAmmoTime += Time.deltaTime;

        if (curAmmoTime >= nextIntervalAmmo)
        {
            DropAmmo();
            // The timer is reset to 0 instead of subtracting the interval, so any overshoot in a
            // frame is discarded.
            curAmmoTime = 0;
            nextIntervalAmmo = Random.Range(minIntervalAmmo, maxIntervalAmmo);
        }

        // The shot timer advances only between beams, so each wait is measured from the end of the
        // previous beam.
        if (!isShooting)
        {
            curWaitForShotTime += Time.deltaTime;

            if (curWaitForShotTime >= nextIntervalShot)
            {
                curWaitForShotTime = 0;
                nextIntervalShot = Random.Range(minIntervalShot, maxIntervalShot);

                ShootBeam(shotCharge, shotDuration);
            }
        }
    }

    /// <summary>
    /// The collider is enabled only while the beam fires, so an overlap of the player's body bounds
    /// with it counts as a beam hit. The test compares axis-aligned bounds instead of relying on
    /// trigger callbacks.
    /// </summary>
    void FixedUpdate()
    {
        if (isPaused || beamDidHit || !GetComponent<Collider>().enabled)
        {
            return;
        }

        if (pc.bodyCollider.bounds.Intersects(GetComponent<Collider>().bounds))
        {
            BeamDidHit();
        }
    }
    #region appear & disappear
    public void Appear()
    {
        gameObject.SetActive(true);
        skeletonRay.gameObject.SetActive(false);

        isAlive = true;
        curAmmoTime = 0;
        curWaitForShotTime = 0;
        GetComponent<Collider>().enabled = false;

        MasterAudio.PlaySound("BossLaugh");

        hud = SWGM.shared.pc.hud;
        // Start position is a quarter of the view width right of centre and
        // orthographicSize*aspect above, one unit nearer the camera than the player in z; for
        // example, size 5 and aspect 1.6 give offsets x+4 and y+8.
        transform.position = new Vector3(cam.transform.position.x + cam.orthographicSize * cam.aspect * 0.5f, cam.transform.position.y + cam.orthographicSize * cam.aspect, pc.transform.position.z - 1);

        // The completion callback is what turns on ammo, shooting and movement, by setting
        // startPositionReached and starting the movement chain.
        Go.to(transform, 2, new GoTweenConfig().vector3Prop("position", new Vector3(transform.position.x, cam.transform.position.y, transform.position.z)).setEaseType(GoEaseType.BackOut).onComplete(obj =>
        {
            startPositionReached = true;
     
            MoveUpAndDown();
        }));
    }

    /// <summary>
    /// Sets up the shot timeline at once: a looping charge animation, slowed movement, a red
    /// background fade and the loop pitch rising from 0.25 to 1 over the charge. For a charge of 2
    /// and a duration of 1, the collider turns on at 2.4333 and everything resets at 3.4333.
    /// </summary>
    private void ShootBeam(float chargeDuration, float durationBeam)
    {
        isShooting = true;
        beamDidHit = false;

        skeletonAnimation.state.SetAnimation(0, "charge", true);

        // The second and third timer tweens compute their durations from this value when they are
        // scheduled below.
        float durationPressButton = 0.4333f; //default value

        if (tweenerMove != null)
        {
            tweenerMove.timeScale = shotTimeScale;
        }

        pc.flyingModeController.FadeBackgroundColorIn(new Color(0.5f, 0.1f, 0.1f), chargeDuration);

        PlaySoundResult soundResult = MasterAudio.PlaySound("loopBeam", 1.0f, 0.25f);
        Go.to(soundResult.ActingVariation.GetComponent<AudioSource>(), chargeDuration, new GoTweenConfig().floatProp("pitch", 1.0f));

        // A tween with no properties on this component serves as a delay whose completion switches
        // to the shoot animation.
        Go.to(this, chargeDuration, new GoTweenConfig().onComplete(obj =>
        {
            TrackEntry t = skeletonAnimation.state.SetAnimation(0, "shoot", false);
            durationPressButton = t.EndTime;
        }));

        // The firing phase starts here: the collider is enabled for FixedUpdate, the ray becomes
        // visible and the loop sound jumps to pitch 2.
        Go.to(this, chargeDuration + durationPressButton, new GoTweenConfig().onComplete(obj =>
        {
            GetComponent<Collider>().enabled = true;
            soundResult.ActingVariation.GetComponent<AudioSource>().pitch = 2.0f;
            skeletonRay.gameObject.SetActive(true);

            skeletonAnimation.state.SetAnimation(0, "shootidle", true);
        }));

        // Ends the beam and restores the background, animation and movement speed; clearing
        // isShooting lets Update count toward the next shot.
        Go.to(this, durationBeam + chargeDuration + durationPressButton, new GoTweenConfig().onComplete(obj =>
        {
            pc.flyingModeController.FadeBackgroundColorIn(Color.white, 0.25f);

            GetComponent<Collider>().enabled = false;
            soundResult.ActingVariation.Stop();

            skeletonAnimation.state.SetAnimation(0, "idle", true);
            skeletonRay.gameObject.SetActive(false);
            
            isShooting = false;

            if (tweenerMove != null)
            {
                tweenerMove.timeScale = 1;
            }
        }));
    }
    #endregion

    #region ammo
    private void DropAmmo()
    {
        EnemyAmmoController ec = EnemyAmmoController.CreateEnemyAmmoController();
        // The last argument is the x position one full camera width left of the boss; for example,
        // size 5 and aspect 1.6 give boss x minus 16.
        ec.Init(transform.position, ammoSpeed, ammoSineMulti, ammoSineDuration, transform.position.x - cam.orthographicSize * cam.aspect * 2);
        listAmmo.Add(ec);
    }

    /// <summary>
    /// Ammo not in the list is ignored, so a repeated dismissal does nothing.
    /// </summary>
    public void DismissAmmo(EnemyAmmoController thisAmmo)
    {
        if (listAmmo.Contains(thisAmmo))
        {
            listAmmo.Remove(thisAmmo);
        }
    }

    private void DestroyRemainingAmmo()
    {
        foreach (EnemyAmmoController enemyAmmo in listAmmo)
        {
            Transform particle = PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["KnobloidExplosion"]);
            if (particle != null)
            {
                ParticleSystem ps = particle.GetComponent<ParticleSystem>();
                ps.transform.parent = SWGM.shared.tempContainer.transform;
                ps.transform.position = enemyAmmo.transform.position;
                ps.Play();
            }

            enemyAmmo.RemoveSelf(false);
        }

        // The list is cleared after the loop rather than inside it, because removing from an
        // ArrayList while enumerating it throws.
        listAmmo.Clear();
    }
    #endregion

    #region damage
    /// <summary>
    /// Hits on a dead boss are ignored. Hitpoints are clamped at 0 before the HUD update; for
    /// example, 15 - 20 is shown as 0 rather than -5.
    /// </summary>
    public void SufferDamage(int damage)
    {
        if (!isAlive)
        {
            return;
        }

        MasterAudio.PlaySound("Explosion");

        Vector3 digitPosition = PlayParticleEffectDamage();
        ShowDigit(damage, digitPosition);

        curHitpoints -= damage;

        if (curHitpoints <= 0)
        {
            curHitpoints = 0;

            Die();
        }

        hud.UpdateEnemyHitPoints();
    }

    /// <summary>
    /// isAlive is cleared first so later hits are ignored. Killing tweens on both targets cancels
    /// pending beam timers and movement. Eight 0.25-second explosion iterations (2 seconds) run
    /// alongside the 2-second fall below the view, after which the player is notified and the boss
    /// despawns.
    /// </summary>
    private void Die()
    {
        MasterAudio.PlaySound("BossScream");

        isAlive = false;
        GetComponent<Collider>().enabled = false;

        SWGM.shared.pc.BossBattle_OnEnemyBossDies();

        skeletonRay.gameObject.SetActive(false);

        skeletonAnimation.state.SetAnimation(0, "idle", true);

        MasterAudio.StopAllOfSound("loopBeam");

        DestroyRemainingAmmo();

        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(transform);

        Go.to(this, 0.25f, new GoTweenConfig().onIterationEnd(obj =>
        {
            MasterAudio.PlaySound("Explosion");
            PlayParticleEffectDamage();
        }).setIterations(8));

        Go.to(transform, 2, new GoTweenConfig().vector3Prop("position", new Vector3(cam.transform.position.x, cam.transform.position.y - cam.orthographicSize * cam.aspect * 2, transform.position.z)).setEaseType(GoEaseType.CircIn).onComplete(obj =>
        {
            pc.BossBattle_OnEnemyBossFinishedDying();
            RemoveSelf();
        }));
    }

    /// <summary>
    /// Leaves upward without dying; clearing startPositionReached stops Update, and the ray is
    /// hidden after 0.5 seconds.
    /// </summary>
    public void DisappearVictorious()
    {
        startPositionReached = false;

        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(transform);

        skeletonAnimation.state.SetAnimation(0, "idle", true);
        MasterAudio.StopAllOfSound("loopBeam");

        MasterAudio.PlaySound("BossLaugh");

        DestroyRemainingAmmo();

        Go.to(this, 0.5f, new GoTweenConfig().onComplete(obj =>
        {
            skeletonRay.gameObject.SetActive(false);
        }));

        Go.to(transform, 2, new GoTweenConfig().vector3Prop("position", new Vector3(cam.transform.position.x, cam.transform.position.y + cam.orthographicSize * cam.aspect * 2, transform.position.z)).setEaseType(GoEaseType.CircIn).onComplete(obj =>
        {
            pc.BossBattle_OnEnemyBossDisappearedVictorious();
            RemoveSelf();
        }));
    }
    #endregion

    /// <summary>
    /// Alternates targets between 0.4 of the screen height above the camera centre and 0.5 below
    /// it. Duration is distance divided by speed; for example, with a height of 10, speed 1 and a
    /// start at the centre, the first leg goes down 5 units in 5 seconds. Each completion starts
    /// the next leg until tweens are killed.
    /// </summary>
    private void MoveUpAndDown()
    {
        Vector3 newPosition = new Vector3(transform.position.x, isMovingUp ? cam.transform.position.y + screenHeight * 0.4f : cam.transform.position.y - screenHeight * 0.5f, transform.position.z);

        // Absolute vertical distance to the target.
        float distance = transform.position.y > newPosition.y ? transform.position.y - newPosition.y : newPosition.y - transform.position.y;
        float duration = distance / speed;

        isMovingUp = !isMovingUp;

        tweenerMove = Go.to(transform, duration, new GoTweenConfig().vector3Prop("position", newPosition).setEaseType(GoEaseType.SineInOut).onComplete(a =>
        {
            MoveUpAndDown();
        }));
    }

    #region digits & effects
    /// <summary>
    /// Spawns the explosion at a random offset within rectDeathExplosions, 0.1 nearer the camera,
    /// and returns its position; if spawning fails, it returns the boss position instead.
    /// </summary>
    private Vector3 PlayParticleEffectDamage()
    {
        Transform particle = PoolManager.Pools["Particles"].Spawn(PoolManager.Pools["Particles"].prefabs["AirExplosion"]);
        if (particle != null && this != null)
        {
            ParticleSystem ps = particle.GetComponent<ParticleSystem>();
            ps.transform.parent = SWGM.shared.tempContainer.transform;

            float explosionSpreadX = rectDeathExplosions.x;
            float explosionSpreadY = rectDeathExplosions.y;

            Vector3 randomPointInRect = new Vector3(Random.Range(-explosionSpreadX * 0.5f, explosionSpreadX * 0.5f), Random.Range(-explosionSpreadY * 0.5f, explosionSpreadY * 0.5f), -0.1f);
            ps.transform.position = transform.position + randomPointInRect;

            ps.Play();

            return ps.transform.position;
        }

        return transform.position;
    }

    private void ShowDigit(int valueDigit, Vector3 pos)
    {
        Transform digit = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["Digit"]);
        if (digit != null)
        {
            DigitController dc = digit.GetComponent<DigitController>();
            digit.parent = SWGM.shared.tempContainerTransform;
            dc.SetColor(Color.red);
            // A damage of 3 shows as "-3".
            dc.Play("-" + valueDigit, pos);
        }
    }
    #endregion

    #region helper
    public float GetCurrentToMaxHitpointsRatio()
    {
        // For example, 6 of 15 hitpoints gives 0.4.
        return curHitpoints / hitpoints;
    }

    private void BeamDidHit()
    {
        beamDidHit = true;

        pc.BossBattle_OnHitByEnemy();
    }

    /// <summary>
    /// The boss is reparented under SWGM.shared.lg before despawning into the "Enemies" pool.
    /// </summary>
    private void RemoveSelf()
    {
        tweenerMove = null;

        Go.killAllTweensWithTarget(this);
        Go.killAllTweensWithTarget(transform);

        transform.parent = SWGM.shared.lg.transform;
        PoolManager.Pools["Enemies"].Despawn(transform);
    }

    void OnDestroy()
    {
        Go.killAllTweensWithTarget(this);

        if (SWGM.shared.lg != null)
        {
            // Clears the boss reference held by SWGM.shared.lg.
            SWGM.shared.lg.enemyBossController = null;
        }
    }
    #endregion
}
