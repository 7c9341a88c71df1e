/*
 * A window where the player picks friends to invite, with reward ladders for accepted and sent
 * invites. Once it opens on a linked account, it asks Facebook for invitable friends, logging in
 * first if needed. It keeps a random sample capped by maxFacebookRequests, sorted by name, and
 * preselects all of them. Friends appear in pages of maxFriendsPerPage; each page's entries are
 * built once, cached with their scroll height, and reused on later visits while pictures load in a
 * coroutine. Checkbox and select-all changes edit inviteList, which drives the invite button and
 * is sent when the close finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Facebook;



public class WindowInviteFacebookFriends : Window
{
    /// <summary>
    /// Chooses the reward ladder Start builds. True shows the invites-sent rewards and hides the
    /// referral panels; false builds the accepted-invite ladder.
    /// </summary>
    public bool isVersion2 = false;

    public tk2dTextMesh textHeadlineInviteFriends;
    public tk2dTextMesh textHeadlineRewards;

    public tk2dUIScrollableArea scrollableArea;
    public FacebookFriendElementController baseEntry;

    public tk2dTextMesh textLoading;

    public tk2dUIItem buttonInvite;
    public tk2dTextMesh textInvite;

    public tk2dUIItem buttonSelectAll;
    public tk2dTextMesh textSelectAll;
    /// <summary>
    /// The state the next ToggleSelectAll press flips from. ShowContent also copies it into the
    /// checkbox of each newly built entry, so later pages match the current choice.
    /// </summary>
    private bool isSelectAll = false;

    public tk2dUIItem buttonPrev;
    public tk2dUIItem buttonNext;

    public tk2dTextMesh textFriendInvitesCounter;
    public tk2dTextMesh textFriendInvitesSentCounter;
    public tk2dTextMesh textInvitations;
    public tk2dTextMesh textInvitationsSent;

    public FacebookBadgeController facebookBadge;

    public tk2dTextMesh textHintFriendpoints;

    public tk2dUIItem buttonTab1;
    public tk2dUIItem buttonTab2;

    public GameObject goInviteList;
    public GameObject goReferralRewards;
    public GameObject goReferralInfo;
    public GameObject goInviteRewards;
    public tk2dTextMesh textReferralDescription;

    public InviteFriendRewardController baseInviteFriendReward;
    public InviteFriendRewardController baseInviteFriendSentReward;

    /// <summary>
    /// Friend hashtables in display order. Depending on the source, an entry carries name or
    /// displayName, and picture data or profilePic.
    /// </summary>
    private ArrayList listFriends;
    /// <summary>
    /// Every entry built on any page. It is used to hide all entries, to set every checkbox, and to
    /// destroy picture collections in OnDestroy.
    /// </summary>
    private ArrayList listFFECs;

    /// <summary>
    /// Maps a page index to the entries built for it, so a revisited page reuses them instead of
    /// cloning again; htPageHeights holds the matching scroll length.
    /// </summary>
    private Hashtable htPages;
    private Hashtable htPageHeights;

    public int maxFriendsPerPage = 10;
    public int curPage = 0;
    /// <summary>
    /// Index of the last page, not a count. With 25 friends and 10 per page, (25 - 1) / 10 = 2, so
    /// the pages are 0 to 2; an empty list gives -1 / 10 = 0.
    /// </summary>
    private int maxPages;

    /// <summary>
    /// Ids of the chosen friends. ListElementToogled adds an id only when it is absent;
    /// ToggleSelectAll rebuilds the list from scratch.
    /// </summary>
    private ArrayList inviteList;

    #region open/close management

    public override void OnPopInFinished()
    {
        TutorialManager.HandleTutorial("windowOpenedInviteFacebookFriends");

        // Friends are fetched only for a linked account; otherwise Start has already shown the
        // Facebook badge instead.
        if (SWUserData.shared.HasRegisteredFacebookWithGameSparks)
            GetInvitableFriendsList();
    }
    public override void OnPopOutFinished()
    {
        TutorialManager.HandleTutorial("windowClosedInviteFacebookFriends");
        base.OnPopOutFinished();

        // Invites go out only after the close animation, and only when something is chosen.
        // ButtonCallbackClose empties the list first, so a plain close sends nothing.
        if (inviteList != null && inviteList.Count > 0)
            FacebookController.current.InviteFriendsFB2_0(inviteList);
    }
    #endregion

    public override void Start()
    {
        base.Start();

        // Created here because ListElementToogled, ToggleSelectAll, UpdateInviteButton and
        // OnPopOutFinished all read it.
        inviteList = new ArrayList();

        // baseEntry is only a template for cloning; ShowContent activates it just while it copies
        // entries.
        baseEntry.gameObject.SetActive(false);

        if (textHeadlineInviteFriends != null)
        {
            SWHelper.SetShadowText(textHeadlineInviteFriends, SWHelper.GetLocalizedString("Invite Friends"));
        }

        if (textHeadlineRewards != null)
            textHeadlineRewards.text = SWHelper.GetLocalizedString("Reward");

        if (textInvite != null)
        {
            textInvite.text = SWHelper.GetLocalizedString("Invite");
            SWHelper.AdjustHorizontalTextSize(textInvite, 3.4f, false, false);
        }

        if (buttonTab1 != null)
        {
            buttonTab1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Invitations");
        }

        if (buttonTab2 != null)
        {
            buttonTab2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Accepted Invitations");
        }

        // Without a linked account there is nothing to load, so the loading text, the invite
        // button and both paging buttons are hidden and the badge is shown.
        if (SWUserData.shared.HasRegisteredFacebookWithGameSparks == false)
        {
            textLoading.gameObject.SetActive(false);

            facebookBadge.gameObject.SetActive(true);
            facebookBadge.SetContent();

            buttonInvite.gameObject.SetActive(false);
            buttonPrev.gameObject.SetActive(false);
            buttonNext.gameObject.SetActive(false);
        }
        else
        {
            textLoading.text = SWHelper.GetLocalizedString("getting friendslist");

            facebookBadge.gameObject.SetActive(false);
        }

        // Select-all stays hidden until a friends list arrives and one of the callbacks shows it.
        if (buttonSelectAll != null)
            buttonSelectAll.gameObject.SetActive(false);

        textFriendInvitesCounter.text = "" + SWUserData.shared.friendsInvited;

        textInvitations.text = SWHelper.GetLocalizedString("Invitations accepted");

        if (textInvitationsSent != null)
            textInvitationsSent.text = SWHelper.GetLocalizedString("Invitations sent");


        if (textHintFriendpoints != null)
        {
            textHintFriendpoints.text = SWHelper.GetLocalizedString("fb_friendpoints_explain");
        }


        if (textReferralDescription != null)
            textReferralDescription.text = SWHelper.GetLocalizedString("description Referral");

        if (isVersion2)
        {
            goReferralInfo.SetActive(false);
            goReferralRewards.SetActive(false);
            goInviteRewards.SetActive(true);
            ShowInviteSentReward();
        }
        else
        {
            ShowReward();
        }
    }

    /// <summary>
    /// Keeps ShowReward from building the ladder twice, since Tab2Callback calls it on every switch
    /// to that tab.
    /// </summary>
    bool _inviteRewardCreated = false;
    private void ShowReward()
    {
        if (!_inviteRewardCreated)
        {
            Hashtable htReward = SWVStoreData.shared.rewardInviteFacebookFriends;

            // Missing reward data logs and returns without setting the flag, so a later call tries
            // again.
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

            // Reward keys are f1 to f50. A missing number adds no row and no gap, because pos
            // moves only when a row is made; keys f1, f3 and f5 give rows at y, y - 2.35 and y -
            // 4.7.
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

                    // Tiers up to the accepted count show the check character in place of their
                    // counter; with 3 accepted invites, f1 and f3 are checked but f5 is not.
                    if (i <= SWUserData.shared.friendsInvited)
                        c.textCounter.text = SWGM.constants.charChecker;
                }
            }

            // The template is hidden after cloning, so only the copies are visible.
            baseInviteFriendReward.gameObject.SetActive(false);

            _inviteRewardCreated = true;
        }
    }

    /// <summary>
    /// The same layout as ShowReward, but for the invites-sent ladder. It reads keys f1 to f500,
    /// checks them against friendsInvitesSent, and also fills the sent counter. It has no created
    /// flag; Start calls it when isVersion2 is set.
    /// </summary>
    void ShowInviteSentReward()
    {
        Hashtable htReward = SWVStoreData.shared.rewardInviteFacebookFriendsSent;

        if (htReward == null)
        {
            Debug.LogError("no inviteFacebookSentReward found!");
            return;
        }

        Vector3 pos =
                new Vector3(baseInviteFriendSentReward.transform.localPosition.x,
                        baseInviteFriendSentReward.transform.localPosition.y,
                        baseInviteFriendSentReward.transform.localPosition.z);

        Vector3 offset = new Vector3(0f, -2.35f, 0f);

        for (int i = 1; i <= 500; i++)
        {
            if (htReward.ContainsKey("f" + i))
            {
                InviteFriendRewardController c = Instantiate(baseInviteFriendSentReward) as InviteFriendRewardController;
                c.transform.parent = baseInviteFriendSentReward.transform.parent;
                c.transform.localScale = Vector3.one;
                c.transform.localPosition = pos;
                pos += offset;

                c.Init(i, (Hashtable)htReward["f" + i], true);

                if (i <= SWUserData.shared.friendsInvitesSent)
                    c.textCounter.text = SWGM.constants.charChecker;
            }
        }

        baseInviteFriendSentReward.gameObject.SetActive(false);

        textFriendInvitesSentCounter.text = "" + SWUserData.shared.friendsInvitesSent;
    }


    private void FBCallback_gotFriendsList(FBResult result)
    {
        textLoading.gameObject.SetActive(false);
        Unlock();
    }

    /// <summary>
    /// Gets the list from the backend instead of Facebook, showing a progress indicator while
    /// waiting. On success it runs the same setup as the Facebook callback, using the backend's
    /// friends array.
    /// </summary>
    private void GameSparks_getInviteGameFriendsList()
    {
        Hashtable request = new Hashtable();
        request.Add("@class", ".ListInviteFriendsRequest");

        windowManager.ShowProgressIndicator();

        GameSparksController gsc = GameSparksController.current;

        gsc.StartTimer(request);

        gsc.SendAsyncRequest(request, delegate (IDictionary<string, object> obj)
        {
            gsc.StopTimer();

            Hashtable response = GameSparksController.DictionaryToHashtable(obj);

            gsc.HandleCommonResponse(response);

            windowManager.HideProgressIndicator();

            // When HandleErrorWindow returns false, the callback ends here after the timer, the
            // common handling and the indicator have been dealt with.
            if (!WindowManager.current.HandleErrorWindow(response))
                return;

            if (response.ContainsKey("friends"))
            {
                listFriends = GetPreparedFriendsList((ArrayList)response["friends"]);


                if (buttonSelectAll != null)
                    buttonSelectAll.gameObject.SetActive(true);

                ToggleSelectAll();

                FirstInit();

                textLoading.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Drops friends whose id is "FB:" followed by an id in friendsInvitedFacebookIdsList, then
    /// sorts by displayName; it edits and returns the list it was given. For example, FB:123 is
    /// dropped when 123 is stored. Removal runs in a second loop because removing from an ArrayList
    /// during its foreach throws.
    /// </summary>
    private ArrayList GetPreparedFriendsList(ArrayList sourceList)
    {
        ArrayList facebookIds = SWUserData.shared.friendsInvitedFacebookIdsList;
        ArrayList removeList = new ArrayList();
        foreach (Hashtable htFriend in sourceList)
        {
            if (htFriend.ContainsKey("id"))
            {
                string val = (string)htFriend["id"];

                if (val.StartsWith("FB:"))
                {
                    string friendId = val.Substring(3);

                    if (facebookIds.Contains(friendId))
                        removeList.Add(htFriend);
                }
            }
        }
        foreach (Hashtable htFriend in removeList)
        {
            sourceList.Remove(htFriend);
        }

        sourceList.Sort(new NameCompare());

        return sourceList;
    }

    private void GetInvitableFriendsList()
    {
        // Without a session, it asks FacebookController to log in, passing this object and the
        // name of this method.
        if (FB.IsLoggedIn)
        {
            FacebookController.current.GetInvitableFriendsList(new FacebookDelegate(FacebookCallbackInvitableFriends));
        }
        else
        {
            FacebookController.current.Login(gameObject, "GetInvitableFriendsList");
        }
    }

    /// <summary>
    /// Orders backend friend entries by displayName using string CompareTo on the SafeStringCast
    /// values.
    /// </summary>
    private class NameCompare : IComparer
    {
        public NameCompare() { }

        public int Compare(System.Object x, System.Object y)
        {
            string xval = SWHelper.SafeStringCast(((Hashtable)x)["displayName"]);
            string yval = SWHelper.SafeStringCast(((Hashtable)y)["displayName"]);
            return xval.CompareTo(yval);
        }
    }

    /// <summary>
    /// Orders Facebook friend entries by name, in the same way NameCompare orders by displayName.
    /// </summary>
    private class FacebookNameCompare : IComparer
    {
        public FacebookNameCompare() { }

        public int Compare(System.Object x, System.Object y)
        {
            string xval = SWHelper.SafeStringCast(((Hashtable)x)["name"]);
            string yval = SWHelper.SafeStringCast(((Hashtable)y)["name"]);
            return xval.CompareTo(yval);
        }
    }

    /// <summary>
    /// Reads invitable_friends.data from the JSON text. Empty text, a missing key at any level, or
    /// an empty array leaves listFriends empty, so no entries are built.
    /// </summary>
    private void FacebookCallbackInvitableFriends(FBResult result)
    {
        SWDebug.Log("RESULT:" + result.Text);
        SWDebug.Log("ERROR:" + result.Error);

        listFriends = new ArrayList();
        if (!String.IsNullOrEmpty(result.Text))
        {
            Hashtable response = (Hashtable)SWMiniJSON.jsonDecode(result.Text);

            if (response != null && response.ContainsKey("invitable_friends"))
            {
                Hashtable htResponse = (Hashtable)response["invitable_friends"];

                if (htResponse != null && htResponse.ContainsKey("data"))
                {
                    ArrayList friendsList = (ArrayList)htResponse["data"];

                    if (friendsList != null && friendsList.Count > 0)
                        listFriends = (ArrayList)htResponse["data"];
                }
            }
        }



        ArrayList newList = new ArrayList();

        // get only a few friends
        int c = Mathf.Min(listFriends.Count, SWGM.constants.maxFacebookRequests);
        // Takes a random sample without replacement: each pick is removed from listFriends so it
        // cannot come up again. With 40 friends and a cap of 25 you get 25 distinct friends; with
        // 10 friends you get all 10.
        for (int i = 0; i < c; i++)
        {
            // get a random friend
            Hashtable htFriend = (Hashtable)listFriends[UnityEngine.Random.Range(0, listFriends.Count)];
            newList.Add(htFriend);
            // put it in new list and remove it from old list
            listFriends.Remove(htFriend);
        }

        // Sorted after sampling, so the random pick still shows in name order.
        newList.Sort(new FacebookNameCompare());

        listFriends = newList;

        if (buttonSelectAll != null)
            buttonSelectAll.gameObject.SetActive(true);

        // On first load isSelectAll is false, so this selects every sampled friend. It runs before
        // FirstInit, while listFFECs is still null, so only ids are added and the entries are then
        // built already checked.
        ToggleSelectAll();

        FirstInit();

        textLoading.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets the entry caches and the last page index from the current listFriends, then shows
    /// curPage. It has to follow any replacement of listFriends, or cached pages would keep the old
    /// friends.
    /// </summary>
    public void FirstInit()
    {
        listFFECs = new ArrayList();
        htPages = new Hashtable();
        htPageHeights = new Hashtable();
        maxPages = (listFriends.Count - 1) / maxFriendsPerPage;
        ShowContent(curPage);

    }

    /// <summary>
    /// Hides every entry, then reuses the cached page or builds it, and in both cases scrolls back
    /// to the top. The build path slices by curPage, which is what every caller passes.
    /// </summary>
    public void ShowContent(int numberPage)
    {
        DeactivateAllElements();
        if (htPages.ContainsKey(numberPage))
        {
            // this page was already opened
            ArrayList subList = (ArrayList)htPages[numberPage];
            ActivateElements(subList);
            scrollableArea.ContentLength = SWHelper.SafeFloatCast(htPageHeights[numberPage]);
            StartCoroutine(LoadProfilePictures(subList));
        }
        else
        {
            // this page was never opened, so let's create some content
            baseEntry.gameObject.SetActive(true);
            Vector3 pos = baseEntry.transform.localPosition;
            float fullLength = 0;
            float spriteH = 0;
            float singleEntryHeigth = 0;

            // The page covers indices start to end - 1 of listFriends; page 2 with 10 per page
            // covers 20 to 29. A short last page simply ends with the list.
            int start = maxFriendsPerPage * curPage;
            int end = start + maxFriendsPerPage; ;

            ArrayList curFriendsList = new ArrayList();


            int i = 0;
            foreach (Hashtable htFriend in listFriends)
            {
                if (i >= start && i < end)
                {
                    FacebookFriendElementController cur = Instantiate(baseEntry) as FacebookFriendElementController;
                    cur.gameObject.transform.parent = baseEntry.gameObject.transform.parent;
                    cur.transform.localScale = baseEntry.transform.localScale;
                    cur.transform.localPosition = pos;
                    cur.inviteWindow = this;
                    cur.checkbox.IsOn = isSelectAll;
                    if (htFriend.ContainsKey("name"))
                    {
                        cur.textName.text = (String)htFriend["name"];
                    }
                    else if (htFriend.ContainsKey("displayName"))
                    {
                        cur.textName.text = (String)htFriend["displayName"];
                    }

                    if (htFriend.ContainsKey("picture"))
                    {
                        Hashtable htPicture = (Hashtable)htFriend["picture"];
                        if (htPicture != null && htPicture.ContainsKey("data"))
                        {
                            Hashtable htData = (Hashtable)htPicture["data"];
                            if (htData.ContainsKey("url"))
                                cur.linkImage = SWHelper.SafeStringCast(htData["url"]);
                        }
                    }
                    else if (htFriend.ContainsKey("profilePic"))
                    {
                        cur.linkImage = (string)htFriend["profilePic"];
                    }

                    if (htFriend.ContainsKey("id"))
                    {
                        cur.facebookId = SWHelper.SafeStringCast(htFriend["id"]);
                    }

                    // The first built entry sets the row height: its background renderer height
                    // times 0.925, divided by the window's world y scale to get local units.
                    if (spriteH == 0)
                    {
                        spriteH = cur.spriteBackground.GetComponent<Renderer>().bounds.size.y * 0.925f / SWHelper.GetWorldScale(this.gameObject).y;
                        singleEntryHeigth = cur.spriteBackground.GetComponent<Renderer>().bounds.size.y * 0.925f / SWHelper.GetWorldScale(this.gameObject).y;
                    }

                    // for languages with too long text
                    float curTextH = cur.textName.GetEstimatedMeshBoundsForString(cur.textName.text).size.y * SWHelper.GetWorldScale(this.gameObject).y;

                    // A name taller than the background shrinks the entry vertically by the ratio
                    // of the two. Text 2 units tall on a 1.5-unit background gives a y scale of
                    // 0.75.
                    if (curTextH > cur.spriteBackground.GetComponent<Renderer>().bounds.size.y)
                        cur.transform.localScale = new Vector3(cur.transform.localScale.x, cur.spriteBackground.GetComponent<Renderer>().bounds.size.y / curTextH, cur.transform.localPosition.z);

                    fullLength += singleEntryHeigth;
                    pos += new Vector3(0.0f, -spriteH, 0.0f);
                    curFriendsList.Add(cur);
                    listFFECs.Add(cur);
                }
                ++i;
            }

            htPages.Add(curPage, curFriendsList);
            // The scroll length is the summed row heights minus the template's y, one row height
            // and 1.2. Ten rows of 2 with the template at y 3 give 20 - 3 - 2 - 1.2 = 13.8.
            scrollableArea.ContentLength = fullLength - baseEntry.transform.localPosition.y - singleEntryHeigth - 1.2f;
            // The length is stored so a cached page gets the same scroll range back.
            htPageHeights.Add(curPage, scrollableArea.ContentLength);
            baseEntry.gameObject.SetActive(false);
            StartCoroutine(LoadProfilePictures(curFriendsList));
        }
        scrollableArea.contentContainer.transform.localPosition = new Vector3(scrollableArea.contentContainer.transform.localPosition.x, 0.0f, scrollableArea.contentContainer.transform.localPosition.z);
    }

    private void DeactivateAllElements()
    {
        if (listFFECs != null)
            foreach (FacebookFriendElementController ffe in listFFECs)
                ffe.gameObject.SetActive(false);
    }

    private void ActivateElements(ArrayList list)
    {
        foreach (FacebookFriendElementController ffec in list)
            ffec.gameObject.SetActive(true);
    }

    /// <summary>
    /// Downloads pictures one after another, each yield waiting for its request. Entries without a
    /// link, or with a sprite already made, are skipped, so a revisited page downloads nothing
    /// again.
    /// </summary>
    private IEnumerator LoadProfilePictures(ArrayList list)
    {
        foreach (FacebookFriendElementController ffec in list)
        {
            if (ffec.linkImage != null)
            {
                if (ffec.spriteImage == null)
                {
                    WWW www = new WWW(ffec.linkImage);
                    yield return www;

                    // The anchor at half the texture's width and height centers the picture on the
                    // placeholder; z -0.1 puts it just in front.
                    GameObject go = tk2dSprite.CreateFromTexture<tk2dSprite>(
                        www.texture, tk2dSpriteCollectionSize.Explicit(10.0f, 640.0f), new Rect(0.0f, 0.0f, www.texture.width, www.texture.height), new UnityEngine.Vector2(0.5f * www.texture.width, 0.5f * www.texture.height));
                    go.transform.parent = ffec.goImagePlaceHolder.transform;
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = new Vector3(0f, 0f, -0.1f);
                    ffec.spriteImage = go.GetComponent<tk2dSprite>(); ;

                    www.Dispose();
                }
            }
        }
        yield break;
    }

    /// <summary>
    /// The invite button shows only when something is chosen, and #count# in its label takes the
    /// number of ids, such as 3.
    /// </summary>
    private void UpdateInviteButton()
    {
        if (inviteList.Count > 0)
        {
            buttonInvite.gameObject.SetActive(true);
            textInvite.text = SWHelper.GetLocalizedPlaceholderExchangedString("Invite #count# friends", new Hashtable() { { "#count#", inviteList.Count } });
        }
        else
        {
            buttonInvite.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors one checkbox into inviteList. It adds or removes only on a real change, so repeating
    /// the same state leaves the list as it is.
    /// </summary>
    public void ListElementToogled(string fbId, bool isOn)
    {
        if (inviteList.Contains(fbId) && !isOn)
            inviteList.Remove(fbId);
        else if (!inviteList.Contains(fbId) && isOn)
            inviteList.Add(fbId);

        UpdateInviteButton();
    }

    /// <summary>
    /// Always clears inviteList first. Selecting adds the id of every friend in listFriends,
    /// including pages not built yet, and checks every built entry; unselecting unchecks them all.
    /// The label names the action the next press will take.
    /// </summary>
    private void ToggleSelectAll()
    {
        inviteList.Clear();
        if (isSelectAll)
        {
            if (listFFECs != null)
            {
                foreach (FacebookFriendElementController ffec in listFFECs)
                {
                    ffec.checkbox.IsOn = false;
                }
            }
            textSelectAll.text = SWHelper.GetLocalizedString("Select All");
        }
        else
        {
            foreach (System.Collections.Hashtable htFriend in listFriends)
            {
                if (htFriend.ContainsKey("id"))
                {
                    string id = (string)htFriend["id"];
                    if (id != null)
                        inviteList.Add(id);
                }
            }
            if (listFFECs != null)
            {
                foreach (FacebookFriendElementController ffec in listFFECs)
                {
                    ffec.checkbox.IsOn = true;
                }
            }
            textSelectAll.text = SWHelper.GetLocalizedString("Unselect All");
        }
        isSelectAll = !isSelectAll;
        UpdateInviteButton();
    }

    #region button callbacks
    private void ButtonCallbackClose()
    {
        // Emptied so that OnPopOutFinished sends no invites after a cancel.
        inviteList.Clear();
        popOut();
    }

    private void ButtonCallbackNext()
    {
        // Next wraps from the last page to 0, and Previous wraps from 0 to maxPages; with pages 0
        // to 2, Next cycles 0, 1, 2, 0.
        if (curPage < maxPages)
            ++curPage;
        else
            curPage = 0;

        ShowContent(curPage);
    }

    private void ButtonCallbackPrevious()
    {
        if (curPage == 0)
            curPage = maxPages;
        else
            --curPage;

        ShowContent(curPage);
    }

    private void ButtonCallbackInvite()
    {
        // Sending is left to OnPopOutFinished, which receives the list as it is now.
        popOut();
    }

    void ButtonInviteNative()
    {
        // Passes fixed, unlocalized strings to the native share call.
        SWNativePlugin.ShareText("Nosferatu Twilight Runner", "Let's play this superb game!", "Share!");
    }

    void ButtonInviteFacebookFriendsNative()
    {
        // Calls the Facebook invite without a list, so the checked entries are not used.
        FacebookController.current.InviteFriendsFB2_0();
    }

    void Tab1Callback()
    {
        // Shows the invite list and invite rewards and hides both referral panels.
        goInviteList.SetActive(true);
        goInviteRewards.SetActive(true);
        goReferralInfo.SetActive(false);
        goReferralRewards.SetActive(false);
    }

    void Tab2Callback()
    {
        // Referral info replaces the invite list only for a linked account. The referral rewards
        // always show, and ShowReward builds them only on the first visit.
        if (SWUserData.shared.HasRegisteredFacebookWithGameSparks)
        {
            goInviteList.SetActive(false);
            goReferralInfo.SetActive(true);
        }
        goReferralRewards.SetActive(true);
        goInviteRewards.SetActive(false);

        ShowReward();
    }
    #endregion

    /// <summary>
    /// No longer used -- left here.
    /// </summary>
    [Obsolete("This method is oboslete!")]
    private void SendInvites()
    {
        foreach (FacebookFriendElementController ffec in listFFECs)
        {
            if (ffec.checkbox.IsOn)
            {
                inviteList.Add(ffec.facebookId);
            }
        }

        if (inviteList.Count == 0)
            inviteList = null;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // The sprite collection behind each downloaded picture is destroyed through its game
        // object together with the window.
        if (listFFECs != null && listFFECs.Count > 0)
        {
            foreach (FacebookFriendElementController ffec in listFFECs)
            {
                if (ffec.spriteImage != null)
                    Destroy(ffec.spriteImage.Collection.gameObject);
            }
        }
    }
}
