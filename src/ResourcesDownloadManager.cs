/*
 * Downloads asset bundles to local storage one at a time and shows progress in tk2d UI widgets. A
 * pass starts in one of two ways. PrepareDownload followed by StartDownload handles new or updated
 * bundles. DownloadMissingResources rebuilds the list from bundles whose local file is absent or
 * empty. Each file goes through DownloadFilesAsync, which asks GameSparks for a URL, then the
 * DownloadFile coroutine, then NextUpdateFile, which advances curDownloadIndex and either starts
 * the next file or merges the list into SWGM.shared and broadcasts a PlayMaker event.
 * SetWindowManager and SetGameSparksController must be called first, since the URL requests and
 * error handling use them without null checks.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class ResourcesDownloadManager : MonoBehaviour {
	
	/// <summary>
	/// Server short codes fetched during this object's lifetime. The update pass skips any key
	/// already here, so a retry resumes past finished files, while the missing-files pass ignores
	/// this table.
	/// </summary>
	public System.Collections.Hashtable successfullyDownloadedFiles = new System.Collections.Hashtable();
	private WindowManager windowManager = null;
	private GameSparksController gsc;
	
	public tk2dUIProgressBar progBar;  
	public tk2dTextMesh textDownload;
	public tk2dTextMesh textProgress;
	private WWW www = null;
	
	/// <summary>
	/// Maps server short code (the key, sent in the request) to local file name (the value, used
	/// for the save path). DownloadMissingResources builds it from
	/// SWGM.shared.DownloadedAssetBundles with key and value swapped.
	/// </summary>
	public System.Collections.Hashtable updateFiles = null;
	private int curDownloadIndex = 0;
	
	#region GameSparks
	private bool isMissingDownload = false;
	#endregion
	
	#region Server
	#region Assetbundles
	
	#region File Management (not changed by GSv2 migration)
	/// <summary>
	/// True as soon as one bundle named by the keys of DownloadedAssetBundles has no file under
	/// downloadPath or has a zero-byte file. False when every one is present and non-empty, and
	/// also when the table is empty.
	/// </summary>
	public bool missesDownloadedAssetBundles {
		get {
			foreach(string name in SWGM.shared.DownloadedAssetBundles.Keys) {
				if(!File.Exists(downloadPath + "/" + name + assetBundleExtension)) {
					return true;
				} else {
					SWDebug.Log("ASSETBUNDLE FOUND:" + downloadPath + "/" + name + assetBundleExtension);
					FileInfo info = new FileInfo(downloadPath + "/" + name + assetBundleExtension);
					SWDebug.Log("Size:" + info.Length);
					if(info.Length == 0) {
						return true;
					}
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// True once updateFiles is set, either by PrepareDownload with a non-null table or by
	/// DownloadMissingResources.
	/// </summary>
	public bool needsDownload {
		get {
			return updateFiles != null;
		}
	}
	
	private int _assetVersionAfterDownload;
	
	public static string downloadPath {
		get {
			if (string.IsNullOrEmpty(Application.persistentDataPath)) {
				return SWGM.constants.PERSISTENT_DATA_PATH_ANDROID;
			}
			
			return Application.persistentDataPath;
		}
	}
	
	public static string cachePath {
		get {
			return Application.temporaryCachePath;
		}
	}
	
	public static string assetBundleExtension {
		get {
			return ".assetbundle";
		}
	}
	
	public static string AssetBundlePlatformSuffix {
		get {
			return "_android";
		}
	}
	
	public static string GetAssetBundlePath(string bundleName) {
		return "file://" + downloadPath + "/" + bundleName + assetBundleExtension;
	}
	
	public static string GetLocalizationPath(string locName) {
		return "file://" + downloadPath + "/" + locName + ".loc";
	}
	
	public static bool AssetBundleExistsAtPath(string path) {
		return File.Exists(path.Substring(7, path.Length-7)); // cut "file://"
	}
	
	#endregion
	
	public void SetWindowManager(WindowManager wm) {
		windowManager = wm;
	}
	
	public void SetGameSparksController(GameSparksController gameSparksController) {
		gsc = gameSparksController;
	}
	
	#endregion
	
	#endregion
	
	
	#region MonoBehaviour
	// Use this for initialization
	void Start () {
		textDownload.text = Lang.GetText(SWGM.constants.LocDefault, "Downloading resources", "Downloading resources");
		textProgress.text = string.Empty;
		
		Debug.Log("DOWNLOADPATH:" + downloadPath);
	}
	
	// Update is called once per frame
	void Update () {
		if(www != null) {
			// Mirrors the current request's progress, from 0 to 1, each frame. While www is null
			// the bar keeps its last value.
			progBar.Value = www.progress;
		}
	}
	#endregion
	
	
	#region DownloadManager
	public void DownloadMissingResources() {
		textDownload.text = Lang.GetText(SWGM.constants.LocDefault, "Downloading missing resources", "Downloading missing resources");
		
		// Fetch missing assetbundles
		updateFiles = new Hashtable();
		foreach(string shortCode in SWGM.shared.DownloadedAssetBundles.Keys) {
			// Search for assetbundle, if not found fetch
			if(!File.Exists(downloadPath + "/" + shortCode + assetBundleExtension)) {
				updateFiles.Add(SWGM.shared.DownloadedAssetBundles[shortCode], shortCode);
			} else {
				FileInfo loadedFileInfo = new FileInfo(downloadPath + "/" + shortCode + assetBundleExtension);
				if(loadedFileInfo.Length == 0) {
					updateFiles.Add(SWGM.shared.DownloadedAssetBundles[shortCode], shortCode);
				}
			}
		}
		
		// Set before starting so the callbacks take the missing-files behavior: errors skip the
		// file, no retry callback is passed, and the asset version is left alone.
		isMissingDownload = true;
		StartDownloadingFiles();
	}
	
	/// <summary>
	/// Only stores the list and target version; nothing downloads until StartDownload.
	/// </summary>
	public void PrepareDownload(Hashtable downloadList, int assetVersionAfterDownload) {
		this.updateFiles = downloadList;
		this._assetVersionAfterDownload = assetVersionAfterDownload;
	}
	
	public void StartDownload() {
		StartDownloadingFiles();
	}
	
	
	private void StartDownloadingFiles() {
		// Resetting the index makes a retry or new pass start from the first key. Any request
		// still held from a previous run is dropped here.
		curDownloadIndex = 0;
		if(www != null) {
			www.Dispose();
			www = null;
		}
		UpdateTotalProgress();
		DownloadFilesAsync();
	}
	
	private void DownloadFilesAsync() {
		if(curDownloadIndex < updateFiles.Count) {
			// The key list is rebuilt on every call and indexed by curDownloadIndex. This relies
			// on Hashtable key order staying the same, with updateFiles left unchanged during the
			// pass.
			string shortCode = SWHelper.SafeStringCast(new ArrayList(updateFiles.Keys)[curDownloadIndex]);
			
			if(isMissingDownload) {
				SWDebug.Log("DOWNLOAD MISSING FILE:" + shortCode);
			} else {
				SWDebug.Log("DOWNLOAD UPDATED OR NEW FILE:" + shortCode);
			}
			if(isMissingDownload || !this.successfullyDownloadedFiles.ContainsKey(shortCode)) {
				// The request name joins short code and platform, e.g. "ui_bundle" becomes
				// "ui_bundle_ANDROID".
				gsc.SendAsyncGetDownloadableResponse(shortCode + "_" + GameSparksPlatformIdentifier, obj => {
					// DOWNLOAD ERROR HANDLING
					Hashtable ret = GameSparksController.DictionaryToHashtable(obj);
					gsc.HandleCommonResponse(ret);
					// The update pass hands the error window this method's own name as its
					// callback, so renaming DownloadFilesAsync breaks that link. The missing-files
					// pass hands null.
					string callback = isMissingDownload ? null : "DownloadFilesAsync";
					if(!windowManager.HandleErrorWindow(ret, gameObject, callback)) {
						SWDebug.Log("ERROR DOWNLOADING!");
						// Here a missing file is only logged, and the pass moves on to the
						// next file.
						if(isMissingDownload) {
							SWDebug.Log(shortCode + " not found on server!");
							NextUpdateFile();
						} else {
							// In the update pass the chain stops here, without advancing
							// curDownloadIndex.
							return;
						}
					} else {
						// A successful response carries the download address under "url".
						string url = SWHelper.SafeStringCast(ret["url"]);
						
						StartCoroutine(DownloadFile(shortCode, url, callback));
					}
				});
			} else {
				Debug.Log(shortCode + " already downloaded!");
				NextUpdateFile();
			}
		}
	}
	
	// download next update file, or call func_DownloadFilesFinished
	void NextUpdateFile() {
		// Example: with 3 files, the third call raises the index to 3, shows "3 / 3" and takes the
		// finishing branch.
		curDownloadIndex++;
		UpdateTotalProgress();
		if(curDownloadIndex >= updateFiles.Count) {
			// Merging and the version change happen only after the last index. An update pass that
			// stops early therefore leaves currentAssetVersion at its old value.
			SWGM.shared.MergeDownloadedAssetBundles(updateFiles);
			if(!isMissingDownload) {
				SWGM.shared.currentAssetVersion = _assetVersionAfterDownload;
				SWDebug.Log("Set AssetVersion:" + SWGM.shared.currentAssetVersion);
			}
			PlayMakerFSM.BroadcastEvent("RDM: Download successful");
		} else {
			DownloadFilesAsync();
		}
	}
	
	private IEnumerator DownloadFile(string shortCode, string url, string callback) {
		if(url != null) {
			www = new WWW(url);
			yield return www;
			
			if(!string.IsNullOrEmpty(www.error)) {
				// On a failed request the bundle is not marked done and the index stays put, so
				// the retry callback fetches the same file again; the missing-files pass has no
				// retry and moves on to the next file.
				windowManager.ShowAlertWindow(AlertWindowType.errorCode, gameObject, callback, null, 5);
				Debug.LogError("ErrorCode: 5 (" + www.error + ")");
				if(isMissingDownload) {
					NextUpdateFile();
				}
				yield break;
			}
			
			// The file is saved under the local name from updateFiles, not under the short code.
			// FileMode.Create overwrites any existing file, including a zero-byte one.
			string savePath = downloadPath + "/" + updateFiles[shortCode] + assetBundleExtension;
			FileStream cache = new FileStream(savePath, FileMode.Create);
			cache.Write(www.bytes, 0, www.bytes.Length);
			cache.Close();
			
			// Marked before NextUpdateFile so that a later retry of the update pass skips this
			// key.
			successfullyDownloadedFiles[shortCode] = true;
			NextUpdateFile();
			
			if(www != null) {
				www.Dispose();
				www = null;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Single-coroutine form of the same pass. It loops over all keys with inline download, save
	/// and progress steps, then merges and broadcasts once at the end.
	/// </summary>
	[System.Obsolete("Obso since gamesparks v5")]
	private IEnumerator DownloadFiles() {
		if(Application.internetReachability == NetworkReachability.NotReachable) {
			SWDebug.Log("No Internet connection!");
		}
		
		yield return null;
		
		UpdateTotalProgress();
		foreach(string shortCode in updateFiles.Keys) {
			if(isMissingDownload) {
				SWDebug.Log("DOWNLOAD MISSING FILE:" + shortCode);
			} else {
				SWDebug.Log("DOWNLOAD UPDATED OR NEW FILE:" + shortCode);
			}
			if(isMissingDownload || !this.successfullyDownloadedFiles.ContainsKey(shortCode)) {
				// DOWNLOAD ERROR HANDLING
				Hashtable ret = null;
				string callback = isMissingDownload ? null : "StartDownload";
				if(!windowManager.HandleErrorWindow(ret, gameObject, callback)) {
					SWDebug.Log("ERROR DOWNLOADING!");
					if(isMissingDownload) {
						SWDebug.Log(shortCode + " not found on server!");
					} else {
						yield break;
					}
				} else {
					string url = (string)ret["url"];
					if(url != null) {
						www = new WWW(url);
						yield return www;
							
						if(!string.IsNullOrEmpty(www.error)) {
							windowManager.ShowAlertWindow(AlertWindowType.errorCode, gameObject, callback, null, 5);
							Debug.LogError("ErrorCode: 5 (" + www.error + ")");
							yield break;
						}
						string savePath = downloadPath + "/" + updateFiles[shortCode] + assetBundleExtension;
						FileStream cache = new FileStream(savePath, FileMode.Create);
						cache.Write(www.bytes, 0, www.bytes.Length);
						cache.Close();
							
						successfullyDownloadedFiles.Add(shortCode, true);
					}
				}
			} else {
				Debug.Log(shortCode + " already downloaded!");
			}
			curDownloadIndex++;
			UpdateTotalProgress();
		}
		
		yield return new WaitForEndOfFrame();
		
		SWGM.shared.MergeDownloadedAssetBundles(updateFiles);
		if(!isMissingDownload) {
			SWGM.shared.currentAssetVersion = _assetVersionAfterDownload;
			SWDebug.Log("Set AssetVersion:" + SWGM.shared.currentAssetVersion);
		}
		PlayMakerFSM.BroadcastEvent("RDM: Download successful");
		
		if(www != null) {
			www.Dispose();
			www = null;
		}
		
		yield return null;
	}
	
	private void UpdateTotalProgress() {
		// Shows the finished count over the total, e.g. "2 / 5".
		textProgress.text = curDownloadIndex + " / " + updateFiles.Count;
	}
	#endregion
	
	#region GameSparksController
	#region GameSparks
	/// <summary>
	/// Appended to each short code when a download URL is requested.
	/// </summary>
	public static string GameSparksPlatformIdentifier {
		get {
			return "ANDROID";
		}
	}
	#endregion
	
	#region Images in Cache
	#region File Management (not changed by GSv2 migration)
	/// <summary>
	/// Stores the raw response bytes as &lt;temporaryCachePath&gt;/&lt;shortCode&gt;.tex, the same
	/// path GetCachePath checks.
	/// </summary>
	public static void StoreImageInCache(WWW wwwDownload, string shortCode) {
		if(wwwDownload == null) {
			Debug.LogError("StoreImageInCache: wwwDownload == null for shortCode:"+shortCode);
			return;
		}
		// A failed download is not cached, so a later open asks for the image again.
		if(!string.IsNullOrEmpty(wwwDownload.error)) {
			return;
		}
		
		string savePath = cachePath + "/" + shortCode + ".tex";
		FileStream cache = new FileStream(savePath, FileMode.Create);
		cache.Write(wwwDownload.bytes, 0, wwwDownload.bytes.Length);
		cache.Close();		
	}
	
	public static string GetCachePath(string shortCode) {
		string path = cachePath + "/" + shortCode + ".tex";
		if(File.Exists(path)) {
			return "file://" + path;
		}
		return null;
	}
	
	#endregion
	#endregion
	#endregion
}
