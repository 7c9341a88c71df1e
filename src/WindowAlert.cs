/*
 * Popup with a headline, a description and an OK button that closes it. An optional target and
 * method name stored by SetRetry are invoked with SendMessage once the pop-out finishes.
 */
using UnityEngine;

public class WindowAlert : Window {

    public tk2dTextMesh textHeadline;
    public tk2dTextMesh textDescription;
    public tk2dUIItem buttonOk;

    private GameObject retrySender;
    private string retryMethodName;
    private object retryMethodParam;

    #region Window callbacks

    private void ButtonOkPressed()
    {
        popOut();
    }

    /// <summary>
    /// With a parameter the stored method gets it; otherwise it is called without one. Nothing is
    /// sent without a sender or a method name.
    /// </summary>
    public override void OnPopOutFinished()
    {
        if (retrySender != null)
        {
            if (retryMethodParam != null)
            {
                retrySender.SendMessage(retryMethodName, retryMethodParam);
            }
            else if (retryMethodName != null)
            {
                retrySender.SendMessage(retryMethodName);
            }
        }
    }
    #endregion

    #region methods
    public void SetContent(string headline, string description)
    {
        SetContent(headline, description, null);
    }

    public void SetContent(string headline, string description, string buttonText)
    {
        // Each text is used both as the localization key and as its fallback; the SetContentRaw
        // overloads skip localization.
        textHeadline.text = Lang.GetText(SWGM.constants.LocDefault, headline, headline);
        textDescription.text = Lang.GetText(SWGM.constants.LocDefault, description, description);

        if (buttonText != null)
        {
            tk2dTextMesh tmpButtonText = buttonOk.GetComponentInChildren<tk2dTextMesh>();
            tmpButtonText.text = Lang.GetText(SWGM.constants.LocDefault, buttonText, buttonText);
        }
    }

    public void SetContentRaw(string headline, string description, string buttonText)
    {
        textHeadline.text = headline;
        textDescription.text = description;

        if (buttonText != null)
        {
            tk2dTextMesh tmpButtonText = buttonOk.GetComponentInChildren<tk2dTextMesh>();
            tmpButtonText.text = buttonText;
        }
    }

    public void SetContentRaw(string headline, string description)
    {
        SetContentRaw(headline, description, null);
    }

    /// <summary>
    /// Same as SetRetry; the stored call runs after the OK button closes the window.
    /// </summary>
    public void SetButtonCallback(GameObject sender, string method, object param = null)
    {
        SetRetry(sender, method, param);
    }

    public void SetRetry(GameObject sender, string method, object param = null)
    {
        retrySender = sender;
        retryMethodName = method;
        retryMethodParam = param;
    }
    #endregion
}
