/*
 * Controls a mount drawn with Spine: it applies the user's mount skin, switches looping or
 * one-shot animations on track 0 of the mount and the optional wings, and pauses by zeroing their
 * time scale. Start picks the skin and switches to idle if the player controller is idle or
 * running. Other code can set setIdleInUpdate to get the idle switch on the next frame instead.
 */
using UnityEngine;

public class MountController : MonoBehaviour
{
	private void Awake()
	{
	}

	private void Start()
	{
		if (this.skeletonMount != null)
		{
			// Standalone game scenes use the editor skin; resetting the slots to the setup pose
			// makes the new skin's attachments show.
			this.skeletonMount.skeleton.SetSkin((!SWGM.shared.isGameSceneStandalone) ? SWUserData.shared.GetMountAnimationSkin() : SWUserData.shared.GetMountAnimationSkinEditor());
			this.skeletonMount.skeleton.SetSlotsToSetupPose();
		}
		if (this.pc != null && (this.pc.moveMode == MoveMode.Idle || this.pc.moveMode == MoveMode.Running))
		{
			this.PlayAnimationIdle();
		}
	}

	private void Update()
	{
		// One-shot flag, cleared after a single idle switch.
		if (this.setIdleInUpdate)
		{
			this.PlayAnimationIdle();
			this.setIdleInUpdate = false;
		}
	}

	public void SetSkin()
	{
		this.skeletonMount.skeleton.SetSkin(SWUserData.shared.GetMountAnimationSkin());
		this.skeletonMount.skeleton.SetSlotsToSetupPose();
	}

	/// <summary>
	/// Does the same as SetSkin but for any skeleton passed in; neither one applies the editor skin
	/// used by Start.
	/// </summary>
	public static void SetCurrentMountSkin(SkeletonAnimation skeletonMount)
	{
		skeletonMount.skeleton.SetSkin(SWUserData.shared.GetMountAnimationSkin());
		skeletonMount.skeleton.SetSlotsToSetupPose();
	}

	public void PlayAnimationRun()
	{
		this.skeletonMount.state.SetAnimation(0, "run", true);
		if (this.skeletonWings != null)
		{
			this.skeletonWings.state.SetAnimation(0, "idle", true);
		}
	}

	public void PlayAnimationIdle()
	{
		this.skeletonMount.state.SetAnimation(0, "run", true);
		if (this.skeletonWings != null)
		{
			this.skeletonWings.state.SetAnimation(0, "idle", true);
		}
	}

	public void PlayAnimationJump()
	{
		// Jump and double jump play once without looping and leave the wings' animation as it was.
		this.skeletonMount.state.SetAnimation(0, "jumpstart", false);
	}

	public void PlayAnimationFall()
	{
		this.skeletonMount.state.SetAnimation(0, "fallidle", true);
		if (this.skeletonWings != null)
		{
			this.skeletonWings.state.SetAnimation(0, "falling", true);
		}
	}

	public void PlayAnimationDoubleJump()
	{
		this.skeletonMount.state.SetAnimation(0, "dopplejump", false);
	}

	public void PlayAnimationFly()
	{
		this.skeletonMount.state.SetAnimation(0, "dash", true);
	}

	public void PlayAnimationFlyUp()
	{
		this.skeletonMount.state.SetAnimation(0, "flap", true);
		if (this.skeletonWings != null)
		{
			this.skeletonWings.state.SetAnimation(0, "flap", true);
		}
	}

	public void PlayAnimationFlyDown()
	{
		this.skeletonMount.state.SetAnimation(0, "flap", true);
		if (this.skeletonWings != null)
		{
			this.skeletonWings.state.SetAnimation(0, "flap", true);
		}
	}

	public void StopAnimations()
	{
	}

	/// <summary>
	/// Only the mount's object is deactivated, and only when a mount is set.
	/// </summary>
	public void Hide()
	{
		if (this.skeletonMount != null)
		{
			this.skeletonMount.gameObject.SetActive(false);
		}
	}

	public void Pause()
	{
		this.skeletonMount.timeScale = 0f;
		if (this.skeletonWings != null)
		{
			this.skeletonWings.timeScale = 0f;
		}
	}

	public void Resume()
	{
		// Resume always restores speed 1, not any earlier time scale.
		this.skeletonMount.timeScale = 1f;
		if (this.skeletonWings != null)
		{
			this.skeletonWings.timeScale = 1f;
		}
	}

	/// <summary>
	/// False when no Spine skeleton is assigned for the mount.
	/// </summary>
	public bool isSpineAnimation
	{
		get
		{
			return this.skeletonMount != null;
		}
	}

	[HideInInspector]
	public float ccRadius;

	[HideInInspector]
	public float ccHeight;

	[HideInInspector]
	public Vector3 ccCenter = Vector3.zero;

	[HideInInspector]
	public Vector3 mountOffset = Vector3.zero;

	[HideInInspector]
	public Vector3 nosferatuOffset = Vector3.zero;

	[HideInInspector]
	public Vector3 shadowScale = Vector3.zero;

	[HideInInspector]
	public Vector3 shadowOffset = Vector3.zero;

	[HideInInspector]
	public Vector3 particleRunningOffset = Vector3.zero;

	[HideInInspector]
	public playerController pc;

	[HideInInspector]
	public bool setIdleInUpdate;

	[HideInInspector]
	public Vector3 offsetShield = Vector3.zero;

	[HideInInspector]
	public Vector3 scaleShield = Vector3.zero;

	[HideInInspector]
	public Vector3 offsetMagnetEffect = Vector3.zero;

	[HideInInspector]
	public Vector3 offsetFootCollider = Vector3.zero;

	/// <summary>
	/// The foot collider scale defaults to double width, unlike the zero defaults around it.
	/// </summary>
	[HideInInspector]
	public Vector3 scaleFootCollider = new Vector3(2f, 1f, 1f);

	[HideInInspector]
	public Vector3 offsetBodyCollider = Vector3.zero;

	[HideInInspector]
	public Vector3 scaleBodyCollider = Vector3.zero;

	[HideInInspector]
	public SkeletonAnimation skeletonMount;

	[HideInInspector]
	public SkeletonAnimation skeletonWings;
}
