/*
 * Slides an interface element off screen while a window is open and back when it closes. Start
 * records the element's position and derives an off-screen target for its direction.
 * OnWindowAppears and OnWindowDisappears tween between the two, so both rely on Start having run.
 * Elements of type None are toggled instead.
 */
using UnityEngine;

public class OnWindowAppearanceController : MonoBehaviour
{
	private void Awake()
	{
		this.windowManager = WindowManager.current;
	}

	private void Start()
	{
		this.origPosition = base.transform.position;
		// Targets move by one full screen extent per axis; with extents 20 by 12,
		// DisappearUpperLeft goes to the start plus (-20, 12, 0). Types without a case here keep
		// the zero default target.
		Rect screenExtents = SWGM.shared.guiCamera.ScreenExtents;
		switch (this.appearanceType)
		{
		case AppearanceAnimationType.DisappearUpperLeft:
			this.targetPosition = this.origPosition + new Vector3(-screenExtents.width, screenExtents.height, 0f);
			break;
		case AppearanceAnimationType.DisappearUpperRight:
			this.targetPosition = this.origPosition + new Vector3(screenExtents.width, screenExtents.height, 0f);
			break;
		case AppearanceAnimationType.DisappearMiddleLeft:
			this.targetPosition = this.origPosition + new Vector3(-screenExtents.width, 0f, 0f);
			break;
		case AppearanceAnimationType.DisappearMiddleRight:
			this.targetPosition = this.origPosition + new Vector3(screenExtents.width, 0f, 0f);
			break;
		case AppearanceAnimationType.DisappearUpperCenter:
			this.targetPosition = this.origPosition + new Vector3(0f, screenExtents.height, 0f);
			break;
		case AppearanceAnimationType.DisappearLowerLeft:
			this.targetPosition = this.origPosition + new Vector3(-screenExtents.width, -screenExtents.height, 0f);
			break;
		case AppearanceAnimationType.DisappearLowerCenter:
			this.targetPosition = this.origPosition + new Vector3(0f, -screenExtents.height, 0f);
			break;
		case AppearanceAnimationType.DisappearLowerRight:
			this.targetPosition = this.origPosition + new Vector3(screenExtents.width, -screenExtents.height, 0f);
			break;
		}
	}

	public void OnWindowAppears()
	{
		// None elements (no direction) are just hidden and shown again, with no tween.
		if (this.appearanceType == AppearanceAnimationType.None)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			GoTweenConfig goTweenConfig = new GoTweenConfig();
			goTweenConfig.easeType = GoEaseType.CubicIn;
			goTweenConfig.vector3Prop("position", this.targetPosition, false);
			// Tweens to an absolute world position, eased in, over the shared static duration,
			// which is one second unless changed.
			Go.to(base.transform, OnWindowAppearanceController.duration, goTweenConfig);
		}
	}

	public void OnWindowDisappears()
	{
		if (this.appearanceType == AppearanceAnimationType.None)
		{
			base.gameObject.SetActive(true);
		}
		else
		{
			GoTweenConfig goTweenConfig = new GoTweenConfig();
			// When another window is current, the return tween is delayed by Window.duration.
			if (this.windowManager.curWindow != null)
			{
				goTweenConfig.delay = Window.duration;
			}
			goTweenConfig.easeType = GoEaseType.CubicOut;
			goTweenConfig.vector3Prop("position", this.origPosition, false);
			Go.to(base.transform, OnWindowAppearanceController.duration, goTweenConfig);
		}
	}

	private void OnDestroy()
	{
		// Kills running slide tweens so none targets a destroyed transform.
		Go.killAllTweensWithTarget(base.transform);
	}

	public AppearanceAnimationType appearanceType;

	public Vector3 origPosition = Vector3.zero;

	public Vector3 targetPosition = Vector3.zero;

	private WindowManager windowManager;

	public static float duration = 1f;
}
