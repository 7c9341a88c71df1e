/*
 * Holds one level's asset references (sprite collections, terrain materials, parallax settings and
 * level id) and exposes them through a static `current` accessor. The accessor caches the
 * instance, searches the scene when the cache is empty, and is reset when the object is destroyed,
 * so the next read finds the new level's instance.
 */
using UnityEngine;

public class LevelResources : MonoBehaviour 
{
    #region Resouce References
    /// <summary>
    /// The public fields are still serialized by Unity; they are only hidden from the default
    /// inspector.
    /// </summary>
    [HideInInspector]
    public tk2dSpriteCollectionData scdBackground;

    [HideInInspector]
    public tk2dSpriteCollectionData scdLights;

    [HideInInspector]
    public tk2dSpriteCollectionData scdParallaxBackground;

    [HideInInspector]
    public string nameParallaxSprite;

    [HideInInspector]
    public Ferr2DT_TerrainMaterial defaultTerrain;

    [HideInInspector]
    public Ferr2DT_TerrainMaterial parallaxTerrain;

    [HideInInspector]
    public bool setParallaxTerrainColors;

    [HideInInspector]
    public Color parallaxTerrainColorZ = Color.white;

    [HideInInspector]
    public Color parallaxTerrainColorY = Color.white;

    [HideInInspector]
    public Ferr2DT_TerrainMaterial safetyBridgeTerrain;
    #endregion
    [HideInInspector]
    public string LevelId;

    #region Functions and Properties
    // Singleton-style access with instance caching; falls back to a scene search when nothing is cached.
    private static LevelResources _curLevelResouces = null;
    public static LevelResources current 
    {
        get 
        {
            // If no instance exists in the scene, this stays null and the search repeats on every
            // read.
            if (_curLevelResouces == null)
            {
                _curLevelResouces = FindObjectOfType<LevelResources>();
            }
            return _curLevelResouces;
        }
        set { _curLevelResouces = value; }
    }

    public void SetDefaultTerrainMaterial(Ferr2DT_TerrainMaterial aMaterial)
    {
        this.defaultTerrain = aMaterial;
    }

    public void SetParallaxTerrainMaterial(Ferr2DT_TerrainMaterial aMaterial)
    {
        this.parallaxTerrain = aMaterial;
    }
    
    public void SetSafetyBridgeTerrainMaterial(Ferr2DT_TerrainMaterial aMaterial)
    {
        this.safetyBridgeTerrain = aMaterial;
    }
    #endregion

    #region INIT / STEP / DESTROY

    private void Start()
    {

    }
    
    private void OnDestroy()
    {
        // Clearing the static cache stops `current` from returning a destroyed object after a
        // scene change.
        _curLevelResouces = null;
    }
    #endregion
}
