/*
 * An alert window that appears without a tween and closes on the first touch anywhere.
 */
using System;
using DarkTonic.MasterAudio;
using HedgehogTeam.EasyTouch;
using UnityEngine;

public class WindowTutorial : WindowAlert
{
    #region Members
    public tk2dSprite image;

    [HideInInspector]
    public string trackingEventName;
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();

        BoxCollider boxCollider = GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            // don't react on touch too early, tween animation will enlarge the WindowTutorial size every frame)
            boxCollider.size = new Vector3(100f, 100f, 0f);
        }

        unloadUnusedResourcesOnDestroy = false;
    }

    /// <summary>
    /// Touch handling is tied to the enabled state. Any EasyTouch touch-start pops the window out,
    /// and OnDisable removes the handler.
    /// </summary>
    private void OnEnable()
    {
        EasyTouch.On_TouchStart += On_TouchStart;
    }

    private void OnDisable()
    {
        EasyTouch.On_TouchStart -= On_TouchStart;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion
    #region Event Buttons
    void On_TouchStart(Gesture gesture)
    {
        popOut();
    }

    private void OnWindowTouched()
    {
        popOut();
    }

    /// <summary>
    /// Shows instantly: it restores the original scale, counts the window as active, unlocks it and
    /// runs the pop-in callback straight away.
    /// </summary>
    public override void popIn()
    {
        transform.localScale = origScale;

        Window.countWindowsActive++;
        Unlock();
        OnPopInFinished();
        isPoppingIn = false;

        windowManager.SetBackground();
    }

    public override void popOut()
    {
        Lock();

        // The flag makes repeated touches close the window only once, so the active count drops
        // only once.
        if (isPoppingOut == true)
            return;

        Window.countWindowsActive--;
        isPoppingOut = true;

        // Moved up by one screen height to take it out of view instead of animating it. The
        // manager is then told, and the callback runs immediately.
        transform.position += new Vector3(0f, SWGM.shared.guiCamera.ScreenExtents.height, 0f);
        windowManager.WindowPoppedOut(this, false);
        windowManager.SetBackground();

        OnPopOutFinished();
    }
    #endregion

    #region PopOut Callback
    public override void OnPopOutFinished()
    {
        if (!string.IsNullOrEmpty(trackingEventName))
        {
            SWTracking.trackEvent(trackingEventName);
        }
        
        base.OnPopOutFinished();
        windowManager.EnableBackground(true);
    }
    #endregion

    #region Window Type
    public override string GetWindowType()
    {
        return "WindowTutorial";
    }
    #endregion
}
