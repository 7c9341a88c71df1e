/*
 * Shows a time-limited double-damage offer in the HUD. Init sets the texts, starts a countdown and
 * pulses the button with an endless ping-pong scale tween. Accepting tells the player controller;
 * acceptance or expiry then stops the tween and hides the panel. Pause and resume messages freeze
 * and restart that tween.
 */
using UnityEngine;

public class HudOfferController : MonoBehaviour {
	
	public tk2dTextMesh textOffer;
	public tk2dTextMesh textButton;
	public tk2dTextMesh textTimer;
	
	bool paused;
	
	Transform trButton;
	
	SWTimer timer = new SWTimer();
	
	void OnPauseGame () {
		paused = true;
		
		if(trButton != null) {
			SWHelper.PauseAllTweensForObject(trButton);
		}
	}
	
	void OnResumeGame () {
		paused = false;
		if(trButton != null) {
			SWHelper.ResumeAllTweensForObject(trButton);
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if(paused)
			return;
	}
	
	public void Init () {
		textOffer.text = SWHelper.GetLocalizedString("double damage?");
		textButton.text = "-1" + SWGM.constants.charHearts;
		
		timer.SetTimer(3000L);
		timer.textCounter = textTimer;
		// The "TimerFinished" string must match the method name below for expiry to close the
		// offer.
		timer.SetCallbackReceiverTimerFinished (gameObject, "TimerFinished", null);
		
		// The tween targets the button's parent; its scale is reset to one first, so each Init
		// pulses from 1 to the absolute 1.1 and does not start from a leftover scale.
		trButton = textButton.transform.parent;
		trButton.localScale = Vector3.one;
		
		GoTweenConfig tween = new GoTweenConfig();
		tween.vector3Prop("localScale", Vector3.one * 1.1f, false);
		tween.setIterations(-1, GoLoopType.PingPong);
		tween.setEaseType(GoEaseType.SineInOut);
		Go.to(trButton, 0.25f, tween);
	}
	
	void ButtonOfferAccepted () {
		if(trButton != null) {
			// The tween loops forever, so it is killed before the panel is hidden.
			Go.killAllTweensWithTarget(trButton);
		}
		SWGM.shared.pc.OnAcceptedDoubleDamageOffer();

		gameObject.SetActive(false);
	}
	
	void TimerFinished () {
		if(trButton != null) {
			Go.killAllTweensWithTarget(trButton);
		}
		gameObject.SetActive(false);
	}
}
