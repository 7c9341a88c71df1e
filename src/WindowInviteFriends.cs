/*
 * A referral and invite window. On start it localizes labels, shows the player's referral code and
 * accepted-invite count, hides the enter-code button once a code has been submitted, and builds
 * the accepted-invite reward ladder. Its buttons open the add-friend or enter-code windows through
 * WindowManager game actions, share the referral code natively, or start a Facebook invite,
 * logging in first when needed.
 */
using System.Collections;

using UnityEngine;



public class WindowInviteFriends : Window
{
    public tk2dTextMesh textHeadlineInviteFriends;
    public tk2dTextMesh textHeadlineRewards;

    public tk2dTextMesh textReferralCode;

    public tk2dUIItem buttonFacebookInvite;
    public tk2dTextMesh textFacebookInvite;

    public tk2dTextMesh textSubmitReferral;
    public tk2dUIItem buttonEnterReferralCode;

    public tk2dTextMesh textFriendInvitesCounter;
    public tk2dTextMesh textInvitations;
    public tk2dTextMesh textReferralDescription;

    public InviteFriendRewardController baseInviteFriendReward;

    #region open/close management

    public override void OnPopInFinished()
    {
        TutorialManager.HandleTutorial("windowOpenedInviteFriends");
    }
    public override void OnPopOutFinished()
    {
        TutorialManager.HandleTutorial("windowClosedInviteFriends");
        base.OnPopOutFinished();
    }
    #endregion

    public override void Start()
    {
        base.Start();

        if (textHeadlineInviteFriends != null)
        {
            SWHelper.SetShadowText(textHeadlineInviteFriends, SWHelper.GetLocalizedString("Invite Friends"));
        }

        if (textHeadlineRewards != null)
            textHeadlineRewards.text = SWHelper.GetLocalizedString("Reward");

        if (textFacebookInvite != null)
            textFacebookInvite.text = SWHelper.GetLocalizedString("FB friendlist");

        if (textSubmitReferral != null)
            textSubmitReferral.text = SWHelper.GetLocalizedString("Submit Referral");

        textFriendInvitesCounter.text = "" + SWUserData.shared.friendsInvited;

        textInvitations.text = SWHelper.GetLocalizedString("Invitations accepted");

        if (textReferralDescription != null)
            textReferralDescription.text = SWHelper.GetLocalizedString("Share your code with others!");

        if (SWUserData.shared.hasSubmittedFriendsReferralCode)
        {
            buttonEnterReferralCode.gameObject.SetActive(false);
        }

        textReferralCode.text = SWUserData.shared.referralCode;

        ShowReward();
    }

    /// <summary>
    /// Set only after a successful build, so ShowReward makes the rows once. Missing reward data
    /// logs and returns without setting it.
    /// </summary>
    bool _inviteRewardCreated = false;

    private void ShowReward()
    {
        if (!_inviteRewardCreated)
        {
            Hashtable htReward = SWVStoreData.shared.rewardInviteFacebookFriends;

            if (htReward == null)
            {
                Debug.LogError("no inviteFacebookReward found!");
                return;
            }

            Vector3 pos =
                new Vector3(baseInviteFriendReward.transform.localPosition.x,
                        baseInviteFriendReward.transform.localPosition.y,
                        baseInviteFriendReward.transform.localPosition.z);

            Vector3 offset = new Vector3(0f, -2.35f, 0f);

            // Keys f1 to f50 are read in order. An absent key adds no row and no gap, and rows
            // step down 2.35 units, so f1, f2 and f4 sit at y, y - 2.35 and y - 4.7.
            for (int i = 1; i <= 50; i++)
            {
                if (htReward.ContainsKey("f" + i))
                {
                    InviteFriendRewardController c = Instantiate(baseInviteFriendReward) as InviteFriendRewardController;
                    c.transform.parent = baseInviteFriendReward.transform.parent;
                    c.transform.localScale = Vector3.one;
                    c.transform.localPosition = pos;
                    pos += offset;

                    c.Init(i, (Hashtable)htReward["f" + i], false);

                    // Tiers up to friendsInvited get the check character; with 2 accepted invites,
                    // f1 and f2 are checked.
                    if (i <= SWUserData.shared.friendsInvited)
                        c.textCounter.text = SWGM.constants.charChecker;
                }
            }

            baseInviteFriendReward.gameObject.SetActive(false);

            _inviteRewardCreated = true;
        }
    }

    /// <summary>
    /// A public toggle for the enter-code button, which Start also hides when a code has already
    /// been submitted.
    /// </summary>
    public void ShowEnterReferralCodeButton(bool show)
    {
        buttonEnterReferralCode.gameObject.SetActive(show);
    }

    #region button callbacks

    private void ButtonAddFriend()
    {
        WindowManager.ProcessGameAction(GameAction.openInviteFriendByReferral, null);
    }

    private void ButtonSubmitReferralCode()
    {
        WindowManager.ProcessGameAction(GameAction.openEnterReferralCodeWindow, null);
    }

    private void ButtonCallbackClose()
    {
        popOut();
    }

    void ButtonInviteNative()
    {
        // The tracking event is logged before sharing. The localized invite body then gets the
        // referral code in #code# and the download link in #url#.
        SWTracking.trackEvent("Interface:WindowInviteFriends:NativeInviteButtonTouched");

        Hashtable htPH = new Hashtable();
        htPH.Add("#code#", SWUserData.shared.referralCode);
        htPH.Add("#url#", SWGM.constants.URL_downloadLink);

        SWNativePlugin.ShareText(
            SWHelper.GetLocalizedString("invite_subject"),
            SWHelper.GetLocalizedPlaceholderExchangedString("invite_body", htPH),
            "Share your code with others!");
    }

    private void ButtonInviteFacebookFriendsNative()
    {
        // Invites directly only for a linked account with an active session; otherwise it asks for
        // a login, passing this object and the name ProceedFBFriendInvite.
        if (SWUserData.shared.HasRegisteredFacebookWithGameSparks && FB.IsLoggedIn)
            FacebookController.current.InviteFriendsFB2_0();
        else
            FacebookController.current.Login(gameObject, "ProceedFBFriendInvite");

    }

    /// <summary>
    /// The invite step named in the login call. It skips the checks that
    /// ButtonInviteFacebookFriendsNative makes.
    /// </summary>
    private void ProceedFBFriendInvite()
    {
        FacebookController.current.InviteFriendsFB2_0();
    }

    #endregion
}
