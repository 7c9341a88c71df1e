/// <summary>
/// Pairs an asset bundle name with the name of a resource to load from it.
/// </summary>
public class SWAssetBundleResourceData {
	
	public string bundleName;
	public string resourceName;
	
	
	public SWAssetBundleResourceData(string bName, string rName){
		this.bundleName = bName;
		this.resourceName = rName;
	}
	
}
