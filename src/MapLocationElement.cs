/*
 * Drives one labelled location marker on the map: it fits the sliced background, collider and
 * pulsing info icon to the title text, shows an activity counter or a claim countdown, and opens a
 * popup or window when the info button is pressed. A claim cycle begins in OnActionProcessed,
 * which hides the claim button and starts an SWTimer, and ends in ClaimTimerFinished, which shows
 * the button again and drops the timer. Cinema markers keep the counter tied to the remaining
 * daily rewarded videos through an event subscribed in OnEnable or SetIsCinema and removed in
 * OnDisable.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapLocationElement : MonoBehaviour
{
	/// <summary>
	/// Pixels per world unit of the background, computed from the first instance that reads it and
	/// cached in a static field shared by every marker; for example, dimensions.x 200 over a
	/// renderer width of 4 gives 50.
	/// </summary>
	public float ppu
	{
		get
		{
			if (MapLocationElement._ppu == null)
			{
				MapLocationElement._ppu = new float?(this.slicedBackground.dimensions.x / this.slicedBackground.GetComponent<Renderer>().bounds.size.x);
			}
			return MapLocationElement._ppu.Value;
		}
	}

	private void OnDisable()
	{
		// Stops the endless pulse started by StartInfoTween so it does not keep running on a
		// disabled marker.
		Go.killAllTweensWithTarget(this.goInfo.transform);
		if (this.isCinema)
		{
			SWGM.On_UpdateRemainingRewardedVideos -= this.UpdateRemainingRewardedVideosCounter;
		}
	}

	private void OnDestroy()
	{
		Go.killAllTweensWithTarget(this.goInfo.transform);
	}

	private void OnEnable()
	{
		if (this.isCinema)
		{
			SWGM.On_UpdateRemainingRewardedVideos += this.UpdateRemainingRewardedVideosCounter;
			this.UpdateRemainingRewardedVideosCounter();
		}
	}

	private void StartInfoTween()
	{
		// Pulses the info icon forever (-1 iterations, ping-pong) between its current scale and an
		// absolute 1.1, half a second each way.
		GoTweenConfig goTweenConfig = new GoTweenConfig();
		goTweenConfig.setEaseType(GoEaseType.SineInOut);
		goTweenConfig.setIterations(-1, GoLoopType.PingPong);
		goTweenConfig.vector3Prop("localScale", Vector3.one * 1.1f, false);
		Go.to(this.goInfo.transform, 0.5f, goTweenConfig);
	}

	public void SetLocationText(string text, bool isVisible = true, bool isProgressView = false)
	{
		this.textTitle.text = text;
		// Label width in world units is the estimated text width (twice the extents) times the
		// world scale, plus 3 units of padding; extents 5 at scale 0.5 gives 5*2*0.5+3 = 8.
		float labelWidth = this.textTitle.GetEstimatedMeshBoundsForString(text).extents.x * 2f * SWHelper.GetWorldScale(base.gameObject).x + 3f;
		if (isProgressView)
		{
			this.textTitle.transform.localPosition = new Vector3(0f, this.textTitle.transform.localPosition.y, this.textTitle.transform.localPosition.z);
		}
		else
		{
			this.textTitle.transform.localPosition = new Vector3(-0.75f, this.textTitle.transform.localPosition.y, this.textTitle.transform.localPosition.z);
		}
		// The sliced sprite is sized in pixels, so the world width is converted with ppu: with
		// width 8 and ppu 50 the background becomes 400 wide, the collider 8 wide, and the info
		// icon sits at 8*0.5-1 = 3.
		this.slicedBackground.dimensions = new Vector2(labelWidth * this.ppu, this.slicedBackground.dimensions.y);
		BoxCollider boxCollider = (BoxCollider)base.GetComponent<Collider>();
		boxCollider.size = new Vector3(labelWidth, boxCollider.size.y, boxCollider.size.z);
		this.goInfo.transform.localPosition = new Vector3(labelWidth * 0.5f - 1f, this.goInfo.transform.localPosition.y, this.goInfo.transform.localPosition.z);
		base.gameObject.SetActive(isVisible);
		this.StartInfoTween();
	}

	public void ShowClaimButton(bool show)
	{
		this.goActivityCounter.SetActive(show);
	}

	public void ShowIsProgress(bool isProgress)
	{
		// Only the true case does anything; passing false re-enables nothing that an earlier call
		// hid.
		if (isProgress)
		{
			this.goActivityCounter.SetActive(false);
			this.goInfo.SetActive(false);
			this.goTimer.SetActive(false);
			base.GetComponent<Collider>().enabled = false;
			this.colliderLocation.GetComponent<Collider>().enabled = false;
		}
	}

	public void ShowTimer(bool show)
	{
		this.goTimer.SetActive(show);
	}

	public void SetTimer(int remainingTimeInterval)
	{
		// The timer is built once and then reused; ClaimTimerFinished clears it, so the next claim
		// builds a fresh one wired to this object's callback.
		if (this.timerClaim == null)
		{
			this.timerClaim = new SWTimer();
			this.timerClaim.GOTimerDisplay = this.goTimer;
			this.timerClaim.textCounter = this.textTimer;
			this.timerClaim.SetCallbackReceiverTimerFinished(base.gameObject, "ClaimTimerFinished", null);
		}
		this.timerClaim.SetTimer((long)remainingTimeInterval, SWTimerRepresentation.ddDhhHmmM_short);
	}

	public void SetCounter(int count)
	{
		// Zero hides the badge; any other value, negative included, is shown as its number.
		if (count == 0)
		{
			this.goActivityCounter.SetActive(false);
		}
		else
		{
			this.goActivityCounter.SetActive(true);
			this.textActivityCounter.text = string.Empty + count;
		}
	}

	private void ClaimTimerFinished()
	{
		this.ShowTimer(false);
		this.ShowClaimButton(true);
		this.timerClaim = null;
	}

	public void SetFireworksPosition(Hashtable htPosition, float yOffset)
	{
		float x = SWHelper.SafeFloatCast(htPosition["x"]);
		float y = SWHelper.SafeFloatCast(htPosition["y"]);
		this._fireworksPosition = new Vector3(x, y + yOffset, -1f);
	}

	public bool ShowFirework()
	{
		// True only after SetFireworksPosition has run; before that, GetFireworksPosition throws
		// InvalidOperationException, so callers check this first.
		return this._fireworksPosition != null;
	}

	public Vector3 GetFireworksPosition()
	{
		return this._fireworksPosition.Value;
	}

	public void SetUserOwnLocation(bool owns)
	{
	}

	public void OnActionProcessed(Hashtable htRetval)
	{
		this.ShowClaimButton(false);
		// A missing scriptData key yields null, and then the claim button is only hidden and no
		// timer starts.
		Hashtable scriptData = (Hashtable)htRetval["scriptData"];
		if (scriptData != null && scriptData.ContainsKey("tRemClaim"))
		{
			this.ShowTimer(true);
			this.SetTimer(SWHelper.SafeIntCast(scriptData["tRemClaim"]));
		}
	}

	private void OnButtonInfoPressed()
	{
		// Actions of type openRewardedVideoWindow or openShop open their own popup or window and
		// return; any other or missing action falls through to the location popup.
		Hashtable action = (Hashtable)this.htLocationData["action"];
		if (action != null && action.ContainsKey("type"))
		{
			string actionType = SWHelper.SafeStringCast(action["type"]);
			if (actionType.Equals("openRewardedVideoWindow"))
			{
				PopUpMapCinema popUpMapCinema = PopUp.CreateMapCinemaPopUp();
				popUpMapCinema.transform.parent = this.mapController.goHUD.transform;
				popUpMapCinema.transform.localPosition = new Vector3(0f, 0.5f, -10f);
				popUpMapCinema.Init();
				return;
			}
			if (actionType.Equals("openShop"))
			{
				WindowManager current = WindowManager.current;
				WindowShop windowShop = current.CreateShopWindow();
				windowShop.Init();
				current.InsertWindowAsChild(windowShop, WindowPosition.UseWindowLocalPosition);
				return;
			}
		}
		PopUpMapLocation popUpMapLocation = PopUp.CreateMapLocationPopUp();
		if (this.mapController == null)
		{
			Debug.Log("Map Controller is null");
		}
		else if (this.mapController.goHUD == null)
		{
			Debug.Log("Go Hud is null");
		}
		else if (popUpMapLocation == null)
		{
			Debug.Log("popUp is null");
		}
		popUpMapLocation.transform.parent = this.mapController.goHUD.transform;
		popUpMapLocation.transform.localPosition = new Vector3(0f, 0.5f, -10f);
		popUpMapLocation.Init(this.htLocationData, this);
		TutorialManager.InterfaceButtonPressed("Map:Location:Info");
	}

	public void SetIsCinema()
	{
		this.isCinema = true;
		// Subscribes directly only while enabled; otherwise OnEnable subscribes once the flag is set.
		if (base.isActiveAndEnabled)
		{
			SWGM.On_UpdateRemainingRewardedVideos += this.UpdateRemainingRewardedVideosCounter;
		}
		this.UpdateRemainingRewardedVideosCounter();
	}

	private void UpdateRemainingRewardedVideosCounter()
	{
		// Shows how many daily rewarded videos are left; at zero, SetCounter hides the badge.
		this.SetCounter(SWVStoreData.shared.GetRemainingDailyVideos());
	}

	private SWTimer timerClaim;

	public MapController mapController;

	public tk2dTextMesh textTitle;

	public tk2dSlicedSprite slicedBackground;

	public GameObject goInfo;

	public GameObject goActivityCounter;

	public tk2dTextMesh textActivityCounter;

	public GameObject goTimer;

	public tk2dUIItem colliderLocation;

	public tk2dTextMesh textTimer;

	private Vector3? _fireworksPosition;

	[HideInInspector]
	public long locationDistance;

	[HideInInspector]
	public Hashtable htAction;

	[HideInInspector]
	public Hashtable htLocationData;

	private static float? _ppu = null;

	private bool isCinema;
}
