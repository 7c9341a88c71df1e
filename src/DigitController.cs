/*
 * Floating number text taken from the "Misc" pool. Play sets the text and position, shrinks the
 * text to 75%, tweens it back to its Awake scale with an elastic ease, and despawns it after 1.5
 * seconds. While it is alive, Update drifts it right at half the player's speed, or up at 0.8
 * units per second, unless the game is paused.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class DigitController : MonoBehaviour {
	
	private tk2dTextMesh textDigit;
	
	/// <summary>
	/// Captured once in Awake, so every Play tweens back to the prefab's scale.
	/// </summary>
	private Vector3 origScale = Vector3.zero;
	private Transform _transform;
	
	private Color _storedColor = Color.white;
	bool horizontal = true;
	
	public Transform transform
	{
		get { if (_transform == null) { _transform = GetComponent<Transform>(); } return _transform; }
	}
	
	void Awake () {
		textDigit = GetComponent<tk2dTextMesh>();
		origScale = textDigit.scale;
		horizontal = true;
	}
	
	/// <summary>
	/// Each spawn resets the colour to green and the drift direction to horizontal.
	/// </summary>
	void OnSpawned () {
		_storedColor = Color.green;
		textDigit.color = Color.green;
		horizontal = true;
	}
	
	void Start () {
	
	}
	
	void Update () {
		if(SWGM.shared.GameisPaused) return;
		
		transform.position += horizontal ? new Vector3(SWGM.shared.pc.speed * 0.5f, 0f, 0f) * Time.deltaTime
										: new Vector3(0f, 0.8f, 0f) * Time.deltaTime;
		
		if(_storedColor != textDigit.color)
			_storedColor = textDigit.color;
	}
	
	public void Play(string digitValue, Vector3 pos, bool isHorizontal = true){
		textDigit.text = digitValue;
		horizontal = isHorizontal;
		transform.position = new Vector3(pos.x, pos.y, -5f);
		
		// The shrink is relative to the current scale, not to origScale.
		textDigit.scale = new Vector3(0.75f * textDigit.scale.x, 0.75f * textDigit.scale.y, textDigit.scale.z);
		
		var config = new GoTweenConfig().easeType(GoEaseType.ElasticOut).vector3Prop("scale", origScale);
		Go.to (textDigit, 0.75f, config);
		
		StartCoroutine(DelayedDelete());
	}
	
	IEnumerator DelayedDelete()
	{
		yield return new WaitForSeconds(1.5f);
		RemoveSelf();
	}
	
	void RemoveSelf()
	{
		// Reparented under the level object before going back to the pool.
		transform.parent = SWGM.shared.lg.transform;
		PoolManager.Pools["Misc"].Despawn(transform);
	}
	
	public void SetColor(Color color, bool gradient = false)
	{
		textDigit.color = color;
		textDigit.useGradient = gradient;
	}
}
