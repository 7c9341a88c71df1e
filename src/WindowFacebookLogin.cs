/*
 * Shows a window headed "Facebook" and has its badge controller fill its content on Start.
 */
using UnityEngine;

public class WindowFacebookLogin : Window 
{
    //Objects
    public tk2dTextMesh textHeadline;    
    public FacebookBadgeController badgeController;
    
    public override void Start()
    {
        base.Start();
        textHeadline.text = "Facebook";
        badgeController.SetContent();
    }
}
