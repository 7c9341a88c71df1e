/*
 * Shows up to three active events as tabs, each with a headline, a description, optional gui
 * elements and an image, plus a row of buttons defined by the event data. Start hides the tabs and
 * content, and OnPopInFinished shows them and calls InitContent when events exist. InitContent
 * fills every tab but loads only the first event's image; tabs 2 and 3 fetch theirs on first press
 * through LoadImageAsync, which reads a cached path or asks GameSparks for a URL and then runs the
 * LoadImage coroutine. While a load runs the tabs are locked. Event buttons send their callback
 * event to the server and can refresh buttons by id.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WindowActiveEvents : Window 
{
    public tk2dTextMesh textHeadline;

    public tk2dUIItem buttonTab1;
    public tk2dUIItem buttonTab2;
    public tk2dUIItem buttonTab3;

    public GameObject Content1;
    public GameObject Content2;
    public GameObject Content3;

    public GameObject GOImage1;
    public tk2dSprite spriteImage1;
    public tk2dTextMesh textDescription1;

    public GameObject GOImage2;
    public tk2dSprite spriteImage2;
    public tk2dTextMesh textDescription2;

    public GameObject GOImage3;
    public tk2dSprite spriteImage3;
    public tk2dTextMesh textDescription3;

    public tk2dUIItem baseEventButton;
    public tk2dTextMesh textStatus;

    /// <summary>
    /// Taken from the template button's parent in Start; UpdateButtons searches its children for
    /// buttons to refresh by name.
    /// </summary>
    private Transform trEventButtonParent;

    /// <summary>
    /// Download in progress, if any; LoadImage disposes it after use and OnDestroy disposes one
    /// still pending.
    /// </summary>
    private WWW wwwEvents = null;

    #region MonoBehaviour methods

    public override void Start()
    {
        base.Start();
        SWHelper.SetShadowText(textHeadline, SWHelper.GetLocalizedString("Events"));

        // The status text and empty descriptions stay until LoadImage hides the status at the end
        // of its run.
        if (SWGM.shared.GetActiveEvents() != null)
        {
            textStatus.text = SWHelper.GetLocalizedString("please wait");

            textDescription1.text = string.Empty;
            textDescription2.text = string.Empty;
            textDescription3.text = string.Empty;
        }
        else
        {
            textStatus.text = SWHelper.GetLocalizedString("no events active");
        }

        buttonTab1.gameObject.SetActive(false);
        buttonTab2.gameObject.SetActive(false);
        buttonTab3.gameObject.SetActive(false);

        Content1.SetActive(false);
        Content2.SetActive(false);
        Content3.SetActive(false);

        // The template button stays hidden; ShowButtons clones it next to itself under this
        // parent.
        trEventButtonParent = baseEventButton.transform.parent;
        baseEventButton.gameObject.SetActive(false);
    }

    public override void OnPopInFinished()
    {
        base.OnPopInFinished();

        if (SWGM.shared.GetActiveEvents() != null)
        {
            buttonTab1.gameObject.SetActive(true);
            buttonTab2.gameObject.SetActive(true);
            buttonTab3.gameObject.SetActive(true);

            // Only the first tab's content is shown, so tab 1 is the default selection.
            Content1.SetActive(true);

            InitContent();
        }
    }
    #endregion

    #region Instance Methods

    private void InitContent()
    {
        ArrayList activeEvents = SWGM.shared.GetActiveEvents();

        // Hide unused tabs
        if (activeEvents.Count < 3)
            buttonTab3.gameObject.SetActive(false);

        // Example: with two events only tab 3 is hidden; with one event tabs 2 and 3 are.
        if (activeEvents.Count < 2)
            buttonTab2.gameObject.SetActive(false);

        textStatus.gameObject.SetActive(true);
        textStatus.text = SWHelper.GetLocalizedString("please wait");

        // add events
        for (int i = 0; i < activeEvents.Count; i++)
        {
            Hashtable htEvent = (Hashtable)activeEvents[i];
            string eventHeadline = SWHelper.SafeStringCast(htEvent["headline"]);

            // Index 0 and 1 pick the first two tabs; any other index falls to the third.
            if (i == 0) buttonTab1.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(eventHeadline);
            else if (i == 1) buttonTab2.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(eventHeadline);
            else buttonTab3.GetComponentInChildren<tk2dTextMesh>().text = SWHelper.GetLocalizedString(eventHeadline);

            // Description
            string eventDescription = SWHelper.SafeStringCast(htEvent["description"]);

            tk2dTextMesh textDescription;

            if (i == 0) textDescription = textDescription1;
            else if (i == 1) textDescription = textDescription2;
            else textDescription = textDescription3;

            if (eventDescription != null)
            {
                textDescription.text = SWHelper.GetLocalizedString(eventDescription);
            }
            else
            {
                textDescription.text = string.Empty;
            }

            // When an event gives anchorDesc, the text is laid out by SWHelper.SetTextByAnchor
            // with the fixed Vector2(7, 3.2).
            string anchorDesc = SWHelper.SafeStringCast(htEvent["anchorDesc"]);

            if (anchorDesc != null)
            {
                SWHelper.SetTextByAnchor(textDescription, anchorDesc, new Vector2(7f, 3.2f));
            }

            // The description stays hidden until its image has loaded; LoadImage, or the no-image
            // branch below, turns it back on.
            textDescription.gameObject.SetActive(false);

            // GUIElements (DSL)
            ArrayList guiElements = (ArrayList)htEvent["guiElements"];
            if (guiElements != null)
            {
                // The tab's content object is on only while Window.AddGuiElementsToParent runs and
                // off again afterwards, so every tab's elements are built but none is shown yet.
                // The inherited ContentParent is set only for the first event here; tabs 2 and 3
                // set it when pressed.
                GameObject parent = i == 0 ? Content1 : i == 1 ? Content2 : Content3;
                if (i == 0) ContentParent = parent.transform;
                parent.SetActive(true);
                Window.AddGuiElementsToParent(guiElements, parent.transform, this, false);
                parent.SetActive(false);
            }
            // ContentParent stays hidden until LoadImage reactivates it once the image is in
            // place.
            ContentParent.gameObject.SetActive(false);

            // Image
            if ((i == 0) && htEvent.ContainsKey("img"))
            {
                // Only the first event's image is loaded now; the other tabs load theirs when
                // first pressed.
                LoadImageAsync(SWHelper.SafeStringCast(htEvent["img"]), i, GOImage1);
            }
        }

        // Starts the base class download when its inherited listDownloadableImages queue holds any
        // entries.
        if (listDownloadableImages.Count > 0)
        {
            StartCustomImageDownload();
        }

        // Without an image LoadImage is not reached, so the first event is shown here.
        if (((Hashtable)activeEvents[0]).ContainsKey("img") == false)
        {
            textDescription1.gameObject.SetActive(true);
            ShowButtons((Hashtable)activeEvents[0]);
            // With null data LoadImage skips the download and runs only its tail, which shows
            // ContentParent, hides the status and starts manual scroll texts.
            StartCoroutine(LoadImage(null, null, 0, GOImage1));
        }
    }

    /// <summary>
    /// A cached path is used directly with fromCache set, so the image is not stored again.
    /// Otherwise GameSparks returns a downloadable entry whose "url" LoadImage reads. Both paths
    /// lock the tabs first. LoadImage unlocks them when it finishes, and a null response unlocks
    /// them here.
    /// </summary>
    private void LoadImageAsync(string shortCode, int index, GameObject goSprite)
    {
        Hashtable getDownloadableMsg = null;

        bool fromCache = false;
        string cachedPath = ResourcesDownloadManager.GetCachePath(shortCode);

        if (cachedPath != null)
        {
            getDownloadableMsg = new Hashtable();
            getDownloadableMsg.Add("url", cachedPath);
            fromCache = true;
            LockTabs(true);
            StartCoroutine(LoadImage(shortCode, getDownloadableMsg, index, goSprite, fromCache));
        }
        else
        {
            LockTabs(true);
            GameSparksController.current.SendAsyncGetDownloadableResponse(shortCode, (IDictionary<string, object> obj) =>
                {
                    getDownloadableMsg = GameSparksController.DictionaryToHashtable(obj);
                    GameSparksController.current.HandleCommonResponse(getDownloadableMsg);

                    if (getDownloadableMsg != null)
                    {
                        StartCoroutine(LoadImage(shortCode, getDownloadableMsg, index, goSprite));
                    }
                    else
                    {
                        LockTabs(false);
                    }
                });
        }
    }

    /// <summary>
    /// Downloads the texture, builds a sprite under goSprite, shows that event's description and
    /// buttons, and then reveals ContentParent. The tabs stay locked until the download is done.
    /// </summary>
    private IEnumerator LoadImage(string shortCode, Hashtable dataDownload, int index, GameObject goSprite, bool isCached = false)
    {
        if (dataDownload != null)
        {
            LockTabs(true);

            string url = (string)dataDownload["url"];
            if (url != null)
            {
                wwwEvents = new WWW(url);
                // Yielding the WWW suspends the coroutine until the download completes.
                yield return wwwEvents;

                // Only network downloads are written to the cache; a cached load would otherwise
                // store the file again.
                if (isCached == false)
                {
                    ResourcesDownloadManager.StoreImageInCache(wwwEvents, shortCode);
                }

                Texture2D tex = wwwEvents.texture;
                // The sprite is made from the whole texture, with its anchor at the texture centre
                // and a collection size of Explicit(10f, 640f).
                GameObject go = tk2dBaseSprite.CreateFromTexture<tk2dSprite>(tex,
                    tk2dSpriteCollectionSize.Explicit(10f, 640f),
                    new Rect(0f, 0f, tex.width, tex.height),
                    new Vector2(tex.width * 0.5f, tex.height * 0.5f));
                go.transform.parent = goSprite.transform;
                go.transform.localScale = Vector3.one;

                tk2dSprite sprite = go.GetComponent<tk2dSprite>();
                // Sprites wider than 22.3125 units are halved. Example: bounds width 30 gives
                // scale 0.5; width 20 keeps 1.
                float scaleFactor = sprite.GetBounds().size.x > 22.3125f ? 0.5f : 1f;
                sprite.scale = new Vector3(scaleFactor, scaleFactor, 1f);

                go.transform.localPosition = new Vector3(0f, 0f, -0.1f);

                // Storing the sprite marks the tab as loaded, because the tab handlers test
                // spriteImage2 and spriteImage3 for null. OnDestroy also uses it to destroy the
                // sprite's collection.
                if (index == 0)
                {
                    spriteImage1 = go.GetComponent<tk2dSprite>();
                    textDescription1.gameObject.SetActive(true);
                }
                else if (index == 1)
                {
                    spriteImage2 = go.GetComponent<tk2dSprite>();
                    textDescription2.gameObject.SetActive(true);
                }
                else
                {
                    spriteImage3 = go.GetComponent<tk2dSprite>();
                    textDescription3.gameObject.SetActive(true);
                }

                ShowButtons((Hashtable)SWGM.shared.GetActiveEvents()[index]);

                wwwEvents.Dispose();
                wwwEvents = null;
            }

            LockTabs(false);
        }

        // Runs with or without a download, so a tab with no image still shows its content and
        // hides the status.
        ContentParent.gameObject.SetActive(true);
        textStatus.gameObject.SetActive(false);

        ScrollTextController[] stcs = ContentParent.GetComponentsInChildren<ScrollTextController>();
        foreach (ScrollTextController stc in stcs)
        {
            // Scroll texts flagged isStartManually are started here, once their content is
            // visible.
            if (stc.isStartManually)
            {
                stc.OnStartManuallyOnPopInFinished();
            }
        }
    }

    /// <summary>
    /// The first tab's image is loaded in InitContent, so pressing tab 1 only rebuilds its buttons.
    /// </summary>
    private void TabButton1Pressed()
    {
        if (Content1.activeSelf == false)
        {
            Content1.SetActive(true);
            Content2.SetActive(false);
            Content3.SetActive(false);

            ShowButtons((Hashtable)SWGM.shared.GetActiveEvents()[0]);
        }
    }

    private void TabButton2Pressed()
    {
        if (Content2.activeSelf == false)
        {
            Content2.SetActive(true);
            Content1.SetActive(false);
            Content3.SetActive(false);

            // Bilder noch nicht geladen
            if (spriteImage2 == null)
            {
                // Clear Event Buttons
                baseEventButton.gameObject.SetActive(true);
                ClearButtons();
                baseEventButton.gameObject.SetActive(false);

                // Change content Parent
                ContentParent = Content2.transform;
                ContentParent.gameObject.SetActive(false);
                Hashtable data = (Hashtable)SWGM.shared.GetActiveEvents()[1];
                LoadImageAsync(SWHelper.SafeStringCast(data["img"]), 1, GOImage2);
            }
            else
            {
                ShowButtons((Hashtable)SWGM.shared.GetActiveEvents()[1]);
            }
        }
    }

    private void TabButton3Pressed()
    {
        if (Content3.activeSelf == false)
        {
            Content3.SetActive(true);
            Content1.SetActive(false);
            Content2.SetActive(false);

            // Bilder noch nicht geladen
            if (spriteImage3 == null)
            {
                // Clear Event Buttons
                baseEventButton.gameObject.SetActive(true);
                ClearButtons();
                baseEventButton.gameObject.SetActive(false);

                // Change content Parent
                ContentParent = Content3.transform;
                ContentParent.gameObject.SetActive(false);

                Hashtable data = (Hashtable)SWGM.shared.GetActiveEvents()[2];
                LoadImageAsync(SWHelper.SafeStringCast(data["img"]), 2, GOImage3);
            }
            else
            {
                ShowButtons((Hashtable)SWGM.shared.GetActiveEvents()[2]);
            }
        }
    }

    /// <summary>
    /// Disabling the colliders blocks taps on all three tabs while an image load runs.
    /// </summary>
    private void LockTabs(bool isLock)
    {
        buttonTab1.GetComponent<Collider>().enabled = !isLock;
        buttonTab2.GetComponent<Collider>().enabled = !isLock;
        buttonTab3.GetComponent<Collider>().enabled = !isLock;
    }

    /// <summary>
    /// Rebuilds the button row from the event's "buttons" list. The template is active during
    /// cloning so clones start active, and it is hidden again afterwards.
    /// </summary>
    private void ShowButtons(Hashtable eventData)
    {
        baseEventButton.gameObject.SetActive(true);

        ClearButtons();

        ArrayList buttons = (ArrayList)eventData["buttons"];

        if (buttons != null)
        {
            foreach (Hashtable htButton in buttons)
            {
                tk2dUIItem newButton = Instantiate(baseEventButton) as tk2dUIItem;
                newButton.transform.parent = baseEventButton.transform.parent;
                newButton.transform.localScale = Vector3.one;

                // The instance returned by InitButtonWithData is the key in htButtonCallbacks,
                // which ButtonEventPressed reads.
                newButton = SWHelper.InitButtonWithData(newButton, htButton);

                if (htButton.ContainsKey("callback"))
                {
                    htButtonCallbacks.Add(newButton, (Hashtable)htButton["callback"]);
                }
            }
        }

        baseEventButton.gameObject.SetActive(false);
    }

    private void ClearButtons()
    {
        if (baseEventButton.gameObject.activeSelf == false)
        {
            Debug.LogWarning("baseEventButton Should be activated before Clearing Buttons!");
        }

        // Collects the button items under the template's parent, keeping the template itself. Each
        // other item has its callback removed and is destroyed at once, so a rebuild in the same
        // frame cannot find it.
        tk2dUIItem[] buttons = baseEventButton.transform.parent.GetComponentsInChildren<tk2dUIItem>();

        for (int i = 0; i < buttons.Length; i++)
        {
            tk2dUIItem button = buttons[i];
            if (button != baseEventButton)
            {
                if (htButtonCallbacks.ContainsKey(button))
                {
                    htButtonCallbacks.Remove(button);
                }

                DestroyImmediate(button.gameObject);
            }
        }
    }

    /// <summary>
    /// Sends the button's stored callback to the server: "scEvent" names the event and "params"
    /// holds its keys.
    /// </summary>
    private void ButtonEventPressed(tk2dUIItem item)
    {
        Hashtable callback = (Hashtable)htButtonCallbacks[item];

        if (callback != null)
        {
            string eventName = SWHelper.SafeStringCast(callback["scEvent"]);
            Hashtable eventKeys = (Hashtable)callback["params"];

            if (eventName == null)
            {
                Debug.LogError("eventName is null! there should be an event!");
            }

            // The progress indicator is hidden again in the response handler.
            windowManager.ShowProgressIndicator();

            GameSparksController gsc = GameSparksController.current;
            gsc.StartEventTimer(eventName);
            gsc.SendAsyncEventRequest(eventName, eventKeys, (IDictionary<string, object> obj) =>
                {
                    gsc.StopTimer();
                    Hashtable result = GameSparksController.DictionaryToHashtable(obj);
                    gsc.HandleCommonResponse(result);

                    windowManager.HideProgressIndicator();

                    // A true result is the success path; only then is scriptData read.
                    if (windowManager.HandleErrorWindow(result) == false)
                    {
                    }
                    else
                    {
                        Hashtable scriptData = (Hashtable)result["scriptData"];
                        if (scriptData != null)
                        {
                            // Buttons, account data and messages are updated only when the
                            // response has "updateButtons"; the mission counter is refreshed
                            // whenever scriptData exists.
                            if (scriptData.ContainsKey("updateButtons"))
                            {
                                ArrayList serverButtons = (ArrayList)scriptData["updateButtons"];
                                UpdateButtons(serverButtons);

                                SWUserData.shared.UpdateAccountData(result);
                                windowManager.HandleSWMessagesWindow(result);
                            }

                            SWGM.shared.ssc.rvGeneralRightInterfaceController.UpdateMissionCounter();
                        }
                    }
                }, false);
        }
    }

    /// <summary>
    /// Re-initializes every button whose GameObject name equals an entry's "id". Example: an entry
    /// with id "claim" updates the button named "claim". Entries with no id or no match change
    /// nothing.
    /// </summary>
    private void UpdateButtons(ArrayList listButtons)
    {
        tk2dUIItem[] buttons = trEventButtonParent.GetComponentsInChildren<tk2dUIItem>();
        foreach (Hashtable htButton in listButtons)
        {
            foreach (tk2dUIItem button in buttons)
            {
                string id = SWHelper.SafeStringCast(htButton["id"]);
                if (id != null && button.name.Equals(id))
                {
                    SWHelper.InitButtonWithData(button, htButton);
                }
            }
        }
    }

    private void ButtonOkPressed()
    {
        popOut();
    }

    /// <summary>
    /// Static entry point that opens this window above all others, but only if the first active
    /// event has "iyf" set to true.
    /// </summary>
    public static void HandleInYourFace()
    {
        var events = SWGM.shared.GetActiveEvents();
        if (events != null)
        {
            if (events.Count > 0)
            {
                var eventData = (Hashtable)events[0];

                if ((eventData.ContainsKey("iyf")) && ((bool)eventData["iyf"] == true))
                {
                    var wm = WindowManager.current;

                    var wActiveEvents = wm.CreateActiveEventsWindow();
                    wm.InsertWindowOnTopOfAllOthers(wActiveEvents);
                }
            }
        }
    }

    /// <summary>
    /// Disposes a pending download and destroys each loaded sprite's collection object.
    /// Resources.UnloadUnusedAssets then frees textures that are no longer referenced.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();

        if (wwwEvents != null)
        {
            wwwEvents.Dispose();
            wwwEvents = null;
        }

        if (spriteImage1 != null)
        {
            Destroy(spriteImage1.Collection.gameObject);
        }

        if (spriteImage2 != null)
        {
            Destroy(spriteImage2.Collection.gameObject);
        }

        if (spriteImage3 != null)
        {
            Destroy(spriteImage3.Collection.gameObject);
        }

        Resources.UnloadUnusedAssets();
    }
    #endregion
}
