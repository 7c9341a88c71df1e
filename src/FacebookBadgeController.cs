/*
 * Fills a Facebook-connect reward badge with localized texts, the player's highscore and display
 * name, and one cloned reward element for each valid entry of the Facebook-connect reward table,
 * laid out as a centered row. SetContent runs the setup once. Releasing the login button asks the
 * shared start scene controller to log into Facebook. The handler is removed on destroy only if
 * setup ran.
 */
using UnityEngine;
using System.Collections;

public class FacebookBadgeController : MonoBehaviour {

	public tk2dTextMesh textDescription;
	public tk2dTextMesh textHeadline;
	public RewardElementController baseReward;
	public tk2dUIItem buttonFacebookLogin;
	public tk2dTextMesh textBonus;
	public tk2dTextMesh textFacebookButton;
	public tk2dTextMesh textHighscore;
	public tk2dTextMesh textUserPrompt;

	private bool _initialized = false;

	void Start () {
	}
	
	void Update () {
	}

	/// <summary>
	/// Idempotent: only the first call runs Init, so rewards are not cloned twice and Connect is
	/// not subscribed twice.
	/// </summary>
	public void SetContent() {
		if (!_initialized) {
			Init();
			_initialized = true;
		}
	}

	/// <summary>
	/// Does nothing when the shared start scene controller is null.
	/// </summary>
	private void Connect() {
		StartSceneController sController =  SWGM.shared.ssc;
		if (sController != null) {
			sController.LoginFacebook();
		}
	}
	
	void OnDestroy() {
		// Guarded because Connect is only subscribed inside Init.
		if (_initialized) {
			buttonFacebookLogin.OnRelease -= Connect;
		}
	}

	private void Init() {
		buttonFacebookLogin.OnRelease += Connect;
		// Horizontal spacing between neighbouring reward elements, in local units.
		float distance = 2.5f;
		textDescription.text = SWHelper.GetLocalizedString("facebook connect reward desc");
		textHeadline.text = SWHelper.GetLocalizedString("facebook connect reward headline");
		textBonus.text = SWHelper.GetLocalizedString("facebook connect bonus");
		textFacebookButton.text = SWHelper.GetLocalizedString("facebook_loginButton");
		// The highscore and prompt texts are optional and are skipped when unassigned.
		if (textHighscore != null) {
			textHighscore.text = SWHelper.GetScoreFormat(SWUserData.shared.Highscore);
		}
		if (textUserPrompt != null) {
			Hashtable xHash = new Hashtable();
			xHash.Add("#username#", SWUserData.shared.DisplayName);
			textUserPrompt.text = SWHelper.GetLocalizedPlaceholderExchangedString("facebook login prompt", xHash);
		}

		Hashtable rewardHash = SWVStoreData.shared.rewardFacebookConnect;
		int numItems = 0;
		// This first pass only counts valid entries, so the row can be centered before any element
		// is placed.
		foreach (string skey in rewardHash.Keys) {
			if (!RewardElementController.RewardIsValidEntry(skey)) {
				continue;
			}
			++numItems;
		}
		float x = baseReward.transform.localPosition.x;
		float y = baseReward.transform.localPosition.y;
		// Moves the start left by half the row width so the row centers on baseReward. For
		// example, 3 items give x -= 2 * 0.5 * 2.5 = 2.5, so the items sit at x-2.5, x and x+2.5.
		if (numItems > 1) {
			x -= (numItems - 1) * 0.5f * distance;
		}
		foreach (string skey in rewardHash.Keys) {
			if (!RewardElementController.RewardIsValidEntry(skey)) {
				continue;
			}
			// Clones share baseReward's parent and z and are scaled to 0.9. The whole table is
			// passed so SetReward can read the value for its key.
			RewardElementController reward = Instantiate<RewardElementController>(baseReward);
			reward.transform.parent = baseReward.transform.parent;
			reward.transform.localScale = Vector3.one * 0.9f;
			reward.transform.localPosition = new Vector3(x, y, baseReward.transform.localPosition.z);
			reward.SetReward(skey, rewardHash);
			x += distance;
		}
		// The template is only hidden, not destroyed, after the clones are made.
		baseReward.gameObject.SetActive(false);
	}
}
