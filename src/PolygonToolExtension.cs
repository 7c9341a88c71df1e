/*
 * Holds serialized shaping settings next to a Polygon component, which the polygon property
 * fetches from the same object on first access and then caches.
 */
using UnityEngine;

public class PolygonToolExtension : MonoBehaviour {
	private Polygon _polygon;
	
	[SerializeField]
	public bool shapeBothSides = false;
	
	[SerializeField]
	public float shapePasses = 1f;
	
	[SerializeField]
	public int shapeDivisions = 12;
	
	[SerializeField]
	public float shapeWidth = 3f;
	
	[SerializeField]
	public float shapeHeight = 2f;
	
	public Polygon polygon{
		get{
			if(_polygon == null){
				_polygon = GetComponent<Polygon>();
			}
			return _polygon;
		}
	}

	
	
	void Start () {
		
		
		
	}

}
