/*
 * Builds a preview of the player's chosen character, mount, flying pet and running pet under fixed
 * scene nodes. SetCurrentCharacter is the single entry point, reached from init and from three
 * SWGM update events. It either instantiates prefabs from Resources at once or starts the
 * LoadAllObjectsFromAssetBundles coroutine. The coroutine compares each current short code from
 * SWUserData with the code it last loaded, so only models whose code changed are destroyed and
 * reloaded. AbortRunningCoroutines stops an unfinished load and releases its download before a new
 * load starts.
 */
using UnityEngine;
using System.Collections;

public class CharacterViewController : MonoBehaviour {
	public GameObject goCharacter;
	public GameObject nodeCharacter;
	public GameObject shadowCharacter;
	
	public GameObject goMount;
	public GameObject nodeMount;
	public GameObject shadowMount;
	
	public GameObject nodeFlyingPet;
	public GameObject goFlyingPet;
	
	public GameObject nodeRunningPet;
	public GameObject goRunningPet;
	public GameObject shadowRunningPet;
	
	public Transform trParallaxParent;
	
	/// <summary>
	/// True while the asset bundle coroutine runs; SetCurrentCharacter reads it to decide whether
	/// an earlier load must be stopped first.
	/// </summary>
	private bool _isUpdatingModels = false;
	private bool _initiated = false;
	private WWW www;
	/// <summary>
	/// The shortCode fields hold the code of the model now instantiated in each slot, or null once
	/// that model was destroyed; the coroutine compares against them to choose between keeping and
	/// reloading.
	/// </summary>
	private string shortCodeCharacter;
	private string shortCodeMount;
	private string shortCodeRunningPet;
	private string shortCodeFlyingPet;
	/// <summary>
	/// Kept so OnDestroy can unload the character bundle together with the objects loaded from it.
	/// </summary>
	private AssetBundle abCharacter;
	public float scaleAnimations = 1.5f;
	
	/// <summary>
	/// Runs its body only once: builds the models and initialises every CustomParallaxController
	/// below trParallaxParent. Later calls only set the flag again.
	/// </summary>
	public void init(){
		if(_initiated == false){
		SetCurrentCharacter();
		CustomParallaxController[] cpcs = this.trParallaxParent.GetComponentsInChildren<CustomParallaxController>();
		foreach (CustomParallaxController cpc in cpcs) {
				cpc.init();
			}
		}
		_initiated = true;
	}
	
	/// <summary>
	/// All three SWGM events route to the same rebuild; removing them in OnDisable stops SWGM from
	/// calling into this component while it is disabled or destroyed.
	/// </summary>
	void OnEnable(){
		SWGM.On_UpdateMountViews += UpdateCharacterView;
		SWGM.On_UpdatePetViews += UpdateCharacterView;
		SWGM.On_UpdateCharacterViews += UpdateCharacterView;
	}
	
	void OnDisable(){
		SWGM.On_UpdateMountViews -= UpdateCharacterView;
		SWGM.On_UpdatePetViews -= UpdateCharacterView;
		SWGM.On_UpdateCharacterViews -= UpdateCharacterView;
	}
	
	void OnDestroy(){
		if(goCharacter != null)
			DestroyImmediate(goCharacter);
		
		if(abCharacter != null)
			abCharacter.Unload(true);
	}
	
	void UpdateCharacterView(){
		SetCurrentCharacter();
	}
	
	void Awake () {	

	}
	
	// Use this for initialization
	void Start () {
	}
	
	
	
	public void SetCurrentCharacter(){
		bool hasSecondPetSlot  = SWUserData.shared.HasSecondPetSlot();
		
		// With asset bundles enabled, any unfinished load is stopped before a new one starts,
		// since both coroutines would write the same model and www fields.
		if(!SWGM.shared.noAssetBundles){
			if(_isUpdatingModels)
				AbortRunningCoroutines();
			
			StartCoroutine(LoadAllObjectsFromAssetBundles());
		} else {
			// Resources path: the previous character and pets are destroyed and rebuilt on every
			// call, with no short code comparison.
			if(goCharacter != null)
				DestroyImmediate(goCharacter);
			
			if(goFlyingPet != null)
				DestroyImmediate(goFlyingPet);
			
			if(goRunningPet != null)
				DestroyImmediate(goRunningPet);
			
			string pathToCharacterPrefab = SWUserData.shared.GetCharacterPrefabPath();
			SWDebug.Log("PrefabPath: " + pathToCharacterPrefab);
			
			goCharacter = (GameObject)Instantiate(Resources.Load(pathToCharacterPrefab));
			goCharacter.transform.parent = nodeCharacter.transform;		
			goCharacter.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
			// Models sit at local z -1.2 and shadows at z -1, keeping each model at a fixed depth
			// offset from its shadow.
			goCharacter.transform.localPosition = new Vector3(0,0,-1.2f);
					
			shadowCharacter.transform.localPosition = new Vector3(0.1f,0,-1);
			shadowCharacter.transform.localScale = new Vector3(1,0.5f,1);
			
			string pathToMountPrefab = SWUserData.shared.GetMountPrefabPath();
			if(pathToMountPrefab != null){
				// This local goMount is distinct from the goMount field, which the Resources path
				// does not touch.
				GameObject goMount = (GameObject)Instantiate(Resources.Load(pathToMountPrefab));
				goMount.transform.parent = nodeCharacter.transform;
				goMount.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
				goMount.transform.localPosition = new Vector3(0,0,-1.2f);
				
				// The character is reparented onto the saddle object found in the mount and placed
				// at the mount's nosferatuOffset; goCharacter then points at the mount root, so
				// the next destroy of goCharacter removes mount and rider together.
				goCharacter.transform.parent = playerController.FindSattleObjectInMount(goMount).transform;

				MountController mountController = goMount.GetComponent<MountController>();
				goCharacter.transform.localPosition = mountController.nosferatuOffset;
				
				goCharacter = goMount;				
				shadowCharacter.transform.localScale = new Vector3(1.2f,0.5f,1);
				shadowCharacter.transform.localPosition = new Vector3(mountController.shadowOffset.x,mountController.shadowOffset.y,-1);
				// The mount's offsets have been read, so its MountController component is removed
				// while the model stays.
				Destroy(mountController);
				
            }
			
			
			string pathToFlyingPetPrefab = SWUserData.shared.GetPetPrefabPath(false);
			if(pathToFlyingPetPrefab != null){
				goFlyingPet = (GameObject)Instantiate(Resources.Load(pathToFlyingPetPrefab));
				goFlyingPet.transform.parent = nodeFlyingPet.transform;
				goFlyingPet.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
				goFlyingPet.transform.localPosition = new Vector3(0,0,-1.2f);
				
				PetController petC = goFlyingPet.GetComponent<PetController>();
				
				Destroy(petC);
			}
			
			string pathToRunningPetPrefab = SWUserData.shared.GetPetPrefabPath(true);
			SWDebug.Log("RPetPath:" + pathToRunningPetPrefab);
			// The running pet shadow is shown only when a running pet prefab path exists.
			if(pathToRunningPetPrefab != null){
				goRunningPet = (GameObject)Instantiate(Resources.Load(pathToRunningPetPrefab));
				goRunningPet.transform.parent = nodeRunningPet.transform;
				goRunningPet.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
				goRunningPet.transform.localPosition = new Vector3(0,0,-1.2f);
				
				PetController petC = goRunningPet.GetComponent<PetController>();
				shadowRunningPet.SetActive(true);
				
				Destroy(petC);
			} else {
				shadowRunningPet.SetActive(false);
			}
		}
	}
	
	IEnumerator LoadAllObjectsFromAssetBundles(){
		// The flag is cleared only at the very end; any yield break leaves it set, so the next
		// SetCurrentCharacter call stops this routine through AbortRunningCoroutines before
		// starting again.
		_isUpdatingModels = true;
		
		
		// Hidden up front and shown again near the end only if a running pet code exists.
		shadowRunningPet.SetActive(false);
		
		string scCharacter = SWUserData.shared.GetCurrentCharacterShortCode();
		string scMount = SWUserData.shared.GetCurrentMountShortCode();
		
		string flyingPetShortCode = SWUserData.shared.GetCurrentFlyingPetShortCode();
		string runningPetShortCode = SWUserData.shared.GetCurrentRunningPetShortCode();
		
		// A model is destroyed only when its code changed. Example: with the character code
		// unchanged and the mount code changed from a value to null, only the mount is destroyed,
		// and the mount branch below hides its shadow.
		if(goCharacter != null && scCharacter != shortCodeCharacter){
			DestroyImmediate(goCharacter);
			shortCodeCharacter = null;
		}
		
		if(goMount != null && scMount != shortCodeMount){
			DestroyImmediate(goMount);
			shortCodeMount = null;
		}
		
		if(goFlyingPet != null && flyingPetShortCode != shortCodeFlyingPet){
			DestroyImmediate(goFlyingPet);
			shortCodeFlyingPet = null;
		}
		
		if(goRunningPet != null && runningPetShortCode != shortCodeRunningPet){
			DestroyImmediate(goRunningPet);
			shortCodeRunningPet = null;
		}
		
		SkeletonAnimation saCharacter = goCharacter != null ? goCharacter.GetComponent<SkeletonAnimation>() : null;
		
		if(scCharacter != shortCodeCharacter){
			string pathBundleChar = SWUserData.shared.GetCharacterAssetBundlePath(scCharacter);
		    // A missing bundle path or file ends the whole coroutine here, so mount and pets are
		    // not updated on that call either.
		    if(pathBundleChar == null) yield break;
			
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleChar)){
				Debug.LogError("File not found:" + pathBundleChar);
				yield break;
			}
	
		    www = new WWW(pathBundleChar);
		    // Waits for the download, then for the asynchronous prefab load, before instantiating.
		    yield return www;
		    
			AssetBundleRequest requestChar = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetCharacterPrefabNameInAssetBundle(scCharacter), typeof(GameObject));
		    yield return requestChar;
			
			abCharacter = www.assetBundle;
			goCharacter = (GameObject)Instantiate(requestChar.asset);
			goCharacter.transform.parent = nodeCharacter.transform;
			goCharacter.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
			goCharacter.transform.localPosition = new Vector3(0,0,-1.2f);
		    
		    
		    // Unload(false) releases the bundle but keeps objects already loaded from it, so the
		    // new character stays intact.
		    www.assetBundle.Unload(false);
			
			shadowCharacter.transform.localPosition = new Vector3(0.1f,0,-1);
			shadowCharacter.transform.localScale = new Vector3(1,0.5f,1);
			
			// The skin from SWUserData is applied on both branches, so a skin change without a
			// character change still takes effect.
			saCharacter = goCharacter.GetComponent<SkeletonAnimation>();
			saCharacter.skeleton.SetSkin(SWUserData.shared.GetCharacterAnimationSkin());
			saCharacter.skeleton.SetSlotsToSetupPose();
			
			shortCodeCharacter = scCharacter;
		} else {
			// Unchanged code: the model kept from the previous pass only gets its skin reapplied.
			saCharacter = goCharacter.GetComponent<SkeletonAnimation>();
			saCharacter.skeleton.SetSkin(SWUserData.shared.GetCharacterAnimationSkin());
			saCharacter.skeleton.SetSlotsToSetupPose();
		}
		
		// A null mount code skips loading; a changed non-null code loads the mount bundle into
		// nodeMount and sets the rider's looping run animation.
		if( scMount != null && scMount != shortCodeMount){
			string pathBundleMount = SWUserData.shared.GetMountAssetBundlePath(scMount);
		    if(pathBundleMount == null) yield break;
			
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundleMount)){
				Debug.LogError("File not found:" + pathBundleMount);
				yield break;
			}
	
		    www = new WWW(pathBundleMount);
		    yield return www;
					
		    AssetBundleRequest request = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetMountPrefabNameInAssetBundle(scMount), typeof(GameObject));
		    yield return request;
			
			goMount = (GameObject)Instantiate(request.asset);
			goMount.transform.parent = nodeMount.transform;
			goMount.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
			goMount.transform.localPosition = new Vector3(0,0,-1.2f);		
		    
		    www.assetBundle.Unload(false);
			
			MountController mountController = goMount.GetComponent<MountController>();
			shadowMount.gameObject.SetActive(true);
			// The mount shadow is sized wider than the character shadow and placed by the prefab's
			// shadowOffset.
			shadowMount.transform.localScale = new Vector3(1.5f,0.5f,1);
			shadowMount.transform.localPosition = new Vector3(mountController.shadowOffset.x,mountController.shadowOffset.y,-1);
			
			mountController.SetSkin();
			mountController.PlayAnimationRun();
			
			saCharacter.state.SetAnimation(0, "run", true);
			
			// Removed after SetSkin and PlayAnimationRun have run on the new mount.
			Destroy(mountController);
		} else {
			// Unchanged or absent mount: with no mount the shadow is hidden, otherwise the kept
			// mount's skin is refreshed through the static SetCurrentMountSkin.
			if(scMount == null){
				shadowMount.gameObject.SetActive(false);
			} else {
				SkeletonAnimation saMount = goMount.GetComponentInChildren<SkeletonAnimation>();
				MountController.SetCurrentMountSkin(saMount);
			}
			
			// One frame passes before the character's looping run animation is set in this branch.
			yield return null;
			saCharacter.state.SetAnimation(0, "run", true);
		}
			
		// Recorded even when null, so a later null code matches and causes no reload.
		shortCodeMount = scMount;
		
		// Both pet blocks follow the same check, download, load, instantiate and unload steps; a
		// missing file is logged with Debug.Log rather than as an error.
		if(flyingPetShortCode != null && flyingPetShortCode != shortCodeFlyingPet){
			string pathBundle = SWUserData.shared.GetPetAssetBundlePath(flyingPetShortCode);
		    if(pathBundle == null) yield break;
			
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle)){
				Debug.Log("File not found:" + pathBundle);
				yield break;
			}
	
		    www = new WWW(pathBundle);
		    yield return www;
					
		    AssetBundleRequest request = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(flyingPetShortCode), typeof(GameObject));
		    yield return request;
			
			goFlyingPet = (GameObject)Instantiate(request.asset);
			goFlyingPet.transform.parent = nodeFlyingPet.transform;
			goFlyingPet.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
			goFlyingPet.transform.localPosition = new Vector3(0,0,-1.2f);
			
			PetController pc = goFlyingPet.GetComponent<PetController>();			
			
			SkeletonAnimation saPet = pc.GetComponentInChildren<SkeletonAnimation>();
			
			Destroy(pc);
		    
		    www.assetBundle.Unload(false);
		}
			
		shortCodeFlyingPet = flyingPetShortCode;
		
		if(runningPetShortCode != null && runningPetShortCode != shortCodeRunningPet){
			string pathBundle = SWUserData.shared.GetPetAssetBundlePath(runningPetShortCode);
		    if(pathBundle == null) yield break;
			
			if(!ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle)){
				Debug.Log("File not found:" + pathBundle);
				yield break;
			}
	
		    www = new WWW(pathBundle);
		    yield return www;
					
		    AssetBundleRequest request = www.assetBundle.LoadAssetAsync(SWUserData.shared.GetPetPrefabNameInAssetBundle(runningPetShortCode), typeof(GameObject));
		    yield return request;
			
			goRunningPet = (GameObject)Instantiate(request.asset);
			goRunningPet.transform.parent = nodeRunningPet.transform;
			goRunningPet.transform.localScale =new Vector3(scaleAnimations,scaleAnimations,scaleAnimations);
			goRunningPet.transform.localPosition = new Vector3(0,0,-1.2f);
			
			PetController pc = goRunningPet.GetComponent<PetController>();			
			
			SkeletonAnimation saPet = pc.GetComponentInChildren<SkeletonAnimation>();
			
			Destroy(pc);
		    
		    www.assetBundle.Unload(false);
		}
		
		if(runningPetShortCode != null){
			shadowRunningPet.SetActive(true);
		}
		
		shortCodeRunningPet = runningPetShortCode;
		
		// Cleared so AbortRunningCoroutines finds no download to dispose once loading has
		// finished.
		www = null;
		
		yield return null;
		
		_isUpdatingModels = false;
	}
	
	/// <summary>
	/// Stops every coroutine on this component, not only the load, then unloads the in-flight
	/// bundle with its loaded objects and disposes the request.
	/// </summary>
	public void AbortRunningCoroutines(){
		StopAllCoroutines();
		
		if(www != null){
			if(www.assetBundle != null)
				www.assetBundle.Unload(true);
			
			www.Dispose();
    		www = null;		
		}
	}
}
