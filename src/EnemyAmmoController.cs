/*
 * Boss-fight ammo pickup spawned from the "Misc" pool. After Init it drifts left at the given
 * speed, with an optional sine wobble driven by a looping tween on sinVal, and it removes itself
 * past xLeftBoundary. When the player's body or coin collider touches it, it flies along a
 * three-point spline to the boss, deals the player's boss damage on arrival, and then removes
 * itself. RemoveSelf runs at most once per Init: it kills the tweens, tells the boss to dismiss
 * this ammo, and then destroys or despawns it depending on standalone mode.
 */
using UnityEngine;
using PathologicalGames;

public class EnemyAmmoController : MonoBehaviour 
{
	private float _xLeftBoundary = 0f;
	public Transform trAnimation;
	private bool paused = false;
	private bool isActive = false;
	private bool isRemoved;
	private playerController _pc;
	private EnemyBossController _enemyBoss;
	[System.NonSerialized]
	private Transform _transform;
	private bool collected;
	
#region ANIMATION VARS
	[System.NonSerialized]
	private float _sinVal;
	private float _sineDuration = 1.0f;
	private float _sineMulti = 1.0f;
	private float _speed = -2.0f;
	Vector3 newPos = Vector3.zero;
#endregion
	
	[HideInInspector]
	public Transform transform
	{
		get { if (_transform == null) { _transform = GetComponent<Transform>(); } return _transform; }
	}
	
	void OnSpawned() {
		// Spawning clears isActive, so nothing moves until Init is called.
		collected = false;
		isActive = false;
		trAnimation.gameObject.SetActive(true);
	}
	
	void Start () {
		_pc = SWGM.shared.pc;
	}
	
	void Update () 
	{
		if(!isActive || paused) return;
		newPos = transform.position;
		newPos.x += _speed * Time.deltaTime;
		// The vertical rate is sin(sinVal) times sineMulti; with sineMulti 0, no tween starts and
		// there is no wobble.
		newPos.y += Mathf.Sin (sinVal) * _sineMulti * Time.deltaTime;
		transform.position = newPos;
		
		if(transform.position.x < _xLeftBoundary)
		{
			// Removed from _bossController.ammoList
			RemoveSelf(true);
		}
	}
	
	void OnPauseGame()
	{
		SWHelper.PauseAllTweensForObject(this);
		paused = true;
	}
	
	void OnResumeGame()
	{
		SWHelper.ResumeAllTweensForObject(this);
		paused = false;
	}
	
	void OnTriggerEnter(Collider collider)
	{
		// collected ensures that only the first touch fires a shot.
		if(!collected)
		{
			if(collider == _pc.GetComponent<Collider>() || collider == _pc.coinCollider){
				collected = true;
				ShootAtEnemyBoss();
			}
		}
	}
	
	void ShootAtEnemyBoss()
	{
		DarkTonic.MasterAudio.MasterAudio.PlaySound("ImpactJuicy");
		// Damage is fixed at pickup time, before the flight.
		var damage = _pc.GetDamagePerAttackAgainstBoss();
		// The spline's middle point lies 2 units above when the ammo is higher than the player and
		// 2 below otherwise; the boss position is sampled when the shot starts.
		bool isPcUp = transform.position.y > _pc.transform.position.y ? true : false;
		var spline = new GoSpline(new Vector3[]{ transform.position, transform.position + (isPcUp ? Vector3.up * 2.0f : -Vector3.up * 2.0f), _enemyBoss.transform.position});
		Go.to(transform, 0.5f, new GoTweenConfig().vector3PathProp("position", spline ).onComplete(delegate { 
			_enemyBoss.SufferDamage(damage); 
			RemoveSelf(); 
		}));
	}
	
	#region ANIMATION 
	/// <summary>
	/// A property so that the tween can drive it by the name "sinVal".
	/// </summary>
	public float sinVal
	{
		get { return _sinVal; }
		set
		{
			_sinVal = value;
		}
	}
	
	private void StartSineMovement()
	{
		sinVal = 0f;
		// Tweens sinVal from 0 to an absolute 2π over _sineDuration, repeating forever; a duration
		// of 1 gives one full wave per second.
		var goConfig = new GoTweenConfig().easeType(GoEaseType.Linear).floatProp("sinVal", 2 * Mathf.PI, false).setIterations(-1);
		Go.to(this, _sineDuration, goConfig);
	}
	#endregion
	
	public void Init(Vector3 startPosition, float speed, float sineMulti, float sineDuration, float xLeftBoundary) 
	{
		newPos = Vector3.zero;
		_sineDuration = sineDuration;
		_sineMulti = sineMulti;
		_speed = speed;
		_xLeftBoundary = xLeftBoundary;
		
		var tempContainer = SWGM.shared.tempContainer;
		transform.parent = tempContainer.transform;
		
		// Starts 0.1 below the given z.
		transform.position = new Vector3(startPosition.x, startPosition.y, startPosition.z - 0.1f);
		_enemyBoss = SWGM.shared.lg.enemyBossController;
		
		isActive = true;
		isRemoved = false;
		
		if(sineMulti > 0)
			StartSineMovement();
	}
	
	/// <summary>
	/// Only spawns the object; the caller must then call Init to activate it.
	/// </summary>
	public static EnemyAmmoController CreateEnemyAmmoController() 
	{
		EnemyAmmoController ammo = null;
		// CHECK OBJECT POOL
		Transform sElement = PoolManager.Pools["Misc"].Spawn(PoolManager.Pools["Misc"].prefabs["EnemyAmmo"]);
		ammo = sElement.GetComponent<EnemyAmmoController>();

		return ammo;
	}
	
	public void RemoveSelf(bool removeFromBossAmmoList = true)
	{
		// isRemoved is reset only by Init, so calls after the first one do nothing.
		if(isRemoved)
			return;
		
		// Kills both the spline tween on the transform and the sine tween on this component.
		Go.killAllTweensWithTarget(transform);
		Go.killAllTweensWithTarget(this);
		transform.parent = SWGM.shared.lg.transform;
		
		if(removeFromBossAmmoList)
			_enemyBoss.DismissAmmo(this);
		
		isRemoved = true;
		if(SWGM.shared.isGameSceneStandalone)
		{
			Destroy(gameObject);
		}
		else
		{
			PoolManager.Pools["Misc"].Despawn(transform);
		}
	}
	
	private void OnDestroy()
	{
		Go.killAllTweensWithTarget(transform);
		Go.killAllTweensWithTarget(this);
	}
}
