/*
 * Runs the flying-mode backdrop. A full-screen background sprite fades through a tweened
 * colorAlpha that Update copies into the sprite. A cloud effect is tweened between its set local
 * position and a spot above the screen. Rain is switched on and off around boss fights, and a
 * camera effect is shown opposite to Show and Hide. Pause and resume only act while the mode is
 * active.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class FlyingModeController : MonoBehaviour {

	public tk2dSprite spriteBackground;
	public GameObject GOCloudEffect;
	public ParticleSystem psClouds;
	public GameObject GORain;
	
	private Vector3 origCloudPosition = Vector3.zero;
	private Vector3 offscreenCloudPosition = Vector3.zero;
	
	private Camera cam;
	private bool colorFadeInProgress = false;
	public GameObject GOCamEffect;
	
	protected bool isActive;
	protected bool isPaused;
	
	private float _colorAlpha;
	public float colorAlpha
    {
        get { return _colorAlpha; }
        set { _colorAlpha = value; }
    }
	
	void OnPauseGame()
	{
		// While inactive, pause does nothing and isPaused stays unchanged.
		if (!isActive) { return; }
		
		SWHelper.PauseAllTweensForObject(this);
    	SWHelper.PauseAllTweensForObject(GOCloudEffect.transform);
    	
    	isPaused = true;
	}
	
	void OnResumeGame()
	{
		if (!isActive) { return; }
		
		SWHelper.ResumeAllTweensForObject(this);
    	SWHelper.ResumeAllTweensForObject(GOCloudEffect.transform);
    	
    	isPaused = false;
	}
	
	// Use this for initialization
	void Start () {
		
		
		cam = SWGM.shared.mainCamera;
		// Scales the background from the camera's orthographic size and aspect, divided by the
		// sprite's untrimmed extents, so trimmed edges do not change the size.
		float scaleHeight = (cam.orthographicSize * 2) / spriteBackground.GetUntrimmedBounds().extents.x;
		float scaleWidth = (cam.orthographicSize / cam.aspect) * 2 / spriteBackground.GetUntrimmedBounds().extents.y;
		spriteBackground.transform.localScale = new Vector3(scaleHeight, scaleWidth, 1);
		
		// Starts fully transparent; FadeInBackground brings it in.
		spriteBackground.color = new Color(1, 1, 1, 0);
		
		origCloudPosition = GOCloudEffect.transform.localPosition;
		// 2 * orthographicSize is one screen height, e.g. size 5 places the clouds at local y 10.
		offscreenCloudPosition = new Vector3(origCloudPosition.x, 2 * cam.orthographicSize, origCloudPosition.z); // Initial y offscreen for the cloud effect
		
		GOCloudEffect.transform.localPosition = offscreenCloudPosition;
		
		if (SWGM.shared.OptionsLowSpecsEnabled)
		{
			Destroy(GORain);
			GORain = null;
		}
		
		// Hide rain effect per default at start
		if (GORain != null)
			{ GORain.SetActive(false); }
	}
	
	void Update ()
	{
		if (isPaused) { return; }
		
		// The tween only changes colorAlpha, so the sprite changes only while this copies the
		// value over during a fade.
		if (colorFadeInProgress)
		{
			spriteBackground.color = new Color(1, 1, 1, colorAlpha);
		}
	}
	
	public void Show()
	{
		isActive = true;
		spriteBackground.gameObject.SetActive(true);
		GOCloudEffect.SetActive(true);
		
		if (GOCamEffect != null)
			{ GOCamEffect.SetActive(false); }
		
		
	}
	
	public void Hide() 
	{
		isActive = false;
		spriteBackground.gameObject.SetActive(false);
		GOCloudEffect.SetActive(false);
		
		if (GOCamEffect != null)
			{ GOCamEffect.SetActive(true); }
	}
	
	/// <summary>
	/// Starts at alpha 1 whatever the current value; on completion the flag is cleared and alpha is
	/// set to exactly 0.
	/// </summary>
	public void FadeOutBackground (float duration)
	{
		colorFadeInProgress = true;
		colorAlpha = 1;
		
		GoTweenConfig colorConfig = new GoTweenConfig();
		colorConfig.setEaseType(GoEaseType.Linear);
		colorConfig.floatProp("colorAlpha", 0, false);
		colorConfig.onComplete(delegate(AbstractGoTween obj) {
			FadeOutFinished();
		});
		
		Go.to(this, duration, colorConfig);
	}
	
	private void FadeOutFinished()
	{
		colorFadeInProgress = false;
		spriteBackground.color = new Color(1, 1, 1, 0);
	}
	
	public void FadeInBackground(float duration) 
	{
		colorFadeInProgress = true;
		colorAlpha = 0;
		
		GoTweenConfig colorConfig = new GoTweenConfig();
		colorConfig.setEaseType(GoEaseType.Linear);
		colorConfig.floatProp("colorAlpha", 1, false);
		colorConfig.onComplete(delegate(AbstractGoTween obj) {
			FadeInFinished();
		});
		
		Go.to(this, duration, colorConfig);
	}
	
	private void FadeInFinished()
	{
		colorFadeInProgress = false;
		spriteBackground.color = new Color(1, 1, 1, 1);
	}
	
	public void FadeInClouds(float duration)
	{
		GoTweenConfig tweenConfig = new GoTweenConfig();
		tweenConfig.setEaseType(GoEaseType.CubicOut);
		tweenConfig.vector3Prop("localPosition", origCloudPosition, false);
		
		Go.to(GOCloudEffect.transform, duration, tweenConfig);
	}
	
	public void FadeOutClouds(float duration)
	{
		GoTweenConfig tweenConfig = new GoTweenConfig();
		tweenConfig.setEaseType(GoEaseType.CubicIn);
		tweenConfig.vector3Prop("localPosition", offscreenCloudPosition, false);
		
		Go.to(GOCloudEffect.transform, duration, tweenConfig);
	}
	
	public void FadeBackgroundColorIn(Color targetColor, float duration, bool snapBack = true)
	{
		// The colour is taken at call time, so a call made during another colour tween snaps back
		// to that colour midway.
		Color originalColor = spriteBackground.color;
		
		Go.to(spriteBackground, duration, new GoTweenConfig()
				.colorProp("color", targetColor, false)
				.setEaseType(GoEaseType.Linear)
				);
				
		if (snapBack)
		{
			// Delayed by duration, so with duration 2 the target colour is reached at 2 s and the
			// original is back at 3 s.
			Go.to(spriteBackground, duration * 0.5f, new GoTweenConfig()
				.setDelay(duration)
				.colorProp("color", originalColor, false)
				.setEaseType(GoEaseType.Linear)
				);
		}
	}
	
	public void OnStartBossFight()
	{
		if (GORain != null)
			{ GORain.SetActive(true); }
	}
	
	public void OnFinishBossFight()
	{
		if (GORain != null)
			{ GORain.SetActive(false); }
	}
}
