/*
 * Scrolls the children of this transform horizontally as an endless strip. init lays the children
 * end to end, using a spacing measured from the first child's tk2d sprite or clipped sprite and
 * its accumulated scale. Update then moves every child by speed per second, and when a child
 * passes the border on the side it moves toward, Update places that child one spacing beyond
 * currentLastBackground. The borders come from leftBorder and rightBorder, or from half the GUI
 * camera's screen width when useScreenSize is set. Nothing moves until init has built the list,
 * either from Start when initOnStart is set or from an outside call.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomParallaxController : MonoBehaviour 
{
#region VARS
	/// <summary>
	/// Children of this transform in hierarchy order, built once by init; it stays null until then,
	/// and Update uses that null as its not-ready signal.
	/// </summary>
	private List<GameObject> listBackgrounds;
	/// <summary>
	/// The child placed most recently at the far end of the strip; a recycled child is put one
	/// spacing beyond it and then takes over this role.
	/// </summary>
	private GameObject currentLastBackground;
	/// <summary>
	/// World width of the first child's untrimmed bounds times its scale, used as the spacing for
	/// every child; it stays 0 if the first child has neither sprite component.
	/// </summary>
	private float backgroundWidth;

	public bool useScreenSize = false;
	public bool initOnStart  = false;

	public float speed		 = 1.0f;
	/// <summary>
	/// Overlap taken off each spacing so neighbours overlap slightly; for example, width 10 and
	/// offset 0.1 put centres 9.9 apart.
	/// </summary>
	public float xSmoothOffset = 0.1f;
	/// <summary>
	/// In Update both borders are offsets from this transform's x.
	/// </summary>
	public float leftBorder	 = -1.0f;
	public float rightBorder = 1.0f;
	/// <summary>
	/// Overwritten on every gizmo draw to one unit below this transform's z.
	/// </summary>
	private float gizmosZ = 200.0f;
	private float gizmoYOffset = 2.0f;

	private bool isPaused;
#endregion

#region EVENTS CALLBACK
	/// <summary>
	/// Only an object active in the hierarchy changes its flag; an inactive one keeps its previous
	/// pause state.
	/// </summary>
	void OnPauseGame()
	{
		if(!gameObject.activeInHierarchy) return;
		
		isPaused = true;
	}
	
	void OnResumeGame()
	{
		if(!gameObject.activeInHierarchy) return;
		
		isPaused = false;
	}
#endregion


	void Start () 
	{
		if(initOnStart)
			init();
	}
	
	void Update () 
	{
		if(isPaused || listBackgrounds == null) return;
		
		GameObject nextBackground = null;
		foreach(var background in listBackgrounds)
		{
			// Positive speed moves children toward negative x; for example, speed 2 with deltaTime
			// 0.5 moves each child 1 unit left.
			var newPos = background.transform.position.x - (Time.deltaTime * speed);
			// A child is recycled once its trailing edge is past the border. For example, with
			// speed 1, transform x 0, leftBorder -1 and width 4, a child whose new centre is below
			// -3 is recycled.
			if((speed > 0 && transform.position.x + leftBorder > newPos + (backgroundWidth * 0.5f)) ||
			   (speed < 0 && transform.position.x + rightBorder < newPos - (backgroundWidth * 0.5f)))
			{
				// A matching child is not moved this frame; if several match in one frame, only
				// the last one in the list is repositioned.
				nextBackground = background;
				continue;
			}
			background.transform.position = new Vector3( newPos, background.transform.position.y, background.transform.position.z);
		}
		if(nextBackground != null)
		{
			// Uses currentLastBackground's position after this frame's move. For example, with the
			// last child at x 5, width 4, offset 0.1 and positive speed, the new position is 8.9.
			var newPos = speed > 0 ? currentLastBackground.transform.position.x + backgroundWidth - xSmoothOffset : currentLastBackground.transform.position.x - backgroundWidth + xSmoothOffset;
			
			// The recycled child becomes the new far end, so the next recycle chains after it.
			currentLastBackground = nextBackground;
			currentLastBackground.transform.position = new Vector3( newPos, currentLastBackground.transform.position.y, currentLastBackground.transform.position.z);
		}
	}
	
	/// <summary>
	/// Draws a red line with an arrowhead at the left border and a green one at the right border.
	/// It is skipped with useScreenSize because those borders are only known once init reads the
	/// camera.
	/// </summary>
	void OnDrawGizmos() 
	{
		if(useScreenSize)
			return;
		
		Gizmos.color = new Color(0.8f, 0.2f, 0.2f);
		gizmosZ = transform.position.z - 1.0f;
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + leftBorder, transform.position.y + gizmoYOffset + 2.0f, gizmosZ ),
		                new Vector3(transform.position.x + leftBorder, transform.position.y + gizmoYOffset - 2.0f, gizmosZ ) );
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + leftBorder - 0.5f, transform.position.y + gizmoYOffset + 0.5f, gizmosZ ),
		                new Vector3(transform.position.x + leftBorder, transform.position.y + gizmoYOffset, gizmosZ ) );
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + leftBorder - 0.5f, transform.position.y + gizmoYOffset - 0.5f, gizmosZ ),
		                new Vector3(transform.position.x + leftBorder, transform.position.y + gizmoYOffset, gizmosZ ) );
		
		Gizmos.color = new Color(0.2f, 0.8f, 0.2f);
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + rightBorder, transform.position.y + gizmoYOffset + 2.0f, gizmosZ ),
		                new Vector3(transform.position.x + rightBorder, transform.position.y + gizmoYOffset - 2.0f, gizmosZ ) );
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + rightBorder + 0.5f, transform.position.y + gizmoYOffset + 0.5f, gizmosZ ),
		                new Vector3(transform.position.x + rightBorder, transform.position.y + gizmoYOffset, gizmosZ ) );
		Gizmos.DrawLine( 
		                new Vector3(transform.position.x + rightBorder + 0.5f, transform.position.y + gizmoYOffset - 0.5f, gizmosZ ),
		                new Vector3(transform.position.x + rightBorder, transform.position.y + gizmoYOffset, gizmosZ ) );
	}

	public void init()
	{
		// Repeated calls do nothing once the list exists.
		if(listBackgrounds != null)
			return;
		
		if(useScreenSize)
		{
			// These values overwrite whatever borders were set in the inspector.
			leftBorder = -SWGM.shared.guiCamera.ScreenExtents.width *0.5f;
			rightBorder = SWGM.shared.guiCamera.ScreenExtents.width *0.5f;
		}
		
		var _scale = Vector3.one;
		listBackgrounds = new List<GameObject>();
		GameObject lastBackground = null;
		
		// The first child sets the spacing and is anchored to a border. Each later child is
		// chained off the previous one with the same rule Update uses, and takes the previous
		// child's y and z.
		foreach(Transform child in transform)
		{
			listBackgrounds.Add(child.gameObject);
			if(lastBackground != null)
			{
				child.position = new Vector3( speed > 0 ? lastBackground.transform.position.x + backgroundWidth - xSmoothOffset : lastBackground.transform.position.x - backgroundWidth + xSmoothOffset, lastBackground.transform.position.y, lastBackground.transform.position.z);
			}
			else
			{
				// Multiplies localScale up the whole parent chain so the measured width is in
				// world units.
				_scale = GetAllParentsScale(child.gameObject);
				tk2dSprite sprite = child.gameObject.GetComponent<tk2dSprite>();
				if(sprite)
				{
					backgroundWidth = sprite.GetUntrimmedBounds().size.x * _scale.x;
					// Centres the first child so its edge meets the border. Here the border value
					// is used directly as a world x; for example, leftBorder -5 with width 4 gives
					// x -3.
					if(speed > 0)
						sprite.transform.position = new Vector3(leftBorder + backgroundWidth *0.5f ,sprite.transform.position.y, sprite.transform.position.z);
					else
						sprite.transform.position = new Vector3(rightBorder - backgroundWidth *0.5f ,sprite.transform.position.y, sprite.transform.position.z);
				}
				else
				{
					tk2dClippedSprite clippedSprite = child.gameObject.GetComponent<tk2dClippedSprite>();
					if(clippedSprite)
					{
						backgroundWidth = clippedSprite.GetUntrimmedBounds().size.x * _scale.x;
						if(speed > 0)
							clippedSprite.transform.position = new Vector3(leftBorder + backgroundWidth *0.5f ,clippedSprite.transform.position.y, clippedSprite.transform.position.z);
						else
							clippedSprite.transform.position = new Vector3(rightBorder - backgroundWidth *0.5f ,clippedSprite.transform.position.y, clippedSprite.transform.position.z);
					}
				}
			}
			lastBackground = child.gameObject;
		}
		
		// The last child in hierarchy order, or null when there are no children.
		currentLastBackground = lastBackground;
	}
	
//	gets scale also for parent GameObjects
#region UTILITY FUNCTIONS
	Vector3 GetAllParentsScale(GameObject go)
	{
		// Returns the product of the localScale values from go up to the root; for example, a
		// scale of 2 under a parent with 0.5 gives 1.
		var _scale = Vector3.one;
		var _parent = go.transform;
		while (_parent != null)
		{
			_scale = new Vector3(_scale.x * _parent.localScale.x, _scale.y * _parent.localScale.y, _scale.z * _parent.localScale.z);
			if(_parent.parent != null)
				_parent = _parent.parent;
			else
				_parent = null;
		}
		return _scale;
	}
#endregion
}
