/*
 * Shows the results of a finished daily league contest. InitWithData stores the contest table and
 * sets the headline, and OnPopInFinished starts the ShowData coroutine. ShowData walks the
 * participants in rank order: ranks 1 to 3 become animated podium runners whose character, mount
 * and pets are loaded from asset bundles, and later ranks become list rows with preview sprites.
 * Bundle downloads are cached per path in htWWWAssets, unloaded after building and again on
 * destroy. After building, the curtain lifts, the podium runners slide in, and the list rows and
 * profile pictures follow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowDailyLeagueFinishedContest : Window 
{
    public tk2dTextMesh textHeadline;
    public GameObject goScene;
    /// <summary>
    /// Template runner cloned for ranks 1 to 3; its local position and scale are copied to each
    /// clone.
    /// </summary>
    public AnimatedParticipantController baseParticipantController;
    /// <summary>
    /// Template row cloned for rank 4 onward; its parent and local position anchor the list.
    /// </summary>
    public FinishedContestRankingElement baseRankingElement;
    /// <summary>
    /// Covers the scene while ShowData builds the runners and is hidden once building ends.
    /// </summary>
    public GameObject goCurtain;
    public tk2dTextMesh textGettingResult;
    public tk2dUIProgressBar progressBar;
    public tk2dSlicedSprite rankingsBackground;
    
    private WWW wwwAssets;
    /// <summary>
    /// Contest table stored by InitWithData and read by ShowData once the pop-in finishes, so
    /// InitWithData must run before that; ShowData needs a "participants" list in it.
    /// </summary>
    private Hashtable htData;
    /// <summary>
    /// Cache of finished bundle downloads keyed by bundle path; ShowData adds each path once after
    /// its download completes, and both ShowData's end and OnDestroy iterate it to unload.
    /// </summary>
    private Hashtable htWWWAssets = new Hashtable();
    /// <summary>
    /// Parallax controller found under the window when the pop-in ends; ShowData reads its
    /// leftBorder to place the runners before they slide in.
    /// </summary>
    private CustomParallaxController cpxc;

    public override void popIn()
    {
        base.popIn();
        // The scene and the rankings background stay hidden while the window pops in; the scene
        // returns in OnPopInFinished and the background only after the runners have slid in.
        goScene.SetActive(false);
        rankingsBackground.gameObject.SetActive(false);
    }

    public override void OnPopInFinished()
    {
        base.OnPopInFinished();
        goScene.SetActive(true);
        // ShowData reads cpxc.leftBorder directly, so a CustomParallaxController must exist under
        // the window for the results to build.
        cpxc = GetComponentInChildren<CustomParallaxController>();
        if(cpxc != null)
        {
            cpxc.init();
        }
        // The bar restarts at zero and ShowData advances it after each podium runner is built.
        progressBar.Value = 0.0f;
        StartCoroutine(ShowData(htData));
    }

    public void InitWithData(Hashtable contestData)
    {
        // The template row is hidden at once so it does not show before ShowData clones it.
        baseRankingElement.gameObject.SetActive(false);

        if (contestData == null)
        {
            Debug.LogError("Contest Data is null!");
            return;
        }

        htData = contestData;

        // A missing difficulty counts as 0; the value picks both the color prefix and the
        // localized title key, so difficulty 2 reads the key "titleDailyLeageRun2".
        int difficulty = contestData.ContainsKey("difficulty") ? SWHelper.SafeIntCast(contestData["difficulty"]) : 0;
        string color = DailyLeagueFinishedController.GetColorForRunModifier(difficulty);

        this.textHeadline.text = color + SWHelper.GetLocalizedString("titleDailyLeageRun" + difficulty);
        textGettingResult.text = SWHelper.GetLocalizedString("getting Results...");

    }

    IEnumerator ShowData(Hashtable contestData)
    {
        ArrayList top3Runners = new ArrayList();
        ArrayList bottom7Runners = new ArrayList();


        // The loop index, starting at 1, serves as each participant's rank, so the list must
        // arrive in rank order.
        ArrayList participants = (ArrayList)contestData["participants"];
        int index = 1;

        Vector3 curPos = baseParticipantController.transform.localPosition;
        Vector3 curRankingElementPos = baseRankingElement.transform.localPosition;

        // Every podium runner starts at this same point, 4 units left of the parallax left border,
        // and is tweened to its own x position after the curtain lifts.
        curPos.x = cpxc.leftBorder-4.0f;

        foreach (Hashtable htParticipant in participants)
        {
            // Falls back to the localized guest label when the display name is missing or empty;
            // the local user's own display name then overrides whatever the server sent.
            string displayName = SWHelper.GetLocalizedString("Guest");
            if (htParticipant.ContainsKey("displayName"))
            {
                string dName = SWHelper.SafeStringCast(htParticipant["displayName"]);
                if(dName.Length>0)
                    displayName = dName;   
            } 

            string userId = SWHelper.SafeStringCast(htParticipant["userId"]);

            if (userId.Equals(SWUserData.shared.userId))
            {
                displayName = SWUserData.shared.DisplayName;
            }

            long score = SWHelper.SafeLongCast(htParticipant["score"]);


            //Load profile Picture

            Hashtable htPicture = null;
            // Each participant with a picture entry adds one table to listProfilePics: a shortCode
            // wins over a link, and a link may carry a key built from the FBID, so FBID 123 gives
            // key "FBID123". The portrait sprite to fill is added once the runner or row exists.
            if (htParticipant.ContainsKey("picture"))
            {
                Hashtable htPictureData = (Hashtable)htParticipant["picture"];

                htPicture = new Hashtable();
                if (htPictureData.ContainsKey("shortCode"))
                {
                    htPicture.Add("shortCode", SWHelper.SafeStringCast(htPictureData["shortCode"]));
                }
                else if (htPictureData.ContainsKey("link"))
                {
                    htPicture.Add("link",SWHelper.SafeStringCast(htPictureData["link"]));
                    if (htPictureData.ContainsKey("FBID"))
                        htPicture.Add("key", "FBID" + SWHelper.SafeStringCast(htPictureData["FBID"]));
                }

                listProfilePics.Add(htPicture);
            }

            // Ranks 1 to 3 get an animated podium runner; every later rank gets a list row.
            if (index < 4) //Top 3
            {
                // Clones the template runner under the scene with the template's scale; curPos is
                // not advanced, so all podium runners start at the same spot.
                AnimatedParticipantController participant = (AnimatedParticipantController)GameObject.Instantiate(this.baseParticipantController);
                participant.transform.parent = goScene.transform;
                participant.transform.localScale = baseParticipantController.transform.localScale;
                participant.transform.localPosition = curPos;
                participant.parentWindow = this;
                top3Runners.Add(participant);
            
                participant.userId = userId;
                // The podium name is truncated to 22 characters, while list rows show the full
                // name.
                participant.textName.text = SWHelper.GetTruncatedString(displayName, 22);
                participant.textScore.text = SWHelper.GetScoreFormat(score);
                if (userId != null && userId.Equals(SWUserData.shared.userId))
                {
                    participant.isUser = true;
                }

                // The medal sprite name carries the rank, so rank 2 uses "medal-Currency_2".
                participant.spriteRank.SetSprite("medal-Currency_"+index);                
                // Missing contest points show as "+0".
                participant.valuePoints.text = "+" + (htParticipant.ContainsKey("contestPoints") ? SWHelper.SafeIntCast(htParticipant["contestPoints"]) : 0);

                if (htPicture != null)
                    htPicture.Add("tk2dSprite", participant.defaultPortrait);

                //1. Character
                Hashtable characterData = (Hashtable)htParticipant["character"];
                string scChar = SWHelper.SafeStringCast(characterData["shortCode"]);
                int levelChar = SWHelper.SafeIntCast(characterData["level"]);

                // A character without a bundle path, or whose bundle file is absent, ends the
                // whole coroutine: no later participant is built, and the curtain, slide-in and
                // profile pictures below never run.
                string pathBundleChar = SWUserData.shared.GetCharacterAssetBundlePath(scChar);
                if (pathBundleChar == null)
                {
                    yield break;
                }


                if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleChar))
                {
                    Debug.Log("File not found:" + pathBundleChar);
                    yield break;
                }

                WWW wwwChars = null;
                // A bundle path is downloaded only the first time it is seen and the finished WWW
                // is stored; later runners with the same character reuse the cached entry.
                if (!htWWWAssets.ContainsKey(pathBundleChar))
                {
                    wwwChars = new WWW(pathBundleChar);
                    yield return wwwChars;

                    htWWWAssets.Add(pathBundleChar,wwwChars);
                }
                else
                {
                    wwwChars = (WWW)htWWWAssets[pathBundleChar];
                }

                // Loads the character prefab asynchronously from the bundle and waits for it
                // before instantiating.
                AssetBundleRequest requestChar = wwwChars.assetBundle.LoadAssetAsync(SWUserData.shared.GetCharacterPrefabNameInAssetBundle(scChar),typeof(GameObject));
                yield return requestChar;

                    // The character sits at the runner's origin with unit scale and no rotation;
                    // its skin is chosen from its level, and SetSlotsToSetupPose refreshes the
                    // slot attachments so the new skin shows.
                    GameObject goCharacter = (GameObject)Object.Instantiate(requestChar.asset);
                    goCharacter.transform.parent = participant.transform;
                    goCharacter.transform.localScale = Vector3.one;
                    goCharacter.transform.rotation = Quaternion.Euler(Vector3.zero);
                    goCharacter.transform.localPosition = Vector3.zero;
                    participant.saCharacter = goCharacter.GetComponent<SkeletonAnimation>();
                    participant.saCharacter.skeleton.SetSkin(SWUserData.shared.GetCharacterSkinIdForLevel(levelChar));
                    participant.saCharacter.skeleton.SetSlotsToSetupPose();

                // 2. Mount
                Hashtable mountData = (Hashtable)htParticipant["mount"];               
                // A mount with no bundle path is only logged and skipped, while a missing mount
                // bundle file ends the coroutine like a missing character.
                if (mountData != null)
                {
                    string scMount = SWHelper.SafeStringCast(mountData["shortCode"]);
                    int levelMount = SWHelper.SafeIntCast(mountData["level"]);


                    string pathBundleMount = SWUserData.shared.GetMountAssetBundlePath(scMount);
                    if (pathBundleMount == null)
                    {
                        Debug.LogError("Path not found for Mount:" + scMount);                     
                    }
                    else
                    {
                        if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleMount))
                        {
                            Debug.Log("File not found:" + pathBundleMount);
                            yield break;
                        }

                        WWW wwwMount = null;
                        if (!htWWWAssets.ContainsKey(pathBundleMount))
                        {
                            wwwMount = new WWW(pathBundleMount);
                            yield return wwwMount;

                            htWWWAssets.Add(pathBundleMount, wwwMount);
                        }
                        else
                        {
                            wwwMount = (WWW)htWWWAssets[pathBundleMount];
                        }

                        AssetBundleRequest request = wwwMount.assetBundle.LoadAssetAsync(SWUserData.shared.GetMountPrefabNameInAssetBundle(scMount), typeof(GameObject));
                        yield return request;

                        if (request.asset == null)
                        {
                            Debug.LogError("Mount is null");
                        }
                        else
                        {
                            GameObject goMount = (GameObject)Object.Instantiate(request.asset);
                            goMount.transform.parent = participant.transform;
                            goMount.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

                            MountController mountController = goMount.GetComponent<MountController>();

                            goMount.transform.localPosition = Vector3.zero;
                            participant.saMount = mountController.skeletonMount;

                            // The character is re-parented under the mount skeleton, and a
                            // BoneFollower keeps it on the "sattel" bone; because followZPosition
                            // is false, the local z of -0.1 set next stays as given.
                            participant.saCharacter.transform.parent = mountController.skeletonMount.transform;

                            BoneFollower bc = participant.saCharacter.gameObject.AddComponent<BoneFollower>();
                            bc.skeletonRenderer = participant.saMount;
                            bc.boneName = "sattel";
                            bc.followZPosition = false;

                            participant.saCharacter.transform.localPosition = new Vector3(0f, 0f, -0.1f);

                            participant.saMount.skeleton.SetSkin(SWUserData.shared.GetMountSkinIdForLevel(levelMount));
                            participant.saMount.skeleton.SetSlotsToSetupPose();

                            // With a mount the shadow is widened to 0.7 by 0.25, the character
                            // loops "ride" on track 0 and the mount plays its run animation; the
                            // MountController is then removed, leaving the animated skeleton on
                            // the runner.
                            participant.shadowCharacter.scale = new Vector3(0.7f, 0.25f, 1.0f);
                            
                            participant.saCharacter.state.SetAnimation(0, "ride", true);
                            mountController.PlayAnimationRun();

                            Object.Destroy(mountController);
                        }
                    }
                }

                // 3. FlyingPet
                string scFlyingPet = SWHelper.SafeStringCast(htParticipant["curFpet"]);
                // A flying pet sits at offset (1, 0.75) from the runner, and a missing path or
                // bundle file ends the coroutine; its PetController is removed, so only the
                // SkeletonAnimation in its children stays for the runner.
                if (scFlyingPet != null)
                {                    
                    string pathBundle = SWUserData.shared.GetPetAssetBundlePath(scFlyingPet);
                    if (pathBundle == null)
                    {
                        yield break;
                    }


                    if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
                    {
                        Debug.Log("File not found:" + pathBundle);
                        yield break;
                    }


                    WWW wwwPet = null;
                    if (!htWWWAssets.ContainsKey(pathBundle))
                    {
                        wwwPet = new WWW(pathBundle);
                        yield return wwwPet;

                        htWWWAssets.Add(pathBundle,wwwPet);
                    }
                    else
                    {
                        wwwPet = (WWW)htWWWAssets[pathBundle];
                    }
                    
                    AssetBundleRequest request = wwwPet.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(scFlyingPet), typeof(GameObject));
                    yield return request;


                    GameObject goPet = (GameObject)Object.Instantiate(request.asset);
                    goPet.transform.parent = participant.transform;
                    goPet.transform.localPosition = new Vector3(1.0f, 0.75f, 0.0f);
                    goPet.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    participant.saFlyingPet = goPet.GetComponentInChildren<SkeletonAnimation>();
                    PetController pc = goPet.GetComponent<PetController>();
                    Object.Destroy(pc);
                }

                // 4. RunningPet
                string scRunningPet = SWHelper.SafeStringCast(htParticipant["curRpet"]);
                // A running pet sits at offset (0.75, 0), and the runner's running-pet shadow
                // moves to the same offset; without a running pet that shadow is hidden.
                if (scRunningPet != null)
                {
                    string pathBundle = SWUserData.shared.GetPetAssetBundlePath(scRunningPet);
                    if (pathBundle == null)
                    {
                        yield break;
                    }


                    if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
                    {
                        Debug.Log("File not found:" + pathBundle);
                        yield break;
                    }


                    WWW wwwPet = null;
                    if (!htWWWAssets.ContainsKey(pathBundle))
                    {
                        wwwPet = new WWW(pathBundle);
                        yield return wwwPet;

                        htWWWAssets.Add(pathBundle,wwwPet);
                    }
                    else
                    {
                        wwwPet = (WWW)htWWWAssets[pathBundle];
                    }

                    AssetBundleRequest request = wwwPet.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(scRunningPet), typeof(GameObject));
                    yield return request;

                    GameObject goPet = (GameObject)Object.Instantiate(request.asset);
                    goPet.transform.parent = participant.transform;
                    goPet.transform.localPosition = new Vector3(0.75f, 0.0f, 0.0f);
                    goPet.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    participant.saRunningPet = goPet.GetComponentInChildren<SkeletonAnimation>();
                    participant.shadowRunningPet.transform.localPosition = goPet.transform.localPosition;
                    PetController pc = goPet.GetComponent<PetController>();
                    Object.Destroy(pc);
                }
                else
                {
                    participant.shadowRunningPet.gameObject.SetActive(false);
                }

                wwwAssets = null;

                // Progress counts podium runners only: with 2 participants the bar reads 0.5 then
                // 1.0, and with 10 it reads 1/3, 2/3 and 1 after the third runner.
                progressBar.Value = (float)index / (float)Mathf.Min(3, participants.Count);
            }
            else
            {
                // The template row is made active before cloning so the clone starts active; the
                // clone is filled and then hidden until the reveal, and the template is hidden
                // again after the loop.
                baseRankingElement.gameObject.SetActive(true);
                FinishedContestRankingElement rankingElement = (FinishedContestRankingElement)GameObject.Instantiate(baseRankingElement);
                rankingElement.transform.parent = baseRankingElement.transform.parent;
                rankingElement.transform.localScale = baseRankingElement.transform.localScale;
                rankingElement.transform.localPosition = curRankingElementPos;
                rankingElement.parentWindow = this;
                bottom7Runners.Add(rankingElement);


                rankingElement.userId = userId;
                rankingElement.textDisplayName.text = displayName;
                rankingElement.textScore.text = SWHelper.GetScoreFormat(score);
                // The row shows the rank as text, for example "4" for the first list row.
                rankingElement.textRank.text = string.Empty + index;
                // Only the local user's row gets the "stern_08" rank sprite and the isUser flag,
                // which later triggers the scale highlight.
                if (userId != null && userId.Equals(SWUserData.shared.userId))
                {
                    rankingElement.spriteRank.SetSprite("stern_08");
                    rankingElement.isUser = true;         
                }
                rankingElement.valuePoints.text = "+" + (htParticipant.ContainsKey("contestPoints") ? SWHelper.SafeIntCast(htParticipant["contestPoints"]) : 0);



                if (htPicture != null)
                    htPicture.Add("tk2dSprite", rankingElement.defaultPortrait);



                //1. Character
                Hashtable characterData = (Hashtable)htParticipant["character"];
                string scChar = SWHelper.SafeStringCast(characterData["shortCode"]);
                int levelChar = SWHelper.SafeIntCast(characterData["level"]);

                
                // List rows use preview sprites instead of bundles: the store entry's "prvname"
                // plus a tier. The tier is the level divided by 5 in integer math, capped at 3, so
                // level 12 gives suffix 2 and level 20 or above gives 3.
                Hashtable htCharacterData = SWVStoreData.shared.GetCharacterData(scChar);
                string previewImage = (string)htCharacterData["prvname"];
                previewImage += Mathf.Min(3, Mathf.FloorToInt((float)(levelChar / 5)));


                rankingElement.spriteCharacter.SetSprite(ResourceHolder.sharedHolder.scdCharacterPreview, previewImage);



                // 2. Mount
                Hashtable mountData = (Hashtable)htParticipant["mount"];
                // A missing mount, flying pet or running pet hides the matching sprite on the row;
                // pet preview names get no level tier.
                if (mountData != null)
                {
                    string scMount = SWHelper.SafeStringCast(mountData["shortCode"]);
                    int levelMount = SWHelper.SafeIntCast(mountData["level"]);


                    Hashtable htMountData = SWVStoreData.shared.GetMountData(scMount);
                    string previewImageMount = (string)htMountData["prvname"];
                    previewImageMount += Mathf.Min(3, Mathf.FloorToInt((float)(levelMount / 5)));


                    rankingElement.spriteMount.SetSprite(ResourceHolder.sharedHolder.scdMountPreview, previewImageMount);
                }
                else
                {
                    rankingElement.spriteMount.gameObject.SetActive(false);
                }

                // 3. FlyingPet
                string scFlyingPet = SWHelper.SafeStringCast(htParticipant["curFpet"]);
                if (scFlyingPet != null)
                {

                    Hashtable htPetData = SWVStoreData.shared.GetPetData(scFlyingPet);
                    string previewSpriteName = (string)htPetData["prvname"];

                    rankingElement.spriteFlyingPet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, previewSpriteName);
                }
                else
                {
                    rankingElement.spriteFlyingPet.gameObject.SetActive(false);
                }

                // 4. RunningPet
                string scRunningPet = SWHelper.SafeStringCast(htParticipant["curRpet"]);
                if (scRunningPet != null)
                {
                    Hashtable htPetData = SWVStoreData.shared.GetPetData(scRunningPet);
                    string previewSpriteName = (string)htPetData["prvname"];

                    rankingElement.spriteRunningPet.SetSprite(ResourceHolder.sharedHolder.scdPetPreview, previewSpriteName);
                }
                else
                {
                    rankingElement.spriteRunningPet.gameObject.SetActive(false);
                }


                rankingElement.gameObject.SetActive(false);

                // Each later row sits 1.2 units below the previous one, so ranks 4, 5 and 6 are at
                // offsets 0, -1.2 and -2.4 from the template.
                curRankingElementPos -= new Vector3(0.0f, 1.2f, 0.0f);
            }
            index++;
        }

        // Unload(false) frees the bundles but keeps the instantiated runners; OnDestroy later
        // frees the assets that are no longer used.
        foreach (string bundlePath in htWWWAssets.Keys)
        {
            WWW wwwAsset =(WWW) htWWWAssets[bundlePath];
            wwwAsset.assetBundle.Unload(false);
        }

        // The templates are hidden so only their clones remain visible.
        baseParticipantController.gameObject.SetActive(false);
        baseRankingElement.gameObject.SetActive(false);

        // Waits one frame before lifting the curtain.
        yield return null;

        goCurtain.SetActive(false);

        // Each podium runner gets a shorter delay and duration than the one before and lands 8
        // units further right. Rank 1 waits 3.0 s and runs 1.5 s to x -7.5; rank 2 waits 1.5 s and
        // runs 1.0 s to x 0.5; rank 3 waits 0.5 s and runs 0.5 s to x 8.5.
        float startInterval = 3.0f;
        float xAdvance = 8.0f;
        float xPos = -xAdvance + 0.5f;
        float startDuration = 1.5f;

        foreach (AnimatedParticipantController participant in top3Runners)
        {
            Go.to(participant.transform, startDuration, new GoTweenConfig().setDelay(startInterval).setEaseType(GoEaseType.SineOut).vector3XProp("localPosition", xPos));
            xPos += xAdvance;
            startInterval -= startDuration;
            startDuration -= 0.5f;
        }

        // 4.5 s is when the rank 1 tween ends (3.0 s delay plus 1.5 s), the last of the three to
        // finish.
        yield return new WaitForSeconds(4.5f);

        // After the slide-in, the name banners and list rows appear, and the local user's rank
        // sprite is highlighted, whether on the podium or in the list.
        rankingsBackground.gameObject.SetActive(true);

        foreach (AnimatedParticipantController participant in top3Runners)
        {
            participant.goBannerName.SetActive(true);

            if (participant.isUser)
            {
                SWHelper.TweenScaleHighlight(participant.spriteRank.transform);
            }
        }

        foreach(FinishedContestRankingElement element in bottom7Runners)
        {
            element.gameObject.SetActive(true);

            if(element.isUser)
            {
                SWHelper.TweenScaleHighlight(element.spriteRank.transform);
            }
        }

        if (listProfilePics != null)
        {
            // Profile pictures load in a separate coroutine after everything else is shown, using
            // the entries gathered while building.
            StartCoroutine(LoadProfilePictures());
        }

        yield return null;
    }
  


    /// <summary>
    /// Unloads every cached bundle that is still loaded together with the objects loaded from it;
    /// the base cleanup then frees the assets no longer used.
    /// </summary>
    public override void OnDestroy()
    {
        //Cleanup loaded Assets
        foreach (string bundlePath in htWWWAssets.Keys)
        {
            WWW wwwAsset = (WWW)htWWWAssets[bundlePath];

            if (wwwAsset.assetBundle != null)
            {
                wwwAsset.assetBundle.Unload(true);
            }
            // Each cached download is disposed whether or not its bundle is still present.
            wwwAsset.Dispose();
        }
        // The single wwwAssets field gets the same unload and dispose and is cleared before the
        // base cleanup runs.
        if (wwwAssets != null)
        {
            if (wwwAssets.assetBundle != null)
            {
                wwwAssets.assetBundle.Unload(true);
            }
            wwwAssets.Dispose();
            wwwAssets = null;
        }
        base.OnDestroy();
    }
}
