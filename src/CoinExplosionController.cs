/*
 * Plays a pooled coin burst with a floating bonus label, keeping the object on the player's x
 * every frame. Play restarts the particles and three tweens, and when the movement tween
 * completes, the remaining tweens are killed and the object returns to the Misc pool.
 */
using UnityEngine;

public class CoinExplosionController : MonoBehaviour {
	
	public ParticleSystem psCoinExplosion;
	public tk2dTextMesh textBonus;
	
	private Transform _transform;
	public Transform transform {
		get {
			if(_transform == null)
				_transform = GetComponent<Transform>();
			
			return _transform;
		}
	}
	
	private playerController pc;
	
	// Use this for initialization
	void Awake () {		
		if(pc == null)
			pc = SWGM.shared.pc;
		
		
		// Captured once, so each reuse from the pool restarts from the same scale and color.
		origTextScale = textBonus.transform.localScale;
		origTextColor = textBonus.color;
	}
	
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = new Vector3(pc.transform.position.x, transform.position.y, transform.position.z);
	}
	
	private Vector3 origTextScale = Vector3.zero;
	private Color origTextColor = Color.white;
	
	void OnSpawned(){
	}
	
	public void Play(int bonus){	
		psCoinExplosion.Play();
		textBonus.text = "+ " + bonus;
		
		textBonus.transform.localPosition = Vector3.zero;
		
		textBonus.transform.localScale = origTextScale * 0.5f;
		
		Go.to(textBonus.transform, 1, new GoTweenConfig().vector3Prop("localScale", origTextScale, false).setEaseType(GoEaseType.BounceOut));
		// The 4 units upward are relative to the zeroed start position, and the end of this
		// 3-second tween triggers RemoveSelf.
		Go.to(textBonus.transform, 3, new GoTweenConfig().setEaseType(GoEaseType.CubicIn).vector3Prop("localPosition", Vector3.up * 4f, true).onComplete(t=>{
			RemoveSelf();
		}));
		
		textBonus.color = origTextColor;
		Go.to(textBonus, 3, new GoTweenConfig().setEaseType(GoEaseType.CubicOut).colorProp("color", new Color(textBonus.color.r, textBonus.color.g, textBonus.color.b, 0)));
	}
	
	private void RemoveSelf(){
		Go.killAllTweensWithTarget(textBonus.transform);
		Go.killAllTweensWithTarget(textBonus);
		// Reparented under SWGM's lg object before despawning.
		transform.parent = SWGM.shared.lg.transform;
		
		PathologicalGames.PoolManager.Pools["Misc"].Despawn(transform);
	}
}
