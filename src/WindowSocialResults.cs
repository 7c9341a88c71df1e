/*
 * Builds a weekly leaderboard window by cloning a template row for each entry table. InitContent
 * lays out the first three rows, and extends that to six when the current user is among them.
 * Otherwise it places a divider and shows the user's row with its neighbours. Rows without a fixed
 * portrait are gathered in listProfilesWithPic, and a coroutine then loads their pictures one at a
 * time through a shared texture cache. OnDestroy disposes an unfinished download and destroys the
 * sprite collections made for the pictures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

public class WindowSocialResults : Window
{
    #region Members
    public LeaderboardElementController baseLeaderboardElement;
    public tk2dTextMesh tmHeadline;
    public tk2dTextMesh tmDivider;

    /// <summary>
    /// Rows whose picture comes from a URL. InitContent fills it, the loader coroutine reads it,
    /// and OnDestroy uses it to clean up. It is created once and reused if InitContent runs again.
    /// </summary>
    private ArrayList listProfilesWithPic;
    /// <summary>
    /// Holds the download in flight so OnDestroy can dispose it if the window closes mid-download.
    /// It is reset to null after each image.
    /// </summary>
    private WWW wwwSocial;
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        tmHeadline.text = Lang.GetText(SWGM.constants.LocDefault, "Last Week's Results", "Last Week's Results");
    }
    #endregion

    #region Init
    public void InitContent(ArrayList listLeaderboard)
    {
        baseLeaderboardElement.gameObject.SetActive(true);
        if (listProfilesWithPic == null)
        {
            listProfilesWithPic = new ArrayList();
        }

        int rank = 1;
        Vector3 curPos = baseLeaderboardElement.transform.localPosition;
        float scrollHeight = 0f;
        float elementSize = 0f;
        bool isSelfInTopSix = false;

        int maxTopCount = 3;
        // The bound is reread on each pass. When the user is matched in the first three rows,
        // maxTopCount becomes 6, so up to six rows are shown. Indices past the end of the list are
        // skipped.
        for (int i = 0; i < maxTopCount; i++)
        {
            if (i < listLeaderboard.Count)
            {
                Hashtable htData = (Hashtable)listLeaderboard[i];
                bool hasPortrait = false;

                LeaderboardElementController clone = Instantiate(baseLeaderboardElement) as LeaderboardElementController;
                clone.gameObject.transform.parent = baseLeaderboardElement.gameObject.transform.parent;
                clone.transform.localScale = baseLeaderboardElement.transform.localScale;
                clone.transform.localPosition = curPos;
                
                // A 'portrait' entry uses a fixed sprite and its 'name' field. Other entries use
                // 'userName' and may get a downloaded picture.
                if (htData.ContainsKey("portrait"))
                {
                    hasPortrait = true;

                    clone.spriteFakePortrait.SetSprite(SWHelper.SafeStringCast(htData["portrait"]));
                    clone.goDefaultProfile.SetActive(false);
                }
                else
                {
                    clone.spriteFakePortrait.gameObject.SetActive(false);
                }
                clone.textName.text = hasPortrait ? SWHelper.SafeStringCast(htData["name"]) : (string)htData["userName"];
                clone.textRank.text = "" + rank;
                clone.textScore.text = htData["score"] + " " + Lang.GetText(SWGM.constants.LocDefault, "Score", "Score");
                clone.userId = (string)htData["userId"];

                if (i < 3)
                {
                    // Gold, silver and bronze crowns go to the first three ranks. Rows four to six
                    // appear only in the extended case, and they hide the icon.
                    clone.iconRank.SetSprite(i == 0 ? "krone_gold" : (i == 1 ? "krone_silber" : "krone_bronze"));
                }
                else
                {
                    clone.iconRank.gameObject.SetActive(false);
                }
                
                // init slicedsprite
                tk2dSlicedSprite slicedSprite = clone.GetComponent<tk2dSlicedSprite>();
                // prefab dimension was adjusted to height of a sprite initially
                if (elementSize == 0f)
                {
                    // Measured once, on the first row: the renderer height divided by world scale
                    // gives the height in local units, which is then used as the row spacing.
                    // Example: bounds 1.2 at lossy scale 0.5 gives 2.4.
                    elementSize = slicedSprite.GetComponent<Renderer>().bounds.size.y / slicedSprite.transform.lossyScale.y;
                }
                scrollHeight += elementSize;
                curPos += new Vector3(0f, -elementSize, 0f);
                rank++;

                // Add self to top list if self is in list
                if (!hasPortrait && SWUserData.shared.userId.Equals(clone.userId))
                {
                    clone.SetIsSelf();
                    clone.textRank.transform.localScale *= 1.1f;
                    isSelfInTopSix = true;
                    maxTopCount = 6;
                    clone.linkProfile = SWUserData.shared.FacebookProfileImageUrl;
                }
                else if (!hasPortrait)
                {
                    Hashtable htFriend = SWUserData.shared.GetGameFriendData(clone.userId);
                    if (htFriend != null && htFriend.ContainsKey("profilePic"))
                    {
                        clone.linkProfile = SWHelper.SafeStringCast(htFriend["profilePic"]);
                    }
                }

                if (!hasPortrait)
                {
                    listProfilesWithPic.Add(clone);
                }
            }
        }

        // Add self to list, if inside top 3, Show next and before-last on the list
        if (isSelfInTopSix)
        {
            tmDivider.gameObject.SetActive(false);
        }
        else
        {
            // The divider sits 0.675 row heights above the next free slot, and the rows below it
            // start one row lower. Example with row height e after three rows from base: the
            // divider lands at base − 2.325e and the next row at base − 3.325e.
            curPos += new Vector3(0, elementSize * 0.675f, 0f);
            tmDivider.transform.localPosition = curPos;
            curPos += new Vector3(0f, -elementSize * 1f, 0f);

            // A linear search gives the user's 1-based rank. When the user is absent, the divider
            // is hidden and no extra rows are added.
            int selfRank = 1;
            bool isSelfInList = false;
            foreach (Hashtable htData in listLeaderboard)
            {
                if (SWUserData.shared.userId.Equals((string)htData["userId"]))
                {
                    isSelfInList = true;
                    break;
                }
                selfRank++;
            }

            if (isSelfInList)
            {
                // Shows the row before the user, the user and the row after, never starting above
                // rank 4 and never running past the end of the list. Example: rank 10 of 20 gives
                // indices 8 to 10 (ranks 9 to 11), rank 4 gives indices 3 and 4, and rank 20 of 20
                // gives indices 18 and 19.
                int start = Mathf.Max(selfRank - 1, 4) - 1;
                int end = Mathf.Min(listLeaderboard.Count + 1, selfRank + 2) - 1;
                rank = start + 1;

                for (int i = start; i < end; i++)
                {
                    Hashtable htData = (Hashtable)listLeaderboard[i];
                    bool hasPortrait = false;

                    LeaderboardElementController clone = Instantiate(baseLeaderboardElement) as LeaderboardElementController;
                    clone.gameObject.transform.parent = baseLeaderboardElement.gameObject.transform.parent;
                    clone.transform.localScale = baseLeaderboardElement.transform.localScale;
                    clone.transform.localPosition = curPos;

                    if (htData.ContainsKey("portrait"))
                    {
                        hasPortrait = true;

                        clone.spriteFakePortrait.SetSprite(SWHelper.SafeStringCast(htData["portrait"]));
                        clone.goDefaultProfile.SetActive(false);
                    }
                    else
                    {
                        clone.spriteFakePortrait.gameObject.SetActive(false);
                    }
                    clone.textName.text = hasPortrait ? SWHelper.SafeStringCast(htData["name"]) : (string)htData["userName"];
                    clone.textRank.text = "" + rank;
                    clone.textScore.text = htData["score"] + " " + Lang.GetText(SWGM.constants.LocDefault, "Score", "Score");
                    clone.userId = (string)htData["userId"];
                    clone.iconRank.gameObject.SetActive(false);
                    scrollHeight += elementSize;
                    curPos += new Vector3(0f, -elementSize, 0f);
                    rank++;

                    // Same self and friend picture handling as in the top section, except that the
                    // top section is not widened.
                    if (!hasPortrait && SWUserData.shared.userId.Equals(clone.userId))
                    {
                        clone.SetIsSelf();
                        clone.textRank.transform.localScale *= 1.1f;
                        clone.linkProfile = SWUserData.shared.FacebookProfileImageUrl;
                    }
                    else if (!hasPortrait)
                    {
                        Hashtable htFriend = SWUserData.shared.GetGameFriendData(clone.userId);
                        if (htFriend != null && htFriend.ContainsKey("profilePic"))
                        {
                            clone.linkProfile = SWHelper.SafeStringCast(htFriend["profilePic"]);
                        }
                    }

                    if (!hasPortrait)
                    {
                        listProfilesWithPic.Add(clone);
                    }
                }
            }
            else
            {
                tmDivider.gameObject.SetActive(false);
            }
        }
        baseLeaderboardElement.gameObject.SetActive(false);

        // Load Profile Pictures
        StartCoroutine(LoadProfilePictures(listProfilesWithPic));
    }
    #endregion

    #region Event Buttons
    private void ButtonOkPressed()
    {
        popOut();
    }
    #endregion

    #region Profile Picture
    /// <summary>
    /// Loads pictures one after another. Each row with a link and no sprite yet takes its texture
    /// from the ResourceHolder temporary cache, keyed by URL. On a cache miss it downloads the
    /// texture and stores it there. The row then gets a tk2d sprite built from the whole texture
    /// with a centred anchor. Rows that already have a sprite are skipped, so a second run does not
    /// duplicate images.
    /// </summary>
    IEnumerator LoadProfilePictures(ArrayList list)
    {
        ResourceHolder resHolder = ResourceHolder.sharedHolder;
        foreach (LeaderboardElementController lec in list)
        {
            if (!string.IsNullOrEmpty(lec.linkProfile) && lec.spriteProfile == null)
            {
                Debug.Log("Load:" + lec.linkProfile);
                Texture tex = resHolder.GetTextureFromTemporaryContainer(lec.linkProfile);
                if (tex == null)
                {
                    wwwSocial = new WWW(lec.linkProfile);
                    yield return wwwSocial;
                    tex = wwwSocial.texture;
                    resHolder.AddTextureToTemporaryContainer(tex, lec.linkProfile);
                }

                GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex, tk2dSpriteCollectionSize.Explicit(10f, 640f),
                            new Rect(0f, 0f, tex.width, tex.height), new Vector2(tex.width * 0.5f, tex.height * 0.5f));
                // The picture is parented under the row's profile holder at z −0.1, in front of
                // the frame, and the default picture is hidden.
                go.transform.parent = lec.trProfileParent;
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = new Vector3(0f, 0f, -0.1f);

                lec.spriteProfile = go.GetComponent<tk2dSprite>();
                lec.goDefaultProfile.SetActive(false);

                // Only set after a download; a cached texture leaves it null.
                if (wwwSocial != null)
                {
                    wwwSocial.Dispose();
                    wwwSocial = null;
                }
            }
        }
    }
    #endregion
    
    #region OnDestroy
    public override void OnDestroy()
    {
        base.OnDestroy();

        // Only an unfinished request is disposed here, because finished ones were already released
        // by the loader.
        if (wwwSocial != null && !wwwSocial.isDone)
        {
            wwwSocial.Dispose();
        }

        if (listProfilesWithPic != null && listProfilesWithPic.Count > 0)
        {
            foreach (LeaderboardElementController clone in listProfilesWithPic)
            {
                // Destroys the collection object behind each loaded picture's sprite, skipping
                // rows whose picture never loaded.
                if (clone.spriteProfile != null && clone.spriteProfile.Collection != null)
                {
                    Destroy(clone.spriteProfile.Collection.gameObject);
                }
            }
        }
    }
    #endregion
}
