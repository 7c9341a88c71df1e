/*
 * Builds the scrollable leaderboard by cloning a template row for each entry, stacking rows
 * downward and inserting an optional "free hearts" banner and a suggested-friend row at configured
 * slots. InitContent uses the fake leaderboard when one exists, otherwise the social one, and does
 * nothing until ResetContentInitialized clears its flag. ShowUserEntry instead shows only the
 * player's own row. Both first call ClearContent, which stops picture loading and destroys old
 * clones, then pass rows with a profile link to LoadProfilePictures, which fetches textures one at
 * a time through a shared cache; OnDestroy frees the sprite collections made for them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LeaderboardController : MonoBehaviour
{
    public tk2dTextMesh textHeadlineLeaderboards;
    /// <summary>
    /// Template row: kept inactive, switched on only while being cloned so copies start active, and
    /// skipped by ClearContent.
    /// </summary>
    public LeaderboardElementController baseElement;
    /// <summary>
    /// A single scene row reused for the suggested friend; it is moved into place rather than
    /// cloned, and ClearContent also skips it.
    /// </summary>
    public LeaderboardElementController randomFriendElement;
    public tk2dUIScrollableArea scrollableArea;
    public FacebookBadgeController facebookBadgeController;
    public GameObject goEngagementHearts;

    ResourceHolder resHolder;
    /// <summary>
    /// Rows whose pictures are to be loaded; emptied by ClearContent, and read by OnDestroy to free
    /// the picture sprite collections.
    /// </summary>
    ArrayList listProfilesWithPic;
    /// <summary>
    /// Makes InitContent a no-op until ResetContentInitialized is called.
    /// </summary>
    bool contentInitialized = false;
    /// <summary>
    /// The download in flight, kept in a field so ClearContent and OnDestroy can dispose it while
    /// the coroutine waits on it.
    /// </summary>
    WWW www;

    void Start()
    {
        textHeadlineLeaderboards.text = SWHelper.GetLocalizedString("Leaderboards");
    }

    /// <summary>
    /// Replaces the list with one row for the local player at the template's position, without rank
    /// or buttons, and queues its Facebook picture.
    /// </summary>
    public void ShowUserEntry()
    {
        // The template must be active while cloned so the copy starts active; it is hidden again
        // at the end.
        baseElement.gameObject.SetActive(true);

        ClearContent();

        LeaderboardElementController entry = (LeaderboardElementController)Object.Instantiate(baseElement);
        entry.gameObject.transform.parent = baseElement.gameObject.transform.parent;
        entry.transform.localScale = baseElement.transform.localScale;
        entry.transform.localPosition = baseElement.transform.localPosition;
        entry.textName.text = SWUserData.shared.DisplayName;
        entry.textRank.text = string.Empty;
        entry.textScore.text = SWHelper.GetScoreFormat(SWUserData.shared.Highscore);
        entry.ButtonSendHeart.gameObject.SetActive(false);
        entry.ButtonShowDetails.gameObject.SetActive(false);
        entry.goTimerHearts.SetActive(false);
        entry.linkProfile = SWUserData.shared.FacebookProfileImageUrl;
        // Marks the row as the player's own.
        entry.SetIsSelf();
        if (entry.spriteFakePortrait != null) {
            entry.spriteFakePortrait.gameObject.SetActive(false);
        }
        if (listProfilesWithPic == null) {
            listProfilesWithPic = new ArrayList();
        }
        listProfilesWithPic.Add(entry);

        baseElement.gameObject.SetActive(false);

        // The row is queued even when the image URL is empty; LoadProfilePictures skips empty
        // links.
        StartCoroutine(LoadProfilePictures(listProfilesWithPic));
    }

    public void ResetContentInitialized()
    {
        contentInitialized = false;
    }

    /// <summary>
    /// Rows are laid out top-down from the template's position: basePosition moves down by one row
    /// height per entry, and height sums all rows for the scroll area. indexPos counts slots and is
    /// compared with the "indexPos" values in the engagement-hearts and random-friend data to place
    /// those extras. Example with banner at 2 and friend at 3: rank 1, rank 2, banner, friend, rank
    /// 3.
    /// </summary>
    public void InitContent()
    {
        if (contentInitialized)
            return;

        baseElement.gameObject.SetActive(true);

        ClearContent();

        // rank counts only leaderboard rows, while indexPos also advances for the banner, so the
        // two differ by one after it.
        int rank = 1;
        Vector3 basePosition = baseElement.transform.localPosition;
        float height = 0f;
        float elementHeight = 0f;
        float backgroundHeight = 0f;
        // scaleFactor stays 1, so measured heights are used as they are.
        float scaleFactor = 1f;
        if (goEngagementHearts != null) {
                goEngagementHearts.SetActive(false);
        }
        int indexPos = 0;
        // Records whether the banner found its slot; if not, it is appended after the last row.
        bool posTakenForEngagementHearts = false;
        Hashtable dataEngagementHearts = SWUserData.shared.engagementHeartsData;
        Hashtable randomFriendProposal = SWUserData.shared.randomFriendProposal;
        // The row is hidden only when there is no proposal id; with an id it stays active and is
        // moved below once its indexPos is reached.
        if (randomFriendProposal == null || !randomFriendProposal.ContainsKey("id")) {
            randomFriendElement.gameObject.SetActive(false);
        }
        // A non-null fake leaderboard wins, and this branch returns early, so the social
        // leaderboard is then not shown.
        if (SWUserData.shared.listFakeLeaderboard != null) {
            foreach (Hashtable data in SWUserData.shared.listFakeLeaderboard) {
                // The banner is placed before the entry at the matching slot, a quarter of its
                // height above the current row position, and the rows below move down by its full
                // height.
                if (dataEngagementHearts != null && dataEngagementHearts.ContainsKey("indexPos")
                    && SWHelper.SafeIntCast(dataEngagementHearts["indexPos"]) == indexPos) {
                    // indexPos and the taken flag change only when the banner object exists;
                    // without it no slot is used up.
                    if (goEngagementHearts != null) {
                        goEngagementHearts.SetActive(true);
                        goEngagementHearts.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Get free hearts!");
                        tk2dSlicedSprite engSprite = goEngagementHearts.GetComponentInChildren<tk2dSlicedSprite>();
                        float checkHeight = engSprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                        goEngagementHearts.transform.localPosition = new Vector3(basePosition.x, basePosition.y + checkHeight * 0.25f, basePosition.z);
                        height += checkHeight;
                        basePosition += new Vector3(0, -checkHeight, 0);
                        posTakenForEngagementHearts = true;
                        indexPos++;
                    }
                }
                // The friend row does not advance indexPos, so it shares the slot of the entry
                // that follows and pushes that entry one row down.
                if (randomFriendProposal != null && randomFriendProposal.ContainsKey("id")
                    && randomFriendProposal.ContainsKey("indexPos")
                    && SWHelper.SafeIntCast(randomFriendProposal["indexPos"]) == indexPos) {
                    randomFriendElement.transform.localPosition = basePosition;
                    randomFriendElement.textScore.text = SWHelper.GetLocalizedString("Invite your friend!");
                    randomFriendElement.userId = SWHelper.SafeStringCast(randomFriendProposal["id"]);
                    if (randomFriendProposal.ContainsKey("name")) {
                        randomFriendElement.textName.text = SWHelper.SafeStringCast(randomFriendProposal["name"]);
                    }
                    if (randomFriendProposal.ContainsKey("picture")) {
                        // Expects the nested picture, data, url shape; a value there that is not a
                        // Hashtable throws on the cast.
                        Hashtable picture = (Hashtable)randomFriendProposal["picture"];
                        if (picture != null && picture.ContainsKey("data")) {
                            Hashtable pictureData = (Hashtable)picture["data"];
                            if (pictureData.ContainsKey("url")) {
                                randomFriendElement.linkProfile = SWHelper.SafeStringCast(pictureData["url"]);
                            }
                        }
                    } else if (data.ContainsKey("profilePic")) {
                        randomFriendElement.linkProfile = (string)data["profilePic"];
                    }
                    // Created here because ClearContent only empties an existing list and never
                    // creates one.
                    if (listProfilesWithPic == null) {
                        listProfilesWithPic = new ArrayList();
                    }
                    listProfilesWithPic.Add(randomFriendElement);
                    // The reward is shown only when the proposal carries a "reward" entry;
                    // otherwise the reward child is hidden.
                    RewardElementController rewardController = randomFriendElement.GetComponentInChildren<RewardElementController>();
                    if (rewardController != null) {
                        if (randomFriendProposal.ContainsKey("reward")) {
                            rewardController.SetReward((Hashtable)randomFriendProposal["reward"]);
                        } else {
                            rewardController.gameObject.SetActive(false);
                        }
                    }
                    tk2dSlicedSprite bg = randomFriendElement.GetComponent<tk2dSlicedSprite>();
                    // Row height is measured once, from the first rendered background, and reused
                    // for every later row; backgroundHeight and elementHeight always get the same
                    // value.
                    if (backgroundHeight == 0) {
                        backgroundHeight = bg.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                        elementHeight = bg.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                    }
                    height += elementHeight;
                    basePosition += new Vector3(0, -backgroundHeight, 0);
                }

                LeaderboardElementController entry = (LeaderboardElementController)Object.Instantiate(baseElement);
                entry.gameObject.transform.parent = baseElement.gameObject.transform.parent;
                entry.transform.localScale = baseElement.transform.localScale;
                entry.transform.localPosition = basePosition;
                // Fake entries are keyed by "id" and "name", unlike social entries, which use
                // "userId" and "userName".
                entry.textRank.text = rank + ".";
                entry.textScore.text = SWHelper.GetScoreFormat(SWHelper.SafeLongCast(data["score"]));
                entry.userId = (string)data["id"];
                // A "portrait" key replaces the default profile image with a named atlas sprite
                // instead of a downloaded picture.
                if (data.ContainsKey("portrait")) {
                    entry.goDefaultProfile.SetActive(false);
                    entry.spriteFakePortrait.gameObject.SetActive(true);
                    entry.spriteFakePortrait.SetSprite(SWHelper.SafeStringCast(data["portrait"]));
                } else if (entry.spriteFakePortrait != null) {
                    entry.spriteFakePortrait.gameObject.SetActive(false);
                }
                string name = SWHelper.SafeStringCast(data["name"]);
                // The Facebook post button stays only on a nameless entry whose id is the
                // player's; that entry takes DisplayName, self styling and the Facebook picture,
                // and every other entry loses the button.
                if (string.IsNullOrEmpty(name)) {
                    if (SWUserData.shared.userId.Equals(entry.userId)) {
                        name = SWUserData.shared.DisplayName;
                        entry.SetIsSelf();
                        // The rank text is enlarged by 10% on the player's row.
                        entry.textRank.transform.localScale *= 1.1f;
                        if (SWUserData.shared.FacebookProfileImageUrl != null) {
                            entry.linkProfile = SWUserData.shared.FacebookProfileImageUrl;
                            if (listProfilesWithPic == null) {
                                listProfilesWithPic = new ArrayList();
                            }
                            listProfilesWithPic.Add(entry);
                        }
                    }
                    else {
                        entry.ButtonFacebookPost.gameObject.SetActive(false);
                    }
                } else {
                    entry.ButtonFacebookPost.gameObject.SetActive(false);
                }
                entry.textName.text = name;
                entry.ButtonSendHeart.gameObject.SetActive(false);
                entry.ButtonShowDetails.gameObject.SetActive(false);
                entry.goTimerHearts.SetActive(false);
                tk2dSlicedSprite s = entry.GetComponent<tk2dSlicedSprite>();
                if (backgroundHeight == 0) {
                    backgroundHeight = s.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                    elementHeight = s.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                }
                height += elementHeight;
                basePosition += new Vector3(0, -backgroundHeight, 0);
                ++rank;
                ++indexPos;
            }
            // Runs when no slot matched the banner's indexPos (for example an index past the list,
            // or no indexPos key), putting the banner after the last row.
            if (!posTakenForEngagementHearts && dataEngagementHearts != null) {
                    if (goEngagementHearts != null) {
                        goEngagementHearts.SetActive(true);
                        goEngagementHearts.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Get free hearts!");
                        tk2dSlicedSprite engSprite = goEngagementHearts.GetComponentInChildren<tk2dSlicedSprite>();
                        float checkHeight = engSprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                        goEngagementHearts.transform.localPosition = new Vector3(basePosition.x, basePosition.y + checkHeight * 0.25f, basePosition.z);
                        height += checkHeight;
                        basePosition += new Vector3(0, -checkHeight, 0);
                    }
            }

            contentInitialized = true;
            // Scroll length is the summed heights minus the template's starting y, one row height
            // and a fixed 5.35; for example ten rows of height 2 starting at y -1 give 20 + 1 - 2
            // - 5.35 = 13.65.
            scrollableArea.ContentLength = height - baseElement.transform.localPosition.y - elementHeight - 5.35f;
            baseElement.gameObject.SetActive(false);
            if (listProfilesWithPic != null
                && listProfilesWithPic.Count > 0) {
                StartCoroutine(LoadProfilePictures(listProfilesWithPic));
            }
            // The container's y is reset to 0 so a rebuilt list does not keep the previous scroll
            // offset.
            scrollableArea.contentContainer.transform.localPosition = new Vector3(scrollableArea.contentContainer.transform.localPosition.x, 0f, scrollableArea.contentContainer.transform.localPosition.z);
            return;
        }
        if (listProfilesWithPic == null) {
            listProfilesWithPic = new ArrayList();
        }
        // A null social leaderboard gives an empty loop, leaving at most the banner.
        foreach (Hashtable item in SWUserData.shared.listSocialLeaderboard ?? new ArrayList()) {
            // Same banner and suggested-friend placement as in the fake-leaderboard branch above.
            if (dataEngagementHearts != null && dataEngagementHearts.ContainsKey("indexPos")
                && SWHelper.SafeIntCast(dataEngagementHearts["indexPos"]) == indexPos) {
                if (goEngagementHearts != null) {
                    goEngagementHearts.SetActive(true);
                    goEngagementHearts.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Get free hearts!");
                    tk2dSlicedSprite engSprite = goEngagementHearts.GetComponentInChildren<tk2dSlicedSprite>();
                    float checkHeight = engSprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                    goEngagementHearts.transform.localPosition = new Vector3(basePosition.x, basePosition.y + checkHeight * 0.25f, basePosition.z);
                    height += checkHeight;
                    basePosition += new Vector3(0, -checkHeight, 0);
                    posTakenForEngagementHearts = true;
                    indexPos++;
                }
            }
            if (randomFriendProposal != null && randomFriendProposal.ContainsKey("id")
                && randomFriendProposal.ContainsKey("indexPos")
                && SWHelper.SafeIntCast(randomFriendProposal["indexPos"]) == indexPos) {
                randomFriendElement.transform.localPosition = basePosition;
                randomFriendElement.textScore.text = SWHelper.GetLocalizedString("Invite your friend!");
                randomFriendElement.userId = SWHelper.SafeStringCast(randomFriendProposal["id"]);
                if (randomFriendProposal.ContainsKey("name")) {
                    randomFriendElement.textName.text = SWHelper.SafeStringCast(randomFriendProposal["name"]);
                }
                if (randomFriendProposal.ContainsKey("picture")) {
                    Hashtable picture = (Hashtable)randomFriendProposal["picture"];
                    if (picture != null && picture.ContainsKey("data")) {
                        Hashtable pictureData = (Hashtable)picture["data"];
                        if (pictureData.ContainsKey("url")) {
                            randomFriendElement.linkProfile = SWHelper.SafeStringCast(pictureData["url"]);
                        }
                    }
                } else if (randomFriendProposal.ContainsKey("profilePic")) {
                    randomFriendElement.linkProfile = (string)item["profilePic"];
                }
                listProfilesWithPic.Add(randomFriendElement);
                RewardElementController rewardController = randomFriendElement.GetComponentInChildren<RewardElementController>();
                if (rewardController != null) {
                    if (randomFriendProposal.ContainsKey("reward")) {
                        rewardController.SetReward((Hashtable)randomFriendProposal["reward"]);
                    } else {
                        rewardController.gameObject.SetActive(false);
                    }
                }
                tk2dSlicedSprite bg = randomFriendElement.GetComponent<tk2dSlicedSprite>();
                if (backgroundHeight == 0) {
                    backgroundHeight = bg.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                    elementHeight = bg.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                }
                height += elementHeight;
                basePosition += new Vector3(0, -backgroundHeight, 0);
            }

            LeaderboardElementController entry = (LeaderboardElementController)Object.Instantiate(baseElement);
            entry.gameObject.transform.parent = baseElement.gameObject.transform.parent;
            entry.transform.localScale = baseElement.transform.localScale;
            entry.transform.localPosition = basePosition;
            entry.textRank.text = rank + ".";
            entry.textScore.text = SWHelper.GetScoreFormat(SWHelper.SafeLongCast(item["score"]));
            // Social entries are keyed by "userId" and "userName".
            entry.userId = (string)item["userId"];
            string entryName = null;
            // Portrait entries count as non-friends: they take the item's name and hide the heart,
            // details and post buttons.
            if (item.ContainsKey("portrait")) {
                entry.goDefaultProfile.SetActive(false);
                entry.spriteFakePortrait.gameObject.SetActive(true);
                entry.spriteFakePortrait.SetSprite(SWHelper.SafeStringCast(item["portrait"]));
                entryName = SWHelper.SafeStringCast(item["name"]);
                entry.ButtonSendHeart.gameObject.SetActive(false);
                entry.ButtonShowDetails.gameObject.SetActive(false);
                entry.ButtonFacebookPost.gameObject.SetActive(false);
            } else {
                if (entry.spriteFakePortrait != null) {
                    entry.spriteFakePortrait.gameObject.SetActive(false);
                }
                // The name comes from the item's userName, then from DisplayName if the id is the
                // player's, then from the game-friend record's displayName; the picture link comes
                // only from that record's profilePic.
                Hashtable gameFriendData = SWUserData.shared.GetGameFriendData(entry.userId);
                entryName = SWHelper.SafeStringCast(item["userName"]);
                if (string.IsNullOrEmpty(entryName)) {
                    if (SWUserData.shared.userId.Equals(entry.userId)) {
                        entryName = SWUserData.shared.DisplayName;
                    } else if (gameFriendData != null) {
                        entryName = SWHelper.SafeStringCast(gameFriendData["displayName"]);
                    }
                }
                if (gameFriendData != null && gameFriendData.ContainsKey("profilePic")) {
                    entry.linkProfile = SWHelper.SafeStringCast(gameFriendData["profilePic"]);
                }
            }
            entry.textName.text = entryName;
            // The player's row always takes the Facebook image URL, overriding any friend-data
            // link, even when that URL is null.
            if (SWUserData.shared.userId.Equals(entry.userId)) {
                entry.linkProfile = SWUserData.shared.FacebookProfileImageUrl;
            }
            tk2dSlicedSprite sprite = entry.GetComponent<tk2dSlicedSprite>();
            if (backgroundHeight == 0) {
                backgroundHeight = sprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                elementHeight = sprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
            }
            height += elementHeight;
            basePosition += new Vector3(0, -backgroundHeight, 0);
            ++rank;
            // On the player's row, every button except Facebook post is hidden. Other rows show a
            // gift cooldown, and a heart timer takes precedence over a gift-box timer.
            if (SWUserData.shared.userId.Equals(entry.userId)) {
                entry.SetIsSelf();
                entry.textRank.transform.localScale *= 1.1f;
                entry.ButtonSendHeart.gameObject.SetActive(false);
                entry.ButtonShowDetails.gameObject.SetActive(false);
                entry.goTimerHearts.SetActive(false);
                entry.ButtonFacebookPost.gameObject.SetActive(true);
            } else {
                entry.ButtonFacebookPost.gameObject.SetActive(false);
                if (item.ContainsKey("timeGiftHeart")) {
                    int timeGiftHeart = SWHelper.SafeIntCast(item["timeGiftHeart"]);
                    entry.SetTimerHearts(timeGiftHeart);
                } else if (item.ContainsKey("timeGiftGiftBox")) {
                    int timeGiftGiftBox = SWHelper.SafeIntCast(item["timeGiftGiftBox"]);
                    entry.SetTimerHearts(timeGiftGiftBox);
                } else {
                    entry.goTimerHearts.SetActive(false);
                }
            }
            // Only rows with a non-null link are queued; empty strings are still queued and
            // skipped by the loader.
            if (entry.linkProfile != null) {
                listProfilesWithPic.Add(entry);
            }
            ++indexPos;
        }
        if (!posTakenForEngagementHearts && dataEngagementHearts != null) {
            if (goEngagementHearts != null) {
                goEngagementHearts.SetActive(true);
                goEngagementHearts.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString("Get free hearts!");
                tk2dSlicedSprite engSprite = goEngagementHearts.GetComponentInChildren<tk2dSlicedSprite>();
                float checkHeight = engSprite.GetComponent<Renderer>().bounds.size.y*scaleFactor;
                goEngagementHearts.transform.localPosition = new Vector3(basePosition.x, basePosition.y + checkHeight * 0.25f, basePosition.z);
                height += checkHeight;
                basePosition += new Vector3(0, -checkHeight, 0);
            }
        }

        contentInitialized = true;
        // Same scroll-length formula as in the fake-leaderboard branch.
        scrollableArea.ContentLength = height - baseElement.transform.localPosition.y - elementHeight - 5.35f;
        scrollableArea.contentContainer.transform.localPosition = new Vector3(scrollableArea.contentContainer.transform.localPosition.x, 0f, scrollableArea.contentContainer.transform.localPosition.z);
        baseElement.gameObject.SetActive(false);

        StartCoroutine(LoadProfilePictures(listProfilesWithPic));
    }

    /// <summary>
    /// Must run before a rebuild: it stops LoadProfilePictures before clearing the list that
    /// coroutine is iterating, disposes any pending download, and destroys every cloned row under
    /// this object except the template and the suggested-friend row.
    /// </summary>
    void ClearContent()
    {
        StopAllCoroutines();
        if (www != null) {
            www.Dispose();
            www = null;
        }

        LeaderboardElementController[] list =
            transform.GetComponentsInChildren<LeaderboardElementController>();

        foreach (LeaderboardElementController cont in list) {
            if (cont != baseElement && cont != randomFriendElement) {
                // Each row's timers are backed up before the row is destroyed.
                cont.BackupTimers();
                // DestroyImmediate removes the rows at once rather than at the end of the frame,
                // so old rows are gone before the new clones are built.
                DestroyImmediate(cont.gameObject);
            }
        }

        if (listProfilesWithPic != null) {
            listProfilesWithPic.Clear();
        }
    }

    /// <summary>
    /// Loads pictures one after another: a row is skipped when its link is empty or it already has
    /// a profile sprite. Otherwise the texture comes from ResourceHolder's temporary cache, or on a
    /// miss from a download that is then cached under the same URL.
    /// </summary>
    IEnumerator LoadProfilePictures(ArrayList list)
    {
        resHolder = ResourceHolder.sharedHolder;
        
        foreach (LeaderboardElementController lec in list) {
            SWDebug.Log(lec.textName + " - Load:" + lec.linkProfile);
            if (!string.IsNullOrEmpty(lec.linkProfile)
                && lec.spriteProfile == null) {
                Texture texture = resHolder.GetTextureFromTemporaryContainer(lec.linkProfile);
                if (texture == null) {
                    www = new WWW(lec.linkProfile);
                    yield return www;
                    texture = www.texture;
                    resHolder.AddTextureToTemporaryContainer(texture, lec.linkProfile);
                }
                // The sprite is anchored at the texture's centre, then put under the row's profile
                // anchor just in front of it, and the default profile image is hidden.
                GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(
                        texture,
                        tk2dSpriteCollectionSize.Explicit(10, 10*64f),
                        new Rect(0, 0, (float)texture.width, (float)texture.height),
                        new Vector2((float)texture.width*0.5f, (float)texture.height*0.5f)
                    );
                go.transform.parent = lec.trProfileParent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0, 0, -0.1f);
                lec.spriteProfile = go.GetComponent<tk2dSprite>();
                lec.goDefaultProfile.SetActive(false);
                // The field is cleared after disposing so ClearContent or OnDestroy does not
                // dispose this request again.
                if (www != null) {
                    www.Dispose();
                    www = null;
                }
            }
        }
    } 

    /// <summary>
    /// Opens the ask-for-hearts window at the end of the window stack.
    /// </summary>
    void ButtonCallback_GetFreeHearts()
    {
        WindowManager manager = WindowManager.current;
        WindowFriendGiftRequest window = manager.CreateAskForHeartsWindow();
        manager.InsertWindowAtTheEnd(window, WindowPosition.UseWindowLocalPosition);
    }

    /// <summary>
    /// Invites the friend in the tapped row: the row controller is found under the UI item, and its
    /// userId is sent as a one-item list flagged as a suggestion invite.
    /// </summary>
    void ButtonCallback_InviteRandomFriend(tk2dUIItem uiItem)
    {
        LeaderboardElementController controller =
            uiItem.GetComponentInChildren<LeaderboardElementController>();
        if (controller != null) {
            ArrayList userIds = new ArrayList();
            userIds.Add(controller.userId);
            FacebookController.current.inviteSingleFriendOnSuggestion = true;
            FacebookController.current.InviteFriendsFB2_0(userIds);
        }
    }

    /// <summary>
    /// With Facebook registered with GameSparks, shares the social high score along with a
    /// log-event payload; otherwise opens the Facebook login window as a child window.
    /// </summary>
    void ButtonCallback_PostOnFacebook()
    {
        WindowManager manager = WindowManager.current;
        if (SWUserData.shared.HasRegisteredFacebookWithGameSparks) {
            Hashtable logEventRequestData = new Hashtable();
            logEventRequestData.Add("@class", ".LogEventRequest");
            logEventRequestData.Add("eventKey", "EVT_FBSHAREDCB");
            Hashtable additionalData = new Hashtable();
            additionalData.Add("type", "shareScoreFromRankingsview");
            logEventRequestData.Add("data", additionalData);
            Hashtable phData = new Hashtable();
            // The "#score#" placeholder in the localized description is replaced by the social
            // high score.
            phData.Add("#score#", string.Empty + SWUserData.shared.SocialHighscore);
            string message = SWHelper.GetLocalizedPlaceholderExchangedString("facebook_share_score_description", phData);
            FacebookController.current.ShareMessage(
                SWHelper.GetLocalizedString("facebook_share_score_title"),
                message,
                SWGM.constants.URL_facebookSite,
                SWGM.constants.urlFacebookShareResultScorePicture,
                logEventRequestData);
        } else {
            WindowFacebookLogin window = manager.CreateFacebookLoginWindow();
            manager.InsertWindowAsChild(window, WindowPosition.UseWindowLocalPosition);
        }
    }

    /// <summary>
    /// Disposes an unfinished download and destroys the separate collection object behind each
    /// loaded picture sprite, for rows still listed in listProfilesWithPic.
    /// </summary>
    void OnDestroy()
    {
        if (www != null && !www.isDone) {
            www.Dispose();
        }

        if (listProfilesWithPic != null && listProfilesWithPic.Count > 0) {
            foreach (LeaderboardElementController leaderboardElement in listProfilesWithPic) {
                if (leaderboardElement.spriteProfile != null && leaderboardElement.spriteProfile.Collection != null) {
                    Object.Destroy(leaderboardElement.spriteProfile.Collection.gameObject);
                }
            }
        }
    }
}
