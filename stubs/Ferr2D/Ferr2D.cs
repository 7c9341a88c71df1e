// Stand-in for Ferr2D (2D terrain): a stand-in. Plain value holders; no terrain mesh or collider is built.
using UnityEngine;

/// <summary>A terrain material asset.</summary>
public class Ferr2DT_TerrainMaterial : MonoBehaviour
{
}

/// <summary>The path of points a terrain follows.</summary>
public class Ferr2D_Path : MonoBehaviour
{
}

/// <summary>A terrain along a path: its collider sides, material and vertex color are kept.</summary>
public class Ferr2DT_PathTerrain : MonoBehaviour
{
	public bool collidersTop = true;
	public bool collidersLeft = true;
	public bool collidersRight = true;
	public bool collidersBottom = true;
	public bool createCollider = true;
	public Color vertexColor = Color.white;
	public Ferr2DT_TerrainMaterial terrainMaterial;

	public void SetMaterial(Ferr2DT_TerrainMaterial material)
	{
		terrainMaterial = material;
	}

	public void RecreateCollider()
	{
	}
}
