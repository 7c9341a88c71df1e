using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceHolder : MonoBehaviour {
	
	private static ResourceHolder _resourceHolder = null;
    public static ResourceHolder sharedHolder {

        get {
			if (_resourceHolder == null) {
                _resourceHolder = (ResourceHolder)FindObjectOfType(typeof (ResourceHolder));
				if (_resourceHolder == null) {
					SWDebug.LogError("No Resource Holder found in Scene... creating one");
				}
			}
			
            return _resourceHolder;
		}
	}
	
    public static bool isAvailable {
		get {
			return (_resourceHolder != null);
		}
	}
    
    
    public tk2dSpriteCollectionData scdPetPreview;
    
    public tk2dSpriteCollectionData scdCharacterPreview;
    
    public tk2dSpriteCollectionData scdMountPreview;
    
    public tk2dSpriteCollectionData[] scdMapView;
    
	public List<SWAssetBundleResourceData> listLoadData;
	
	private Hashtable _downloadedTextureContainer;
	
	// Use this for initialization
	void Start () {
	}
	
	
	
	public void LoadResourcesForStartScene(){
		
		scdMapView = new tk2dSpriteCollectionData[10];
	
		listLoadData = new List<SWAssetBundleResourceData>();
		
		listLoadData.Add(new SWAssetBundleResourceData("previewPets", "SCPetPreview"));
		
		listLoadData.Add(new SWAssetBundleResourceData("previewCharacters", "SCCharacterPreview"));
		
		listLoadData.Add(new SWAssetBundleResourceData("previewMounts", "SCMountPreview"));

		StartCoroutine(LoadResourcesFromAssetBundlesForStartScene());
		
	}
	
	
	IEnumerator LoadResourcesFromAssetBundlesForStartScene(){
		foreach(SWAssetBundleResourceData swBundleData in listLoadData){
		
			#if !UNITY_WEBPLAYER && !UNITY_WINRT 
			string pathBundle = ResourcesDownloadManager.GetAssetBundlePath(swBundleData.bundleName);

			if(pathBundle == null){
				continue;
			}
			if(ResourcesDownloadManager.AssetBundleExistsAtPath(pathBundle)){
				
				WWW www = new WWW(pathBundle);
				yield return www;     
				if(!string.IsNullOrEmpty(www.error)){
					
					SWDebug.LogError("Error:" + www.error);
					
				}
				if(www.assetBundle!=null && www.assetBundle.Contains(swBundleData.resourceName + 
                                                                     "@" + tk2dSystem.CurrentPlatform)){
					
					AssetBundleRequest request = www.assetBundle.LoadAssetAsync(swBundleData.resourceName + "@" + 
                                                                            tk2dSystem.CurrentPlatform, 
                                                                            typeof(GameObject));
					
					yield return request;
					
					GameObject go = (GameObject) Instantiate(request.asset);
					// unload assetbundle and data (very important because of memory!)
					
					if(swBundleData.resourceName.StartsWith("SCPetPreview")){
			
						scdPetPreview = go.GetComponent<tk2dSpriteCollectionData>();
						scdPetPreview.managedSpriteCollection = false;
						scdPetPreview.needMaterialInstance = false;
					}
					else if(swBundleData.resourceName.Equals("SCCharacterPreview")){
				
						scdCharacterPreview = go.GetComponent<tk2dSpriteCollectionData>();
						scdCharacterPreview.managedSpriteCollection = false;
						scdCharacterPreview.needMaterialInstance = false;			
					}
					else if(swBundleData.resourceName.Equals("SCMountPreview")){
				
						scdMountPreview = go.GetComponent<tk2dSpriteCollectionData>();
						scdMountPreview.managedSpriteCollection = false;
						scdMountPreview.needMaterialInstance = false;			
					}
					else if(swBundleData.resourceName.StartsWith("SCMap")){
				
						int index = System.Int32.Parse(swBundleData.resourceName.Substring(swBundleData.resourceName.Length-1, 1));
						scdMapView[index-1] = go.GetComponent<tk2dSpriteCollectionData>();
						scdMapView[index-1].managedSpriteCollection = false;
						scdMapView[index-1].needMaterialInstance = false;
					}
					else{
						SWDebug.LogWarning("No Reference Holder found for:" + swBundleData.resourceName);
					}
					
					
					if(www!=null && www.assetBundle != null){
						
	                    www.assetBundle.Unload(false);
						www.Dispose();
						
						yield return null;
					}
					else if(www==null){
						SWDebug.Log("www == NULL!");
					}
					else if(www.assetBundle == null){
						SWDebug.Log("www.assetBundle == null");
					}
					
					SWDebug.Log(swBundleData.resourceName + " loaded!");
						
				}
				else{
					SWDebug.Log(swBundleData.resourceName + "@" + tk2dSystem.CurrentPlatform + "not found in assetBundle!");
					
                    if(www!=null && www.assetBundle != null){
						www.assetBundle.Unload(true);
						www.Dispose(); 
						www = null;
					}
					
					yield return null;
				}	
				
			}
			else{
				
				SWDebug.LogWarning("File not found:" + pathBundle);
				
				continue;//do nothing
			
			}
			
			#endif    
        }
		
		
		
		SWDebug.Log("ResourceHolder: AssetBundles loaded!");
		
		PlayMakerFSM.BroadcastEvent("Resources Loaded");
		
		
	}
	
	public void AddTextureToTemporaryContainer(Texture tex, string link){
		
		if(_downloadedTextureContainer == null){
			
			_downloadedTextureContainer = new Hashtable();
				
		}
		if(!_downloadedTextureContainer.ContainsKey(link)){
			
			_downloadedTextureContainer.Add(link, tex);
			
		}
		else{
			SWDebug.LogWarning("Container already contains "+link);
		}
		
	}
	
	public Texture GetTextureFromTemporaryContainer(string link){
		if(_downloadedTextureContainer == null){
			
			return null;
			
		}
		if(_downloadedTextureContainer.ContainsKey(link)){
			
			return (Texture)_downloadedTextureContainer[link];
			
		}
		
		return null;
		
	}
	
	/// <summary>
	/// Resets the container and streamed values, because the previous references doesnt have to exist anymore. 
	/// </summary>
	public static void ResetContainer(){//called by GM

		if(_resourceHolder!=null){
			_resourceHolder.listLoadData.Clear();	
			_resourceHolder = null;
		}
		
	}
	
	
}
