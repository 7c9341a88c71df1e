/*
 * Plays a death sequence built from Spine skeletons described by hashtables in the temporary value
 * "deathAnim". Start scales the scene and background to the tk2d camera, then starts
 * loadAssetBundleItems. For each entry, that coroutine loads a cached bundle and instantiates a
 * prefab, or reuses the player's skeleton, and applies optional position, scale and skin. It then
 * starts every animation together and arms forcedFinish. Events from the background skeleton play
 * sounds, and its "finished" event either opens a reward window whose confirm calls Finished, or
 * calls Finished after one second. Finished can also be reached from load failures and from the
 * timeout.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public class DeathAnimationController : MonoBehaviour 
{
#region VARS
	// By default,  the Spine Animations controllers for each element.
	public SkeletonAnimation skeletonInChestItem;
	public SkeletonAnimation skeletonChest;
	public SkeletonAnimation skeletonHippo;
	public SkeletonAnimation skeletonForeground;
	public SkeletonAnimation skeletonBackground;
	// The main character, only in case It's needed at any point of the animation.
	public SkeletonAnimation skeletonCharacter;
	// A default transform for all the spine controllers, so can be easily scaled if needed.
	public Transform transformScene;
	/// <summary>
	/// Stretched to cover the screen in Start; shifted by offsetBackground while items load and
	/// shifted back afterwards.
	/// </summary>
	public tk2dSlicedSprite background;

	// Max time for the animation sequence. If it's not loaded or the animation ends, It's going to forcefully finish.
	private float maxAnimTime = 15f;
//	Asset pool path
	private string pathAssetBundle = "assets/resourcesassetbundles/prefabs/deathanimations/ab_items/";
	// Reference to the AnimationObjects.
	private ArrayList listDeathAnimationAssets;
	// Loaded AssetBundles
	private Hashtable htAssetBundles;
	/// <summary>
	/// Reward content read from the temporary value "deathReward"; when it is null, no reward
	/// window is shown.
	/// </summary>
	private Hashtable htDeathReward;
	// Offsets for tweening animations.
	private Vector3 offsetBackground = new Vector3(0f, 0f, -10f);

#endregion

	/// <summary>
	/// Searches the scene on every access and returns null if no instance exists.
	/// </summary>
	public static DeathAnimationController current
	{	get { return GameObject.FindObjectOfType(typeof(DeathAnimationController)) as DeathAnimationController; }	}
		
	void Start() 
	{
		// A "maxAnimTime" temporary value, when present, replaces the default timeout.
		if(SWGM.shared.GetTemporaryValue("maxAnimTime") != null)
			maxAnimTime = SWHelper.SafeFloatCast( SWGM.shared.GetTemporaryValue("maxAnimTime") );
		
		htAssetBundles = new Hashtable();
		
		// The cast requires the Collider2D to be a BoxCollider2D; its height is treated as the
		// scene's design height.
		var boxCollider = (BoxCollider2D)GetComponent<Collider2D>();
		var tkCamera = GameObject.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
		
		// For example, a screen height of 20 with a collider height of 10 scales the scene by 2.
		var transformSize = tkCamera.ScreenExtents.height / boxCollider.size.y;
		transformScene.localScale = new Vector3(transformSize, transformSize, 1f);
		// Each axis gets screen size over sprite size plus a 0.1 margin; for example, 20 over 10
		// gives 2.1.
		background.transform.localScale = new Vector3(tkCamera.ScreenExtents.width / background.GetBounds().size.x + 0.1f, tkCamera.ScreenExtents.height / background.GetBounds().size.y + 0.1f);
		
		// Must be an ArrayList of Hashtables; the reward must be a Hashtable or null.
		listDeathAnimationAssets = (ArrayList)SWGM.shared.GetTemporaryValue("deathAnim");
		htDeathReward = (Hashtable)SWGM.shared.GetTemporaryValue("deathReward");
		StartCoroutine( loadAssetBundleItems() );
	}
	
	private IEnumerator delayedFinish()
	{
		yield return new WaitForSeconds(1.0f);
		Finished();
	}

	/// <summary>
	/// StopAllCoroutines ends this component's timers, including forcedFinish, so they do not call
	/// Finished again afterwards.
	/// </summary>
	private void Finished()
	{
		HudController.current.ShowDeathAnimationOption(false);
		
		StopAllCoroutines();
		SWGM.shared.SetTemporaryValue("deathAnim", null);
		SWGM.shared.SetTemporaryValue("deathReward", null);
		// Broadcast to all PlayMaker state machines.
		PlayMakerFSM.BroadcastEvent("DONE");
	}
	
	private void OnDestroy()
	{
		// Releases assets that nothing references any more once this object is destroyed.
		Resources.UnloadUnusedAssets();
	}
	void Update()
	{
	}

#region ANIMATION EVENT DELEGATE

	/// <summary>
	/// Matches each event by its ToString text; this component subscribes it only to the background
	/// skeleton.
	/// </summary>
	public void Event (Spine.AnimationState state, int trackIndex, Spine.Event e) {
		if(e.ToString().Equals("openChest")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Chest");
		}
		else if(e.ToString().Equals("impactCharacter")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Impact");
		}
		else if(e.ToString().Equals("impactCharacterSoft")){
			// Plays the same impact sound as above, with extra arguments.
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Impact", 0.5f, 3f);
		}
		else if(e.ToString().Equals("impactHammer")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Bombshot");
		}
		else if(e.ToString().Equals("impactHippo")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Bombshot");
		}
		else if(e.ToString().Equals("impactCoins")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Gold");
		}
		else if(e.ToString().Equals("jump")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Whoosh");
		}
		else if(e.ToString().Equals("sunLaughing")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA SunLaugh");
		}
		else if(e.ToString().Equals("sunBeam")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Beam");
		}
		else if(e.ToString().Equals("happy")){
			DarkTonic.MasterAudio.MasterAudio.PlaySound("DA Happy");
		}
		else if(e.ToString().Equals("finished")){
			if(htDeathReward != null)
			{
				var windowManager = WindowManager.current;
				var windowReward = windowManager.CreateRewardWindow();
				windowReward.InitWithContent(htDeathReward);
				// The callback names Finished by string, so renaming that method breaks the
				// confirm step.
				windowReward.SetConfirmCallback( this.gameObject, "Finished" );
				windowManager.InsertWindowOnTopOfAllOthers(windowReward, WindowPosition.Center);
			}
			else
			{
				// Without a reward, the sequence ends one second later.
				StartCoroutine( delayedFinish() );
			}
		}
	}
#endregion

	private IEnumerator loadAssetBundleItems()
	{
		background.transform.localPosition += offsetBackground;
		
		foreach(Hashtable htAsset in listDeathAnimationAssets)
		{
			// With no bundle name, aBundle stays null; the character branch below does not read
			// it.
			string assetBundleName = SWHelper.SafeStringCast( htAsset["assetBundle"] );
			
			AssetBundle aBundle = null;
			if(assetBundleName != null)
			{
				// Bundles are cached by name, so each one is downloaded at most once per load.
				if(htAssetBundles.ContainsKey( assetBundleName ))
				{
					//		GET ASSET BUNDLE FROM CACHE
					aBundle = (AssetBundle)htAssetBundles[assetBundleName];
				}
				else
				{
					//		DOWNLOAD ASSET BUNDLE
					string pathBundle = ResourcesDownloadManager.GetAssetBundlePath("deathAnimations");
					
					// Any missing bundle path ends the coroutine; the background is restored and
					// Finished is called right away.
					if(pathBundle == null)
					{
						// Each failure exit restores the background offset before ending the
						// sequence.
						background.transform.localPosition -= offsetBackground;
						Finished();
						yield break;
					}
					
					if (!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle))
					{
						Debug.LogWarning("File not found:" + pathBundle);
						background.transform.localPosition -= offsetBackground;
						Finished();
						yield break;
					}
					WWW www = new WWW (pathBundle);
					
					// Suspends the coroutine until the download completes.
					yield return www;
					if (!string.IsNullOrEmpty(www.error))
						SWDebug.LogError( "Error:" + www.error );
					
					// A bundle is only taken when there is no error.
					aBundle = string.IsNullOrEmpty(www.error) ? www.assetBundle : null;
					if (aBundle == null)
					{
						www.Dispose();
						background.transform.localPosition -= offsetBackground;
						Finished();
						yield break;
					}
					Debug.Log("First asset:" + aBundle.GetAllAssetNames()[0]);
					
					// Cached so that later entries with the same name reuse this bundle.
					htAssetBundles.Add(assetBundleName, aBundle);
					www.Dispose();
				}
			}
			
			SkeletonAnimation sa = null;
			var assetName = SWHelper.SafeStringCast(htAsset["assetName"]);
			var assetReference = SWHelper.SafeStringCast(htAsset["skeletonName"]);
			// Reuses the player's own skeleton. It is reparented under transformScene, moved to
			// the HUD layer and given a fixed local pose, and its BoneFollower is disabled.
			if(assetReference.Equals("skeletonCharacter"))
			{
				skeletonCharacter = SWGM.shared.pc.skeletonAnimation;
				skeletonCharacter.gameObject.SetActive(true);
				var boneComp = skeletonCharacter.GetComponent<BoneFollower>();
				if(boneComp != null)
				{
					boneComp.enabled = false;
				}
				sa = skeletonCharacter;
				sa.loop = false;
				sa.transform.parent = transformScene;
				skeletonCharacter.gameObject.layer = LayerMask.NameToLayer("HUD");
				skeletonCharacter.transform.localPosition = new Vector3(0f, 0f, -0.24f);
				skeletonCharacter.transform.rotation = Quaternion.Euler(Vector3.zero);
				skeletonCharacter.transform.localScale = new Vector3(3.84f, 3.84f, 1f);
			}
			else
			{
				// For example, assetName "Chest" gives the path prefix followed by "chest.prefab".
				var completeAssetName = pathAssetBundle + assetName.ToLower() + ".prefab";
				AssetBundleRequest request = aBundle.LoadAssetAsync(completeAssetName);
				yield return request;
				GameObject goAsset = (GameObject)request.asset;
				GameObject goInstance = (GameObject)Instantiate(goAsset);
				sa = goInstance.GetComponentInChildren< SkeletonAnimation >();
				// Reparenting keeps world values, so the prefab's local position and scale are
				// saved and then reapplied relative to transformScene.
				var pos = sa.transform.localPosition;
				var scale = sa.transform.localScale;
				sa.transform.parent = transformScene;
				sa.transform.localPosition = pos;
				sa.transform.localScale = scale;
			}
			
			// Stored for the second pass; Hashtable.Add throws if the entry already has a
			// "skeleton" key.
			htAsset.Add("skeleton", sa);
			
			// CHECK IF POSITION EXISTS
			if( htAsset.ContainsKey("position")){
				Hashtable htPosition = (Hashtable)htAsset["position"];
				// Any axis that is missing keeps its current local value.
				var x = htPosition.ContainsKey("x") ? SWHelper.SafeFloatCast( htPosition["x"] ) : sa.transform.localPosition.x;
				var y = htPosition.ContainsKey("y") ? SWHelper.SafeFloatCast( htPosition["y"] ) : sa.transform.localPosition.y;
				var z = htPosition.ContainsKey("z") ? SWHelper.SafeFloatCast( htPosition["z"] ) : sa.transform.localPosition.z;
				sa.transform.localPosition = new Vector3(x, y, z);
			}
			
			// CHECK IF SCALE EXISTS
			if(htAsset.ContainsKey("scale"))
			{
				var scale = SWHelper.SafeFloatCast( htAsset["scale"] );
				// Uniform x and y scale, with z kept at 1.
				sa.transform.localScale = new Vector3(scale, scale, 1.0f);
			}
			
			if(htAsset.ContainsKey("skin"))
			{
				var skin = SWHelper.SafeStringCast( htAsset["skin"] );
				sa.skeleton.SetSkin(skin);
				// Resets the slots so the new skin's attachments are applied.
				sa.skeleton.SetSlotsToSetupPose ();
			}
			
			if( assetReference.Equals("skeletonBackground") )
			{
				skeletonBackground = sa;
				// Only the background's events are subscribed, so sounds and the "finished" step
				// follow the background animation.
				skeletonBackground.state.Event += new Spine.AnimationState.EventDelegate(Event);
			}
			else if( assetReference.Equals("skeletonForeground") )
			{
				skeletonForeground = sa;
				
			}
			else if( assetReference.Equals("skeletonChest") )
			{
				skeletonChest = sa;
			}
			else if( assetReference.Equals("skeletonInChestItem") )
			{
				skeletonInChestItem = sa;
			}
		}
		
		// Unload(false) frees the bundle data but keeps the assets and instances already loaded.
		foreach (AssetBundle assetBundle in htAssetBundles.Values) {
			assetBundle.Unload(false);
		}
		
		// Animations start only after every entry has loaded, and there is no yield in this loop,
		// so all tracks begin in the same frame.
		foreach(Hashtable htItem in listDeathAnimationAssets)
		{
			// Initializes them all in setup position.
			SkeletonAnimation skeleton = (SkeletonAnimation)htItem["skeleton"];
			var animationName = SWHelper.SafeStringCast( htItem["animationName"] );
			if( animationName != null)
			{
				// Plays on track 0 without looping; entries with no animationName are reset to
				// their setup pose instead.
				skeleton.state.SetAnimation(0, animationName, false);
				SWDebug.Log(skeleton.name + ":" + animationName);
			}
			else
			{
				skeleton.Reset();
			}
		}
		HudController.current.ShowDeathAnimationOption(true);
		// Waits one frame before restoring the background offset.
		yield return null;
		
		background.transform.localPosition -= offsetBackground;
		
		// Ensure the Death Animation screen is completely destroyed after the maximum animation time has been reached.
		StartCoroutine( forcedFinish() );
	}
	
	/// <summary>
	/// The timeout is counted from the end of loading, not from Start.
	/// </summary>
	IEnumerator forcedFinish()
	{
		yield return new WaitForSeconds(maxAnimTime);
		Finished();
	}
}
