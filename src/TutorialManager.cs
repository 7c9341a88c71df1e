/*
 * Runs data-driven tutorial steps on top of the game's interface. Step definitions arrive as a
 * Hashtable through SetTutorialData. GetTutorialStep picks an entry whose "requires" block matches
 * the saved tutorial progress and a location, and SetTutorialView turns it into an overlay: a text
 * window, a dimming background with a hole cut around a pointer sphere by four blocking colliders,
 * an animated finger, a highlight, and interface elements shown or hidden. Presses return through
 * InterfaceButtonPressed or the window buttons' send-message. They run the stored callback, save
 * the next step, start a game action and hide the overlay either at once or after the callback's
 * delay. A lazily found singleton links the static entry points to one component.
 */
using System.Collections;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Root of the whole overlay. Its active state is what isVisible and isLockingInterface report,
    /// and every callback path ends by deactivating it, either at once or through
    /// DelayedDeactivateContent.
    /// </summary>
    public GameObject goContent;

    /// <summary>
    /// The pointer sphere marks the area left open for input. PositionCollider places the four
    /// colliders around its position and scale.
    /// </summary>
    public Transform transformSphere;
    private GameObject goSphere;

    /// <summary>
    /// Dimming sprite that covers the screen. Start scales it to twice the camera extents plus two
    /// units so it overhangs every edge, and a step can switch it off with "hideBlackOverlay".
    /// </summary>
    public tk2dSlicedSprite background;
    public BoxCollider topCollider;
    public BoxCollider bottomCollider;
    public BoxCollider leftCollider;
    public BoxCollider rightCollider;

    public GameObject goWindow;
    public tk2dSlicedSprite backgroundWindow;
    public tk2dTextMesh textWindowDescription;
    public tk2dTextMesh textWindowIndicator;
    public GameObject goTutor1;
    public GameObject goTutor2;

    public GameObject goExplanationSign;
    public TutFingerController tutFingerController;

    public Transform transformHighlight;
    private GameObject goHighlight;

    public GameObject goExplanationWindow;
    public tk2dTextMesh textExplanationWindowDescription;

    private float widthScreen;
    private float heightScreen;

    /// <summary>
    /// Step definitions keyed by step id. Each value is a Hashtable that may hold "requires",
    /// "window", "pointer", "highlight", "hideInterface", "showInterface", "hideBlackOverlay" and
    /// "id". GetTutorialStep writes "id" into the entries it returns, so this table changes as it
    /// is used.
    /// </summary>
    private Hashtable htTutorialData;

    /// <summary>
    /// Callback tables from the current step's pointer data. Each is matched by its "sender"
    /// against the id passed to InterfaceButtonPressed, and both are cleared once either one fires.
    /// A step whose pointer has no "callback" or "altCallback" key leaves the earlier table in
    /// place.
    /// </summary>
    private Hashtable htPointerCallback;
    private Hashtable htAlternativePointerCallback;
    /// <summary>
    /// Maps each tk2dUIItem created for a window or explanation button to its callback Hashtable.
    /// WindowButtonCallback looks up the clicked item here, and RemoveCustomButtons destroys every
    /// key and empties the table.
    /// </summary>
    private Hashtable htButtonCallbacks = new Hashtable();

    /// <summary>
    /// Layout values captured in Start from the prefab. SetTutorialView restores them whenever a
    /// step leaves out the matching size, position, word-wrap or finger-inversion setting, so one
    /// step's overrides do not carry over into the next.
    /// </summary>
    private int _storedExplanationWindowDescriptionWordWrap = 0;
    private Vector3 _storedExplanationWindowPosition = Vector3.zero;
    private Vector3 _storedExplanationDescriptionPosition = Vector3.zero;
    private Vector2 _storedWindowBackgroundDimensions = Vector2.zero;

    private Quaternion _storedTutFingerRotation = Quaternion.Euler(Vector3.zero);
    
    /// <summary>
    /// Tutorial step name read from saved progress on every GetTutorialStep call. It is refreshed
    /// even when no step matches.
    /// </summary>
    public string currentTutorialStep = null;
    /// <summary>
    /// Id of the step now on screen. HandleCallback reports it as finished and clears it before
    /// running the action.
    /// </summary>
    private string currentStepId = null;
    
    private static TutorialManager _instance;
    /// <summary>
    /// Set in SetTutorialView before SetPointer runs, because SetPointer reads it to choose the
    /// finger's offset side and direction.
    /// </summary>
    private bool tutfingerInvertY;
    
    /// <summary>
    /// Delay in seconds of the callback being handled. InterfaceButtonCallback and
    /// WindowButtonCallback set it before calling HandleCallback, which reads it to choose the
    /// delayed form of ProcessGameAction. They reset it to zero after scheduling the hide.
    /// </summary>
    private float _actionProcessingDelay;
    
    /// <summary>
    /// Real time at which the current step's window appeared, and that step's id. StopTimer turns
    /// them into a watched-time tracking event.
    /// </summary>
    private float timerRequest;
    private string timerName;
    
    /// <summary>
    /// Makes the instance property search the scene at most once. Until ResetManager clears it, a
    /// missing manager stays null without a new search.
    /// </summary>
    public static bool checkedForManager = false;

    /// <summary>
    /// Stores the step definitions on the current instance. If no manager exists yet, the data is
    /// dropped, so the manager has to be created or found first.
    /// </summary>
    public static void SetTutorialData(Hashtable htData)
    {
        TutorialManager instance = TutorialManager.instance;
        if (instance != null)
            instance.htTutorialData = htData;
    }

    /// <summary>
    /// Instantiates the manager prefab from Resources and registers it as the singleton directly,
    /// skipping the scene search in the instance property.
    /// </summary>
    public static void CreateTutorialManager()
    {
        GameObject tutorialManagerPrefab = Instantiate(Resources.Load("Prefabs/Interface/TutorialManager")) as GameObject;
        _instance = tutorialManagerPrefab.GetComponent<TutorialManager>();
        checkedForManager = true;
    }

    
    /// <summary>
    /// Property which returns true if the TutorialManager is currently active
    /// </summary>
    /// <returns>true if the TutorialManager is currently active</returns>
    public static bool IsActive
    {
        get
        {
            // Asking for a step here also refreshes currentTutorialStep as a side effect. The
            // property is true only when a step requires the location "forceShowStoreView" or
            // "forceShowRankingsView" and matches the current progress.
            TutorialManager instance = TutorialManager.instance;
            if (instance != null)
            {
                if (instance.GetTutorialStep("forceShowStoreView") != null || instance.GetTutorialStep("forceShowRankingsView") != null)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Property which returns true if the TutorialManager is currently active and a tutorial is displayed
    /// </summary>
    /// <returns>true if the TutorialManager is currently active and a tutorial is displayed</returns>
    public static bool isVisible
    {
        get
        {
            // True while the overlay root is active in the hierarchy. With no manager it is false.
            TutorialManager instance = TutorialManager.instance;
            if (instance != null)
                return instance.goContent.activeInHierarchy;
            
            return false;
        }
    }

    /// <summary>
    /// Property which returns true if the TutorialManager is currently active and a tutorial is displayed
    /// </summary>
    /// <returns>true if the TutorialManager is currently active and a tutorial is displayed</returns>
    public static bool isLockingInterface
    {
        get
        {
            // Uses the same test as isVisible: while the overlay is active, its background and
            // blocking colliders sit over the interface.
            TutorialManager instance = TutorialManager.instance;
            if (instance != null)
                return instance.goContent.activeInHierarchy;

            return false;
        }
    }

    /// <summary>
    /// Property to retrieve the current singelton instance
    /// </summary>
    public static TutorialManager instance
    {
        get
        {
            // Searches the scene only when no instance is cached and no earlier search or creation
            // happened. For example, if the first call finds nothing, later calls return null
            // until ResetManager runs.
            if (_instance == null && !checkedForManager)
            {
                _instance = (TutorialManager) FindObjectOfType(typeof(TutorialManager));
                checkedForManager = true;
            }

            return _instance;
        }
    }

    public static bool showStoreViewOnStart
    {
        get
        {
            // True when a step with the location "forceShowStoreView" matches the current
            // progress. It evaluates the same requirements that HandleTutorial would use.
            TutorialManager instance = TutorialManager.instance;
            if (instance != null)
            {
                return instance.GetTutorialStep("forceShowStoreView") != null;
            }

            return false;
        }
    }

    private void Start()
    {
        // Sizes the overlay from the first tk2dCamera in the scene. widthScreen and heightScreen
        // are the screen extents divided by the background renderer's size, taken before the
        // background is rescaled. For example, extents 20 wide over a 1-unit renderer give 20.
        tk2dCamera cam = FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
        float backgroundSorroundWidth = cam.ScreenExtents.width * 2;
        float backgroundSorroundHeight = cam.ScreenExtents.height * 2;

        widthScreen = cam.ScreenExtents.width / background.GetComponent<Renderer>().bounds.size.x;
        heightScreen = cam.ScreenExtents.height / background.GetComponent<Renderer>().bounds.size.y;

        // For example, extents of 20 by 12 scale the background to 42 by 26, so it covers the
        // screen even when offset by the pointer.
        background.transform.localScale = new Vector3(backgroundSorroundWidth + 2f, backgroundSorroundHeight + 2f, 1f);

        // All four blockers get the same size, large enough to reach past the screen edge from any
        // pointer position. PositionCollider relies on these sizes to place them.
        topCollider.size = new Vector3(widthScreen, heightScreen, 1f);
        bottomCollider.size = new Vector3(widthScreen, heightScreen, 1f);
        leftCollider.size = new Vector3(widthScreen, heightScreen, 1f);
        rightCollider.size = new Vector3(widthScreen, heightScreen, 1f);

        goSphere = transformSphere.gameObject;
        goHighlight = transformHighlight.gameObject;

        // Stores the prefab's layout defaults so that SetTutorialView can restore them for steps
        // that do not override them.
        _storedExplanationWindowPosition = goExplanationWindow.transform.localPosition;
        _storedExplanationDescriptionPosition = textExplanationWindowDescription.transform.localPosition;

        _storedExplanationWindowDescriptionWordWrap = textExplanationWindowDescription.wordWrapWidth;

        _storedWindowBackgroundDimensions = backgroundWindow.dimensions;

        _storedTutFingerRotation = tutFingerController.transform.localRotation;

        // The overlay starts hidden. It appears only when SetTutorialView activates it.
        goContent.SetActive(false);
    }

    private void Update()
    {
    }

    /// <summary>
    /// Places the four colliders so their inner edges touch the sphere's edges, which leaves only
    /// the sphere area open. For example, a sphere at y 2 with scale y 3 and a top collider 10 high
    /// puts the top collider at 2 + 1.5 + 5 = 8.5, with its lower edge at 3.5, the sphere's top.
    /// </summary>
    private void PositionCollider()
    {
        if (goContent != null && goContent.activeSelf && goSphere != null && goSphere.activeSelf)
        {
            topCollider.transform.localPosition = new Vector3(0f,
                                                              transformSphere.localPosition.y + transformSphere.localScale.y * 0.5f + topCollider.size.y * 0.5f);
            bottomCollider.transform.localPosition = new Vector3(0f,
                                                                 transformSphere.localPosition.y - transformSphere.localScale.y * 0.5f - bottomCollider.size.y * 0.5f);
            leftCollider.transform.localPosition = new Vector3(transformSphere.localPosition.x - transformSphere.localScale.x * 0.5f - leftCollider.size.x * 0.5f, 0f);
            rightCollider.transform.localPosition = new Vector3(transformSphere.localPosition.x + transformSphere.localScale.x * 0.5f + rightCollider.size.x * 0.5f, 0f);
        }
        else
        {
            // With no visible sphere, all four colliders meet at the sphere's centre without a
            // gap, so the whole screen is blocked.
            topCollider.transform.localPosition = new Vector3(0f, transformSphere.localPosition.y + topCollider.size.y * 0.5f);
            bottomCollider.transform.localPosition = new Vector3(0f, transformSphere.localPosition.y - bottomCollider.size.y * 0.5f);
            leftCollider.transform.localPosition = new Vector3(transformSphere.localPosition.x - leftCollider.size.x * 0.5f, 0f);
            rightCollider.transform.localPosition = new Vector3(transformSphere.localPosition.x + rightCollider.size.x * 0.5f, 0f);
        }
    }

    /// <summary>
    /// Uses the default pointer size of 3 by 3, the same default SetTutorialView uses.
    /// </summary>
    private void SetPointer(Vector3 pos)
    {
        SetPointer(pos, new Vector3(3f, 3f, 1f));
    }

    private void SetPointer(Vector3 pos, Vector3 scale)
    {
        // Keeps the sphere's own z, so only its screen position follows the target.
        transformSphere.position = new Vector3(pos.x, pos.y, transformSphere.position.z);

        transformSphere.localScale = scale;

        // Must run after the scale is set, because the collider offsets use the sphere's new
        // half-size.
        PositionCollider();

        // The finger starts 1.86 units left of and 3.4 below the target, or 1.86 right of and 3.4
        // above it when inverted, with z one lower than the sphere. The bool passed is the
        // opposite of the inversion flag.
        if (tutfingerInvertY)
            tutFingerController.StartAnimation(new Vector3(pos.x + 1.86f, pos.y + 3.4f, transformSphere.position.z - 1f), false);
        else
            tutFingerController.StartAnimation(new Vector3(pos.x - 1.86f, pos.y - 3.4f, transformSphere.position.z - 1f), true);
    }

    /// <summary>
    /// Static method to handle a tutorial step defined with a location.
    /// This method should only be called if there is a controller view instantiated which is the responsible for the defined location ONLY!!
    /// </summary>
    /// <param name="location">The location where this tutorial step is defined for</param>
    public static void HandleTutorial(string location)
    {
        TutorialManager instance = TutorialManager.instance;
        if (instance != null)
        {
            // Shows nothing when no step matches this location. The current overlay state is left
            // as it is.
            Hashtable htTutorial = instance.GetTutorialStep(location);

            if (htTutorial != null)
            {
                instance.SetTutorialView(htTutorial);
            }
        }
    }

    /// <summary>
    /// Returns the matching step for a location, or null. If `next` is given, that step is shown
    /// directly by id and null is returned. Saved progress supplies the current step name and the
    /// finished ids, and without progress nothing matches.
    /// </summary>
    public Hashtable GetTutorialStep(string location, string next = null)
    {
        Hashtable htUserData = SWUserData.shared.GetTutorialProgress();

        if (htUserData == null)
        {
            return null;
        }

        currentTutorialStep = SWHelper.SafeStringCast(htUserData["tutorialStep"]);
        ArrayList alFinishedIds = (ArrayList)htUserData["finishedIds"];

        if (next != null)
        {
            if (htTutorialData.ContainsKey(next))
            {
                SetTutorialView((Hashtable)htTutorialData[next]);
            }
            else
            {
                Debug.LogError("Tutorial ID '" + next + "' doesn't exist!");
            }
        }
        else
        {
            // Hashtable key order is not defined, so when several entries match, which one is
            // returned does not follow their order in the data. Entries without "requires" never
            // match.
            foreach (string currentId in htTutorialData.Keys)
            {
                Hashtable htCurrent = (Hashtable)htTutorialData[currentId];

                Hashtable htRequires = (Hashtable)htCurrent["requires"];
                if (htRequires != null)
                {
                    // Each requirement present must pass: tutorialStep equals the saved step,
                    // location or altLocation equals the argument, and unfinishedId is not yet
                    // finished. For example, with requirements A, "map", "store" and "x", a call
                    // for "store" at step A with finished ["y"] matches.
                    if(htRequires.ContainsKey("tutorialStep"))
                    {
                        string strTutorialStepCheck = SWHelper.SafeStringCast(htRequires["tutorialStep"]);
                        // A saved step of null never equals a required step, so entries that
                        // require a step stay hidden until progress has one.
                        if (!strTutorialStepCheck.Equals(currentTutorialStep))
                        {
                            continue;
                        }
                    }

                    if(htRequires.ContainsKey("location"))
                    {
                        string strlocationCheck = SWHelper.SafeStringCast(htRequires["location"]);
                        if (!strlocationCheck.Equals(location))
                        {
                            if(htRequires.ContainsKey("altLocation"))
                            {
                                string stringAltLocationCheck = SWHelper.SafeStringCast(htRequires["altLocation"]);
                                if (!stringAltLocationCheck.Equals(location))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }
                    }

                    // An entry whose unfinishedId appears in the finished list is skipped. With no
                    // finished list, the requirement always passes.
                    if(htRequires.ContainsKey("unfinishedId"))
                    {
                        string strId = SWHelper.SafeStringCast(htRequires["unfinishedId"]);
                        bool hit = false;
                        if (alFinishedIds != null && alFinishedIds.Count > 0)
                        {
                            foreach (string finishedStep in alFinishedIds)
                            {
                                if (finishedStep.Equals(strId))
                                {
                                    hit = true;
                                    break;
                                }
                            }
                        }

                        if (hit)
                        {
                            continue;
                        }
                    }


                    // Stores the table key as "id" in the shared entry. SetTutorialView uses it to
                    // start the view timer, track the step and set currentStepId.
                    if (!htCurrent.ContainsKey("id"))
                    {
                        htCurrent.Add("id", currentId);
                    }

                    return htCurrent;
                }
            }
        }

        return null;
    }

    public void SetTutorialView(Hashtable htData)
    {
        // A previous step's delayed hide would hide this one.
        StopAllCoroutines();
        // Each part of the step switches its own objects on or off, so anything a step omits is
        // hidden or reset rather than carried over from the previous step.
        goContent.SetActive(true);

        if (htData.ContainsKey("window"))
        {
            Hashtable htWindowData = (Hashtable)htData["window"];
            Vector3 windowPosition = Vector3.zero;

            goWindow.SetActive(true);

            if (htWindowData.ContainsKey("description"))
            {
                // A missing "placeholderDescription" casts to null, and the description is then
                // passed on with no placeholder table.
                Hashtable placeholderDescription = (Hashtable) htWindowData["placeholderDescription"];
                textWindowDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htWindowData["description"]), placeholderDescription);
            }

            if (htWindowData.ContainsKey("position"))
            {
                Hashtable htWindowPosition = (Hashtable)htWindowData["position"];
                float x = SWHelper.SafeFloatCast(htWindowPosition["x"]);
                float y = SWHelper.SafeFloatCast(htWindowPosition["y"]);
                windowPosition = goWindow.transform.localPosition = new Vector3(x, y, goWindow.transform.localPosition.z);
            }

            if(htWindowData.ContainsKey("button"))
            {
                Hashtable htButtonSettings = (Hashtable) htWindowData["button"];
                // The new button is parented to the window. Only buttons with a callback are
                // registered, and so only those are destroyed by RemoveCustomButtons. The key is
                // removed before adding because Hashtable.Add throws on a duplicate key.
                tk2dUIItem customBtn = Window.AddButtonToParent(htButtonSettings, goWindow.transform);

                if(htButtonSettings.ContainsKey("callback"))
                {
                    if (htButtonCallbacks.ContainsKey(customBtn))
                        htButtonCallbacks.Remove(customBtn);
                    
                    htButtonCallbacks.Add(customBtn, (Hashtable)htButtonSettings["callback"]);
                    // A click sends "WindowButtonCallback" to this object with the clicked item,
                    // which is then used as the lookup key.
                    customBtn.sendMessageTarget = gameObject;
                    customBtn.SendMessageOnClickMethodName = "WindowButtonCallback";
                }
            }

            // A size value of zero in either axis falls back to the prefab's stored dimension. For
            // example, {x: 0, y: 300} keeps the stored width and sets the height to 300. The
            // renderer bounds then give the world size used for the layout below.
            Vector3 size = Vector2.zero;
            if (htWindowData.ContainsKey("size"))
            {
                Hashtable htSize = (Hashtable)htWindowData["size"];
                float x = SWHelper.SafeFloatCast(htSize["x"]);
                if (x == 0)
                    x = _storedWindowBackgroundDimensions.x;
                
                float y = SWHelper.SafeFloatCast(htSize["y"]);
                if(y == 0)
                    y = _storedWindowBackgroundDimensions.y;
                

                backgroundWindow.dimensions = new Vector2(x, y);

                size = backgroundWindow.GetComponent<Renderer>().bounds.size;
            }
            else
            {
                backgroundWindow.dimensions = _storedWindowBackgroundDimensions;
                size = backgroundWindow.GetComponent<Renderer>().bounds.size;
            }
            // The description sits 0.4 below the window's top edge and 0.75 right of centre. Its
            // wrap width is the sprite width minus 60, so a width of 400 wraps at 340.
            textWindowDescription.transform.localPosition = new Vector3(0.75f, size.y * 0.5f - 0.4f, textWindowDescription.transform.localPosition.z);
            textWindowDescription.wordWrapWidth = (int) backgroundWindow.dimensions.x - 60;

            // Only "lycor" or "Lycor" switches to the second tutor. Any other value leaves both
            // tutor objects as they were, and an absent key shows the first tutor.
            if (htWindowData.ContainsKey("tutor"))
            {
                string strTutor = SWHelper.SafeStringCast(htWindowData["tutor"]);

                if (strTutor.Equals("lycor") || strTutor.Equals("Lycor"))
                {
                    goTutor1.SetActive(false);
                    goTutor2.SetActive(true);
                }
            }
            else
            {
                goTutor1.SetActive(true);
                goTutor2.SetActive(false);
            }

            // The active tutor is pinned to the window's top-left corner, 0.4 in from the left
            // edge and 0.52 down from the top.
            if (goTutor1.activeSelf)
                goTutor1.transform.localPosition = new Vector3(-(size.x * 0.5f) + 0.4f, size.y * 0.5f - 0.52f, goTutor1.transform.localPosition.z);
            if (goTutor2.activeSelf)
                goTutor2.transform.localPosition = new Vector3(-(size.x * 0.5f) + 0.4f, size.y * 0.5f - 0.52f, goTutor2.transform.localPosition.z);

            if(htWindowData.ContainsKey("explanation") && htWindowData["explanation"] != null)
            {
                goExplanationWindow.SetActive(true);
                goExplanationSign.SetActive(true);

                Hashtable placeholderExplanation = (Hashtable) htWindowData["placeholderExplanation"];
                textExplanationWindowDescription.text = SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htWindowData["explanation"]), placeholderExplanation);

                // With the sign hidden, the text is centred in its window. Otherwise it is
                // left-anchored back at its stored offset, beside the sign.
                if(htWindowData.ContainsKey("hideExplanationSign") && (bool)htWindowData["hideExplanationSign"])
                {
                    goExplanationSign.SetActive(false);

                    textExplanationWindowDescription.anchor = TextAnchor.MiddleCenter;
                    textExplanationWindowDescription.transform.localPosition = new Vector3(0f, 0f, textExplanationWindowDescription.transform.localPosition.z);
                }
                else
                {
                    textExplanationWindowDescription.anchor = TextAnchor.MiddleLeft;
                    textExplanationWindowDescription.transform.localPosition = _storedExplanationDescriptionPosition;
                }

                // Falls back to the stored wrap width so that a value set by one step does not
                // carry into the next.
                if (htWindowData.ContainsKey("explanationWordWrap"))
                {
                    textExplanationWindowDescription.wordWrapWidth = SWHelper.SafeIntCast(htWindowData["explanationWordWrap"]);
                }
                else
                {
                    textExplanationWindowDescription.wordWrapWidth = _storedExplanationWindowDescriptionWordWrap;
                }

                if (htWindowData.ContainsKey("explanationPosition"))
                {
                    Hashtable htWindowExplanationPosition = (Hashtable)htWindowData["explanationPosition"];
                    float x = SWHelper.SafeFloatCast(htWindowExplanationPosition["x"]);
                    float y = SWHelper.SafeFloatCast(htWindowExplanationPosition["y"]);
                    windowPosition = goExplanationWindow.transform.localPosition = new Vector3(x, y, goExplanationWindow.transform.localPosition.z);
                }
                else
                {
                    goExplanationWindow.transform.localPosition = _storedExplanationWindowPosition;
                }

                if (htWindowData.ContainsKey("explanationButton"))
                {
                    Hashtable htButtonSettings = (Hashtable)htWindowData["explanationButton"];
                    // The explanation button is parented to the main window, not the explanation
                    // window, and is registered for WindowButtonCallback the same way as the
                    // window button.
                    tk2dUIItem customBtn = Window.AddButtonToParent(htButtonSettings, goWindow.transform);

                    if (htButtonSettings.ContainsKey("callback"))
                    {
                        if (htButtonCallbacks.ContainsKey(customBtn))
                            htButtonCallbacks.Remove(customBtn);

                        htButtonCallbacks.Add(customBtn, (Hashtable)htButtonSettings["callback"]);
                        customBtn.sendMessageTarget = gameObject;
                        customBtn.SendMessageOnClickMethodName = "WindowButtonCallback";
                    }
                }
            }
            else
            {
                goExplanationWindow.SetActive(false);
            }
            
            if(htWindowData.ContainsKey("indicator"))
            {
                textWindowIndicator.gameObject.SetActive(true);

                Hashtable htIndicator = (Hashtable)htWindowData["indicator"];

                string cur = SWHelper.SafeStringCast(htIndicator["cur"]);
                string max = SWHelper.SafeStringCast(htIndicator["max"]);

                // Passes the cur and max strings as the #cur# and #max# placeholder values. For
                // example, cur "2" and max "5" fill the step counter with 2 and 5.
                textWindowIndicator.text = SWHelper.GetLocalizedPlaceholderExchangedString("step: #cur# / #max#", new Hashtable
                {
                    { "#cur#", cur },
                    { "#max#", max }
                });

                // Places the counter 0.9 above the window's bottom edge.
                textWindowIndicator.transform.localPosition = new Vector3(0f, -(size.y * 0.5f) + 0.9f, textWindowIndicator.transform.localPosition.z);
            }
            else
            {
                textWindowIndicator.gameObject.SetActive(false);
            }

            if (htData.ContainsKey("id"))
            {
                // The watched-time timer runs only for steps that show a window and have an id.
                // HandleCallback stops it and reports it.
                StartTimer(SWHelper.SafeStringCast(htData["id"]));
            }
        }
        else
        {
            goWindow.SetActive(false);
            goExplanationWindow.SetActive(false);
        }

        if (htData.ContainsKey("pointer"))
        {
            goSphere.SetActive(true);
            tutFingerController.gameObject.SetActive(true);

            Hashtable htPointerData = (Hashtable)htData["pointer"];

            // Pointer defaults when the data leaves them out: scale 3 by 3 on the ready button.
            Vector3 pScale = Vector3.one * 3f;
            POIReference pPointerPos = POIReference.ReadyButton;
            object pPointerData = null;

            
            // The inversion flag and the rotation must be set before SetPointer, which reads the
            // flag to choose where the finger starts.
            if (htPointerData.ContainsKey("invertFinger") && (bool)htPointerData["invertFinger"])
            {
                tutfingerInvertY = true;
                tutFingerController.transform.localRotation = Quaternion.Euler(0f, 0f, 150f);
            }
            else
            {
                tutfingerInvertY = false;
                tutFingerController.transform.localRotation = _storedTutFingerRotation;
            }
            
            if (htPointerData.ContainsKey("attachedPosition"))
            {
                string attachedPosStr = SWHelper.SafeStringCast(htPointerData["attachedPosition"]);
                // Enum.Parse throws on a name that is not a POIReference member, so positions must
                // match member names exactly, including case.
                pPointerPos = (POIReference)System.Enum.Parse(typeof(POIReference), attachedPosStr);

                if(htPointerData.ContainsKey("attachedPositionData"))
                    pPointerData = htPointerData["attachedPositionData"];
            }

            if (htPointerData.ContainsKey("scale"))
            {
                Hashtable htScale = (Hashtable)htPointerData["scale"];
                float x = SWHelper.SafeFloatCast(htScale["x"]);
                float y = SWHelper.SafeFloatCast(htScale["y"]);
                pScale = new Vector3(x, y, 1f);
            }

            if (htPointerData.ContainsKey("callback"))
            {
                // These are replaced only when present. A step with a pointer but no callback
                // keeps any callback left from an earlier step.
                htPointerCallback = (Hashtable) htPointerData["callback"];
            }

            if(htPointerData.ContainsKey("altCallback"))
            {
                htAlternativePointerCallback = (Hashtable) htPointerData["altCallback"];
            }

            SetPointer(GetPositionForPOIReference(pPointerPos, pPointerData), pScale);
        }
        else
        {
            goSphere.SetActive(false);
            tutFingerController.gameObject.SetActive(false);
            // A zero scale and an inactive sphere make PositionCollider close the hole at the
            // origin, so no input gets through.
            SetPointer(Vector3.zero, Vector3.zero);
        }

        if (htData.ContainsKey("highlight"))
        {
            goHighlight.SetActive(true);

            Hashtable htHighlightData = (Hashtable)htData["highlight"];

            Vector3 hScale = Vector3.one * 3f;
            POIReference hPos = POIReference.ReadyButton;
            object hPointerData = null;


            // Same resolution as the pointer: a named interface point, with optional extra data
            // such as a map location id, and a default scale of 3.
            if (htHighlightData.ContainsKey("attachedPosition"))
            {
                string attachedPosStr = SWHelper.SafeStringCast(htHighlightData["attachedPosition"]);
                hPos = (POIReference)System.Enum.Parse(typeof(POIReference), attachedPosStr);

                if (htHighlightData.ContainsKey("attachedPositionData"))
                    hPointerData = htHighlightData["attachedPositionData"];
            }

            if (htHighlightData.ContainsKey("scale"))
            {
                Hashtable htScale = (Hashtable)htHighlightData["scale"];
                float x = SWHelper.SafeFloatCast(htScale["x"]);
                float y = SWHelper.SafeFloatCast(htScale["y"]);
                hScale = new Vector3(x, y, 1f);
            }

            Vector3 posHighlight = GetPositionForPOIReference(hPos, hPointerData);
            // Only x and y follow the target. The highlight keeps its own depth.
            transformHighlight.position = new Vector3(posHighlight.x, posHighlight.y, transformHighlight.position.z);
            transformHighlight.localScale = hScale;
        }
        else
        {
            goHighlight.SetActive(false);
        }

        // Hiding is applied before showing, so an element listed in both ends up visible.
        if (htData.ContainsKey("hideInterface"))
        {
            ArrayList alHideInterface = (ArrayList) htData["hideInterface"];
            foreach (string poiReferenceStr in alHideInterface)
            {
                POIReference currentRef = (POIReference) System.Enum.Parse(typeof(POIReference), poiReferenceStr);
                SetVisibilityOfInterfaceElement(currentRef, false);
            }
        }

        if(htData.ContainsKey("showInterface"))
        {
            ArrayList alShowInterface = (ArrayList) htData["showInterface"];
            foreach (string poiReferenceStr in alShowInterface)
            {
                POIReference currentRef = (POIReference) System.Enum.Parse(typeof(POIReference), poiReferenceStr);
                SetVisibilityOfInterfaceElement(currentRef, true);
            }
        }

        if (htData.ContainsKey("hideBlackOverlay") && (bool)htData["hideBlackOverlay"])
            background.gameObject.SetActive(false);
        else
            background.gameObject.SetActive(true);

        if (htData.ContainsKey("id"))
        {
            // Every step with an id is tracked when shown, whether or not it has a window.
            SWTracking.trackEvent("TutorialManager:UserFlow:" + SWHelper.SafeStringCast(htData["id"]));
        }

        if (htData.ContainsKey("id"))
        {
            currentStepId = SWHelper.SafeStringCast(htData["id"]);
        }
        else
        {
            currentStepId = null;
        }
            
    }

    /// <summary>
    /// Handles an interface press with an id. A press that matches neither stored sender changes
    /// nothing. When the primary matches, both tables are cleared, so the alternative block cannot
    /// also fire on the same press.
    /// </summary>
    void InterfaceButtonCallback(string buttonId)
    {
        if (htPointerCallback != null)
        {
            // Only a matching press takes the callback's delay, hides the content or schedules
            // the hide.
            string idSender = SWHelper.SafeStringCast(htPointerCallback["sender"]);

            if (idSender != null && idSender.Equals(buttonId))
            {
                // A zero delay hides the overlay before the callback runs. A positive delay is
                // kept so that HandleCallback can pass it to the game action, and the hide is
                // scheduled at the end of this method.
                _actionProcessingDelay = GetActionDelay(htPointerCallback);
                if (_actionProcessingDelay == 0)
                    goContent.SetActive(false);

                Hashtable htCall = htPointerCallback;
                htPointerCallback = null;
                htAlternativePointerCallback = null;

                RemoveCustomButtons();
                HandleCallback(htCall);
            }
        }

        if (htAlternativePointerCallback != null)
        {
            string idSender = SWHelper.SafeStringCast(htAlternativePointerCallback["sender"]);

            if (idSender != null && idSender.Equals(buttonId))
            {
                _actionProcessingDelay = GetActionDelay(htAlternativePointerCallback);
                if (_actionProcessingDelay == 0)
                    goContent.SetActive(false);

                Hashtable htCall = htAlternativePointerCallback;
                htPointerCallback = null;
                htAlternativePointerCallback = null;

                RemoveCustomButtons();
                HandleCallback(htCall);
            }
        }

        // For example, an actionDelay of 0.5 starts a hide 0.49 seconds later. The field is then
        // reset so that later presses start from zero.
        if (_actionProcessingDelay > 0)
        {
            StartCoroutine(DelayedDeactivateContent(_actionProcessingDelay));
            _actionProcessingDelay = 0.0f;
        }
    }

    /// <summary>
    /// Lets the instance property search the scene again, for example after the old manager was
    /// destroyed with its scene.
    /// </summary>
    public static void ResetManager()
    {
        checkedForManager = false;
    }

    /// <summary>
    /// Static method which is used to which the current tutorial manager should process a button press with the specific id.
    /// </summary>
    /// <param name="buttonId">The button id which is used to process a specific tutorial step callback</param>
    public static void InterfaceButtonPressed(string buttonId)
    {
        TutorialManager instance = TutorialManager.instance;
        if(instance != null)
            instance.InterfaceButtonCallback(buttonId);
    }

    void WindowButtonCallback(tk2dUIItem uiItem)
    {
        // The clicked item is the key registered in SetTutorialView. The delay is read before the
        // buttons are removed, and it decides between an immediate hide and a delayed one, as with
        // interface presses.
        Hashtable currentCallback = (Hashtable)htButtonCallbacks[uiItem];
        _actionProcessingDelay = GetActionDelay(currentCallback);

        if (_actionProcessingDelay == 0)
            goContent.SetActive(false);
        
        if (currentCallback != null)
        {
            RemoveCustomButtons();
            HandleCallback(currentCallback);
        }

        if (_actionProcessingDelay > 0)
        {
            StartCoroutine(DelayedDeactivateContent(_actionProcessingDelay));
            _actionProcessingDelay = 0.0f;
        }
    }

    /// <summary>
    /// Waits 0.01 seconds less than the action delay, in scaled time through WaitForSeconds. For
    /// example, 0.5 gives 0.49. SetTutorialView's StopAllCoroutines cancels a pending hide when a
    /// new step appears.
    /// </summary>
    IEnumerator DelayedDeactivateContent(float delay)
    {
        yield return new WaitForSeconds(delay - 0.01f);
        goContent.SetActive(false);
        yield return null;
    }

    void HandleCallback(Hashtable htCallback)
    {
        // Stops and reports the view timer for the window being closed before anything else
        // changes.
        StopTimer();
        // Kept before the action runs, since an action may show the next step.
        string finishedStepId = currentStepId;
        currentStepId = null;

        // The new step is saved before the action runs, so a step the action shows through
        // GetTutorialStep already matches against the new progress.
        if (htCallback.ContainsKey("setTutorialStep"))
        {
            string strStep = SWHelper.SafeStringCast(htCallback["setTutorialStep"]);
            SWUserData.shared.SetTutorialStep(strStep);
        }

        if (htCallback.ContainsKey("action"))
        {
            // Uses "actionData", which may be absent and is then passed as null. The delayed
            // overload is chosen only when a positive delay was read from this callback.
            Hashtable htData = (Hashtable)htCallback["actionData"];

            if (_actionProcessingDelay > 0)
                WindowManager.ProcessGameAction(WindowManager.GetGameAction(SWHelper.SafeStringCast(htCallback["action"])),
                    _actionProcessingDelay, htData);
            else
                WindowManager.ProcessGameAction(WindowManager.GetGameAction(SWHelper.SafeStringCast(htCallback["action"])),
                    htData);
        }
        
        // The finished event uses the id captured before the action, so a step shown by the action
        // does not replace it.
        if(finishedStepId != null)
        {
            SWTracking.trackEvent("TutorialManager:FinishedTutorialId:" + finishedStepId);
        }
    }

    void RemoveCustomButtons()
    {
        if (htButtonCallbacks != null)
        {
            // Destroys every registered custom button after stopping tweens on its transform, then
            // empties the table so WindowButtonCallback finds nothing for stale items.
            foreach (tk2dUIItem customButton in htButtonCallbacks.Keys)
            {
                Go.killAllTweensWithTarget(customButton.transform);
                Destroy(customButton.gameObject);
            }

            htButtonCallbacks.Clear();
        }
    }

    /// <summary>
    /// A missing "actionDelay" means zero, which makes the callers hide the overlay at once.
    /// </summary>
    private float GetActionDelay(Hashtable htCallback)
    {
        if (htCallback.ContainsKey("actionDelay"))
            return SWHelper.SafeFloatCast(htCallback["actionDelay"]);

        return 0;
    }

    /// <summary>
    /// Resolves a named interface point to a world position for the pointer and highlight. Buttons
    /// inside animated windows go through GetOriginalPositionOfObject so that the pointer targets
    /// their resting place. Several cases add fixed offsets. Window-based cases return Vector3.zero
    /// when the window is not open, as do references without a case.
    /// </summary>
    public static Vector3 GetPositionForPOIReference(POIReference reference, object referenceData = null)
    {
        switch (reference)
        {
            case POIReference.ReadyButton:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonReady.transform);

            case POIReference.StartButton:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonRun.transform);

            case POIReference.BackButton:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonBottomBack.transform);

            case POIReference.LevelUpCharacterButton:
                return SWGM.shared.ssc.levelUpBarController.buttonLevelUpCharacter.transform.position;

            case POIReference.LevelUpMountButton:
                return SWGM.shared.ssc.levelUpBarController.buttonChangeCharacter.transform.position;

            case POIReference.ChangeCharacterButton:
                return SWGM.shared.ssc.levelUpBarController.buttonChangeCharacter.transform.position;
            
            case POIReference.ChangeMountButton:
                return SWGM.shared.ssc.levelUpBarController.buttonChangeMount.transform.position;

            case POIReference.ChangePetsButton:
                return SWGM.shared.ssc.levelUpBarController.buttonChangePet.transform.position + new Vector3(0f, 0.25f, 0f);

            case POIReference.OptionsButton:
                return SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonOptions.transform.position;

            case POIReference.ShopButton:
                return SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonShop.transform.position;

            case POIReference.DisplaySkulls:
                return SWGM.shared.ssc.goButtonSkulls.transform.position;
                
            case POIReference.DisplayGold:
                return SWGM.shared.ssc.goButtonCoins.transform.position;
                
            case POIReference.MessageDisplay:
                return SWGM.shared.ssc.messageDisplayController.transform.position;

            case POIReference.StatsOverview:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.statsOverview.transform) + new Vector3(3.37f, 4.66f, 0f);

            case POIReference.RankingsViewTab1:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.goRankingsTab1.transform);

            case POIReference.RankingsViewTab2:
                return GetOriginalPositionOfObject(SWGM.shared.ssc.goRankingsTab2.transform);

            // referenceData is read as the map location id. With no current map controller the
            // result is the origin.
            case POIReference.MapLocation:
                MapController mCont = MapController.current;
                if(mCont != null)
                {
                    string locationId = SWHelper.SafeStringCast(referenceData);
                    return mCont.GetMapLocationPosition(locationId);
                }
                return Vector3.zero;

            case POIReference.PopUpClaim:
                PopUpMapLocation locPop = (PopUpMapLocation) PopUp.currentActivePopUp;
                if(locPop != null)
                {
                    // Points at the claim button while it is shown, and at the close button
                    // otherwise.
                    if (locPop.buttonClaim != null && locPop.buttonClaim.gameObject.activeSelf)
                    {
                        return locPop.buttonClaim.transform.position;
                    }
                    else
                    {
                        return locPop._closeButtonX.transform.position;
                    }
                }

                return Vector3.zero;

            case POIReference.RewardWindowOk:
                WindowReward rewardWin = WindowManager.current.GetComponentInChildren<WindowReward>();
                if (rewardWin != null)
                    return rewardWin.buttonConfirm.transform.position;

                return Vector3.zero;

            case POIReference.RewardWindowTreasureChest:
                WindowReward rewardWindow = WindowManager.current.GetComponentInChildren<WindowReward>();
                if (rewardWindow != null)
                    return rewardWindow.saTreasureChest.transform.position + new Vector3(0f, 2.5f, 0f);

                return Vector3.zero;
                
            case POIReference.TextInputWindowTextField:
                WindowInputText txtWindow = WindowManager.current.GetComponentInChildren<WindowInputText>();
                if (txtWindow != null)
                    return txtWindow.textInput.transform.position;

                return Vector3.zero;

            case POIReference.TextInputWindowOk:
                WindowInputText txtWindowo = WindowManager.current.GetComponentInChildren<WindowInputText>();
                if (txtWindowo != null)
                    return txtWindowo.buttonConfirm.transform.position;

                return Vector3.zero;
                
            case POIReference.LiveStockWindowArrowRight:
                WindowLiveStock winNextLiveStock = WindowManager.current.GetComponentInChildren<WindowLiveStock>();
                if (winNextLiveStock != null)
                    return winNextLiveStock.trNextButton.position + new Vector3(-0.07f, 0.09f, 0f);

                return Vector3.zero;

            case POIReference.LiveStockWindowArrowLeft:
                WindowLiveStock winPreviousLiveStock = WindowManager.current.GetComponentInChildren<WindowLiveStock>();
                if (winPreviousLiveStock != null)
                    return winPreviousLiveStock.trPreviousButton.position + new Vector3(-0.07f, 0.09f, 0f);

                return Vector3.zero;

            case POIReference.LiveStockWindowSummon:
                WindowLiveStock winSummonLiveStock = WindowManager.current.GetComponentInChildren<WindowLiveStock>();
                if (winSummonLiveStock != null)
                    return winSummonLiveStock.goButtonSummon.transform.position + new Vector3(0f, 0.1f, 0f);

                return Vector3.zero;

            case POIReference.LiveStockWindowClose:
                WindowLiveStock winCloseLiveStock = WindowManager.current.GetComponentInChildren<WindowLiveStock>();
                if (winCloseLiveStock != null)
                    return winCloseLiveStock.buttonCloseX.transform.position;

                return Vector3.zero;

            case POIReference.PetDetailsWindowSelect:
                WindowPetDetails petWindow = WindowManager.current.GetComponentInChildren<WindowPetDetails>();
                if (petWindow != null)
                    return petWindow.buttonToggleSelect.transform.position;

                return Vector3.zero;

            case POIReference.PetDetailsWindowOk:
                WindowPetDetails petWindow1 = WindowManager.current.GetComponentInChildren<WindowPetDetails>();
                if (petWindow1 != null)
                    return petWindow1.buttonOk.transform.position;

                return Vector3.zero;

            case POIReference.LevelUpOverviewWindowLevelUpCharacter:
                WindowLevelUpOverview winLevelUp = WindowManager.current.GetComponentInChildren<WindowLevelUpOverview>();
                if (winLevelUp != null)
                    return winLevelUp.cardCharacter.buttonPurchase.transform.position;

                return Vector3.zero;

            case POIReference.LevelUpOverviewWindowLevelUpMount:
                WindowLevelUpOverview winLevelUp1 = WindowManager.current.GetComponentInChildren<WindowLevelUpOverview>();
                if (winLevelUp1 != null)
                    return winLevelUp1.cardMount.buttonPurchase.transform.position;

                return Vector3.zero;

            case POIReference.LevelUpOverviewWindowSecondPet:
                WindowLevelUpOverview winLevelUp2 = WindowManager.current.GetComponentInChildren<WindowLevelUpOverview>();
                if (winLevelUp2 != null)
                    return winLevelUp2.buttonBuySecondPet.transform.position + new Vector3(0f, 1.2f, 0f);

                return Vector3.zero;

            case POIReference.LevelUpOverviewWindowBonus:
                WindowLevelUpOverview winLevelUp3 = WindowManager.current.GetComponentInChildren<WindowLevelUpOverview>();
                if (winLevelUp3 != null)
                    return winLevelUp3.GetComponentInChildren<StatsController>().transform.position + new Vector3(0f, 1f, 0f);

                return Vector3.zero;

            case POIReference.LevelUpOverviewWindowClose:
                WindowLevelUpOverview winLevelUp4 = WindowManager.current.GetComponentInChildren<WindowLevelUpOverview>();
                if (winLevelUp4 != null)
                    return winLevelUp4.buttonCloseX.transform.position;

                return Vector3.zero;

            case POIReference.LevelUpWindowClose:
                WindowLevelUp winLevelUpBonus = WindowManager.current.GetComponentInChildren<WindowLevelUp>();
                if (winLevelUpBonus != null)
                    return winLevelUpBonus.goButtonOk.transform.position;

                return Vector3.zero;
                
            case POIReference.MapContinueButton:
                return MapController.current.buttonContinue.transform.position;
                
            case POIReference.CheckBoxPowerUpsStartDash:
                return SWGM.shared.ssc.ppuStoreController.GetPPUElementController("PPU_STARTDASH").checkbox.transform.position;

            case POIReference.GROUPTopRightInterface:
                return SWGM.shared.ssc.rvGeneralRightInterfaceController.GetTopRightInterfacePosition();

            default:
                Debug.LogWarning("POIReference not found!");
                return Vector3.zero;
        }
    }

    /// <summary>
    /// Shows or hides interface elements by name. The GROUP cases switch several elements together:
    /// for example, GROUPLowerCenterInterface changes both the ready and the run button. Names with
    /// no case, such as MapLocation, only log a warning. LevelUpMountButton changes nothing.
    /// </summary>
    public static void SetVisibilityOfInterfaceElement(POIReference interfaceElement, bool show = false)
    {
        switch (interfaceElement)
        {
            case POIReference.ReadyButton:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonReady.gameObject.SetActive(show);
                break;
            case POIReference.StartButton:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonRun.gameObject.SetActive(show);
                break;
            case POIReference.BackButton:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonBottomBack.gameObject.SetActive(show);
                break;
            case POIReference.LevelUpCharacterButton:
                SWGM.shared.ssc.levelUpBarController.buttonLevelUpCharacter.gameObject.SetActive(show);
                break;
            case POIReference.LevelUpMountButton:
                break;
            case POIReference.ChangeCharacterButton:
                SWGM.shared.ssc.levelUpBarController.buttonChangeCharacter.gameObject.SetActive(show);
                break;
            case POIReference.ChangeMountButton:
                SWGM.shared.ssc.levelUpBarController.buttonChangeMount.gameObject.SetActive(show);
                break;
            case POIReference.ChangePetsButton:
                SWGM.shared.ssc.levelUpBarController.buttonChangePet.gameObject.SetActive(show);
                break;
            case POIReference.OptionsButton:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonOptions.gameObject.SetActive(show);
                break;
            case POIReference.ShopButton:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonShop.gameObject.SetActive(show);
                break;
            case POIReference.StatsOverview:
                SWGM.shared.ssc.statsOverview.gameObject.SetActive(show);
                break;
            // The login badge is checked for null here and in the middle-left group, so scenes
            // without it are skipped without error.
            case POIReference.FacebookBadge:
                if (SWGM.shared.ssc.facebookLoginBadge != null)
                    SWGM.shared.ssc.facebookLoginBadge.gameObject.SetActive(show);
                break;
            case POIReference.RankingsView:
                SWGM.shared.ssc.viewRankings.SetActive(show);
                break;
            case POIReference.StoreView:
                SWGM.shared.ssc.viewStore.SetActive(show);
                break;
            case POIReference.DisplaySkulls:
                SWGM.shared.ssc.goButtonSkulls.SetActive(show);
                break;
            case POIReference.DisplayGold:
                SWGM.shared.ssc.goButtonCoins.SetActive(show);
                break;
            case POIReference.DisplayMails:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonMails.gameObject.SetActive(show);
                break;
            case POIReference.DisplayMissions:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonMission.gameObject.SetActive(show);
                break;
            case POIReference.MessageDisplay:
                SWGM.shared.ssc.messageDisplayController.SetIsVisible(show);
                break;

            // group
            case POIReference.GROUPLowerLeftInterface:
                SWGM.shared.ssc.levelUpBarController.buttonLevelUpCharacter.gameObject.SetActive(show);
                SWGM.shared.ssc.levelUpBarController.buttonChangeCharacter.gameObject.SetActive(show);
                SWGM.shared.ssc.levelUpBarController.buttonChangeMount.gameObject.SetActive(show);
                SWGM.shared.ssc.levelUpBarController.buttonChangePet.gameObject.SetActive(show);
                break;
            case POIReference.GROUPLowerCenterInterface:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonReady.gameObject.SetActive(show);
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonRun.gameObject.SetActive(show);
                break;
            case POIReference.GROUPLowerRightInterface:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonOptions.gameObject.SetActive(show);
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonShop.gameObject.SetActive(show);
                break;
            case POIReference.GROUPMiddleLeftInterface:
                SWGM.shared.ssc.statsOverview.gameObject.SetActive(show);
                if (SWGM.shared.ssc.facebookLoginBadge != null)
                    SWGM.shared.ssc.facebookLoginBadge.gameObject.SetActive(show);
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonBottomBack.gameObject.SetActive(show);
                break;
            case POIReference.GROUPMiddleRightInterface:
                SWGM.shared.ssc.viewRankings.SetActive(show);
                SWGM.shared.ssc.viewStore.SetActive(show);
                break;
            case POIReference.GROUPTopLeftInterface:
                SWGM.shared.ssc.goButtonSkulls.SetActive(show);
                SWGM.shared.ssc.goButtonCoins.SetActive(show);
                break;
            case POIReference.GROUPTopRightInterface:
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonMails.gameObject.SetActive(show);
                SWGM.shared.ssc.rvGeneralRightInterfaceController.buttonMission.gameObject.SetActive(show);
                break;
            case POIReference.GROUPTopCenterInterface:
                SWGM.shared.ssc.messageDisplayController.SetIsVisible(show);
                PlayphoneWrapper.ShowPlayphoneButton(show);
                break;
            default:
                Debug.LogWarning("POIReference not found!");
                break;
        }
    }

    /// <summary>
    /// Returns where an object sits once its window has finished its appearance animation. It walks
    /// up from the object itself to the first OnWindowAppearanceController and adds that window's
    /// remaining offset. For example, a window resting at y 0 but now at y -5 shifts a button at
    /// (2, -3) to (2, 2). With no controller, the position is unchanged.
    /// </summary>
    public static Vector3 GetOriginalPositionOfObject(Transform trObject)
    {
        Transform trParent = trObject;
        OnWindowAppearanceController wAppearanceController = null;
        while (trParent != null && wAppearanceController == null)
        {
            wAppearanceController = trParent.GetComponent<OnWindowAppearanceController>();
            trParent = trParent.parent;
        }
        Vector3 originalWindowPosition = Vector3.zero;
        if (wAppearanceController != null)
        {
            originalWindowPosition = wAppearanceController.origPosition -
                                     wAppearanceController.transform.position;
        }

        Vector3 buttonPositionBeforeAnimation = trObject.position + originalWindowPosition;

        return buttonPositionBeforeAnimation;
    }

    /// <summary>
    /// Uses real time, so the reported duration does not depend on time scale. A new step
    /// overwrites any timer that was not stopped without reporting it.
    /// </summary>
    private void StartTimer(string nameTimer)
    {
        timerRequest = Time.realtimeSinceStartup;
        timerName = nameTimer;
    }

    private void StopTimer()
    {
        // Reports once per started timer. Clearing the name makes later calls do nothing until
        // StartTimer runs again.
        if (timerName != null)
        {
            float totalWatchedTime = Time.realtimeSinceStartup - timerRequest;
            SWTracking.trackEvent("TutorialManager:ViewsWatchedTimes(seconds):" + timerName, totalWatchedTime);
            timerName = null;
        }
    }
}
