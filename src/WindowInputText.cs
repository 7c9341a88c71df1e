
/// <summary>
/// A confirm window with a text field. On start it localizes its info text and listens for edits.
/// While open, it reports focus changes, text edits and the confirm press to the tutorial system.
/// When the close finishes, the entered text becomes the confirm method's parameter before the base
/// close handling runs.
/// </summary>
public class WindowInputText : WindowConfirm
{

    public tk2dUITextInput textInput;
    public tk2dTextMesh textInfo;

    #region SYSTEM

    /// <summary>
    /// The focus state seen on the last frame. Update compares it with the field, so the tutorial
    /// gets one event per change, not one per frame.
    /// </summary>
    bool _isFocus = false;
    public override void Start()
    {
        base.Start();
        textInfo.text = SWHelper.GetLocalizedString(textInfo.text);
        textInput.OnTextChange += OnTextChanged;

    }
    public override void Update()
    {
        base.Update();

        if (_isFocus != textInput.IsFocus)
        {
            if (textInput.IsFocus)
                TutorialManager.InterfaceButtonPressed("Window:TextInput:HasFocus");
            else
                TutorialManager.InterfaceButtonPressed("Window:TextInput:LostFocus");

            _isFocus = textInput.IsFocus;
        }
    }
    public override void OnPopInFinished()
    {
        TutorialManager.HandleTutorial("windowOpenedTextInput");

        base.OnPopInFinished();
    }
    public override void OnPopOutFinished()
    {
        confirmMethodParam = textInput.Text;

        base.OnPopOutFinished();
    }
    #endregion

    void OnTextChanged(tk2dUITextInput ti)
    {
        TutorialManager.InterfaceButtonPressed("Window:TextInput:TextChanged");
    }

    public override void ButtonConfirmPressed()
    {
        base.ButtonConfirmPressed();

        TutorialManager.InterfaceButtonPressed("Window:TextInput:Close");
    }

}
