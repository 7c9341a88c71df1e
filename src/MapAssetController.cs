using UnityEngine;
// --- Map Asset Controller ---
// This class holds the map tile sprites and a reference to the map path controller.

public class MapAssetController : MonoBehaviour {
	/// <summary>
	/// Holds no logic; other components read these references.
	/// </summary>
	public tk2dSprite[] mapTiles;
	public MapPathController mapPathController;
}
