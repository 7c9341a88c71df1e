/*
 * Drives a right-side HUD panel that switches between two layouts. The social layout shows the
 * READY, mail and mission buttons, and the shop layout shows the RUN and back buttons. Pulsing
 * badges show counts for missions and mail. Each view method localizes its main button on first
 * use only and re-parents the hearts HUD under the visible button. While enabled, the panel
 * refreshes the mission badge from user data on the missions event. Looping scale tweens are
 * killed before restarting and when the object is destroyed.
 */
using UnityEngine;
public class GeneralRightInterfaceController : MonoBehaviour {
	public tk2dUIItem buttonReady;
	public tk2dUIItem buttonRun;
	public GameObject GOHudHearts;
	public tk2dUIItem buttonBottomBack;
	public tk2dTextMesh textButtonBack;
	public tk2dUIItem buttonOptions;
	public tk2dUIItem buttonShop;
	public tk2dUIItem buttonMission;
	public GameObject goMissionCounter;
	public tk2dTextMesh textMissionCounter;
	public tk2dUIItem buttonMails;
	public GameObject goMailCounter;
	public tk2dTextMesh textMailCounter;
	public tk2dTextMesh tmMails;
	public tk2dTextMesh tmMissions;

	/// <summary>
	/// Makes init call ShowView on the first call only, so a later init does not undo a HideView.
	/// </summary>
	private bool _initiated = false;
	/// <summary>
	/// Last count shown, which relative updates build on: after UpdateMailCounter(3),
	/// UpdateMailCounterBy(-1) shows 2.
	/// </summary>
	private int _curNumberOfMessages = 0;
	
	private bool _socialLocalized = false;
	private bool _shopLocalized = false;



	public void init() {

		if(!_initiated) {
			ShowView();

		}
		_initiated = true;
	}

	void Start () {

		textButtonBack.text = SWHelper.GetLocalizedString ("Back");
		SWHelper.AdjustHorizontalTextSize(textButtonBack, 2.6f, false, false);


		// Searches inactive children too, so the label is found while hidden, and uses the first
		// text mesh found.
		tk2dTextMesh tmShop = buttonShop.GetComponentsInChildren<tk2dTextMesh>(true)[0];
		tmShop.text = SWHelper.GetLocalizedString ("Shop").ToUpper();
		SWHelper.AdjustHorizontalTextSize(tmShop, 3.7f, false, true);

		if(tmMails != null) {
			tmMails.text = SWHelper.GetLocalizedString ("Mailbox");
			SWHelper.AdjustHorizontalTextSize(tmMails, 2.67f, false, true);
		}

		tmMissions.text = SWHelper.GetLocalizedString ("Missions");
		SWHelper.AdjustHorizontalTextSize(tmMissions, 2.67f, false, true);

		// Keeps the mission badge hidden until an update reports a positive count.
		goMissionCounter.SetActive(false);

	}

	public void UpdateMissionCounter() {
		// Sums three sources, so 2 claimable missions, 1 map object and 0 event counters show 3.
		int numberOfMissions = SWUserData.shared.GetActiveMissionsClaimCount() + SWUserData.shared.CountActiveMapObjects + SWUserData.shared.CountActiveEventCounter;
		UpdateMissionCounter (numberOfMissions);
	}

	public void UpdateMissionCounter(int numberOfMissions) {

		if(numberOfMissions > 0) {
			goMissionCounter.SetActive(true);
			textMissionCounter.text = ""+ numberOfMissions;
			// Also activates the badge and restarts its pulse; the text set above stays.
			SetDailyMissionMarker(true);
		}else {
			SetDailyMissionMarker(false);
			goMissionCounter.SetActive(false);
		}


	}

	public void UpdateMailCounter(int numberOfMessages) {
		_curNumberOfMessages = numberOfMessages;
		// Zero or below hides the badge, but the stored count keeps the value given.
		if(numberOfMessages > 0) {
			goMailCounter.SetActive(true);
			textMailCounter.text = ""+ numberOfMessages;
		}else {
			goMailCounter.SetActive(false);
		}
	}

	public void UpdateMailCounterAddOne() {
		UpdateMailCounter(_curNumberOfMessages + 1);
	}

	public void UpdateMailCounterBy(int amount) {
		UpdateMailCounter(_curNumberOfMessages + amount);
	}


	public void HideView() {
		gameObject.SetActive(false);
	}

	public void ShowView() {
		gameObject.SetActive(true);
	}

	public void ShowSocialView() {
		// Stops the RUN pulse and resets its scale before hiding it, so it reappears at normal
		// size.
		Go.killAllTweensWithTarget(buttonRun.gameObject.transform);
		buttonRun.gameObject.transform.localScale = Vector3.one;
		buttonRun.gameObject.SetActive(false);
		buttonReady.gameObject.SetActive(true);
		buttonReady.GetComponent<Collider>().enabled = true;
		StartScaleAnimation(buttonReady.gameObject);
		
		buttonBottomBack.gameObject.SetActive(false);
		
		buttonMails.gameObject.SetActive(true);
		buttonMission.gameObject.SetActive(true);
		
		if(!_socialLocalized) {
			SWHelper.SetTextInAllChildren(buttonReady.gameObject, SWHelper.GetLocalizedString("READY") );
			SWHelper.AdjustHorizontalTextSize((tk2dTextMesh)buttonReady.GetComponentInChildren(typeof(tk2dTextMesh)), 6.4f, false, true);
			_socialLocalized = true;
		}
		
		// Moves the hearts under the READY button's tween item so they follow that transform;
		// ShowShopView moves them back under RUN.
		GOHudHearts.transform.parent = buttonReady.GetComponentInChildren<SWUITweenItem>().transform;
		
	}

	public void SetDailyMissionMarker(bool enabled) {
		if(goMissionCounter != null) {
			Go.killAllTweensWithTarget(goMissionCounter.transform);
		}


		// Resets to scale one, so a tween killed mid-pulse does not leave the badge enlarged.
		goMissionCounter.SetActive(enabled);
		goMissionCounter.transform.localScale = Vector3.one;
		if(enabled) {
			GoTweenConfig scaleTween= new GoTweenConfig();
			scaleTween.easeType = GoEaseType.SineInOut;
			scaleTween.vector3Prop("localScale", new Vector3 (1.3f, 1.3f, 1.0f), false);
			scaleTween.loopType = GoLoopType.PingPong;
			// With -1 iterations and ping-pong, the badge swings between scale 1 and 1.3
			// endlessly, 0.5 s per leg.
			scaleTween.iterations = -1;
			Go.to( goMissionCounter.transform, 0.5f, scaleTween);
		}
	}

	/// <summary>
	/// Restarts a 5% ping-pong pulse at 0.25 s per leg; the target's old tweens are killed first so
	/// pulses never stack.
	/// </summary>
	public void StartScaleAnimation(GameObject go) {
		if(go != null) {
			Go.killAllTweensWithTarget(go.transform);
		}
		go.transform.localScale = Vector3.one;
		GoTweenConfig scaleTween= new GoTweenConfig();
		scaleTween.easeType = GoEaseType.SineInOut;
		scaleTween.vector3Prop("localScale", new Vector3 (1.05f, 1.05f, 1.0f), false);
		scaleTween.loopType = GoLoopType.PingPong;
		scaleTween.iterations = -1;
		Go.to( go.transform, 0.25f, scaleTween);
	}


	/// <summary>
	/// Mirrors ShowSocialView: RUN and back become visible, while READY, mail and missions are
	/// hidden.
	/// </summary>
	public void ShowShopView() {
		buttonRun.gameObject.SetActive(true);
		StartScaleAnimation(buttonRun.gameObject);
		Go.killAllTweensWithTarget(buttonReady.gameObject.transform);
		buttonReady.gameObject.transform.localScale = Vector3.one;
		buttonReady.gameObject.SetActive(false);
		
		buttonBottomBack.gameObject.SetActive(true);
		
		buttonMails.gameObject.SetActive(false);
		buttonMission.gameObject.SetActive(false);
		
		if(!_shopLocalized) {
			SWHelper.SetTextInAllChildren(buttonRun.gameObject, SWHelper.GetLocalizedString("RUN") );
			SWHelper.AdjustHorizontalTextSize((tk2dTextMesh)buttonRun.GetComponentInChildren(typeof(tk2dTextMesh)), 6.4f, true, false);
			_shopLocalized = true;
		}
		
		GOHudHearts.transform.parent = buttonRun.GetComponentInChildren<SWUITweenItem>().transform;
	}


	public Vector3 GetTopRightInterfacePosition() {
		// Half the horizontal gap between the mission and mail buttons, so the returned point lies
		// midway between them and 0.1 higher, measured from the mail button's original position.
		float distance = (buttonMission.transform.position.x - buttonMails.transform.position.x )* 0.5f;
		return  TutorialManager.GetOriginalPositionOfObject(buttonMails.transform) + new Vector3(distance, 0.1f, 0);
	}

	void OnEnable() {
		// Subscribing here and unsubscribing in OnDisable means mission updates reach the panel
		// only while it is active.
		SWGM.On_UpdateActiveMissions += UpdateMissionCounter;
	}

	void OnDisable() {
		SWGM.On_UpdateActiveMissions -= UpdateMissionCounter;
	}

	void OnDestroy() {
		SWGM.On_UpdateActiveMissions -= UpdateMissionCounter;
		
		if(goMissionCounter != null && goMissionCounter.transform != null) {
			Go.killAllTweensWithTarget(goMissionCounter.transform);
		}
		
		// The activeInHierarchy check limits this cleanup to buttons still active when the object
		// is destroyed.
		if(buttonRun != null && buttonRun.gameObject != null && buttonRun.gameObject.activeInHierarchy && buttonRun.gameObject.transform != null) {
			Go.killAllTweensWithTarget(buttonRun.gameObject.transform);
		}
		
		if(buttonReady != null && buttonReady.gameObject != null && buttonReady.gameObject.activeInHierarchy &&  buttonReady.gameObject.transform != null) {
			Go.killAllTweensWithTarget(buttonReady.gameObject.transform);
		}
	}

}
