/*
 * Shrinks a transform to scaleFactor times its Awake-time scale while a tk2d UI item is held, and
 * restores that scale on release. The change runs as a linear Go tween over duration seconds, or
 * snaps at once when duration is zero or less. Each new tween first kills the tweens targeting the
 * same transform, so a quick release replaces a running press tween rather than overlapping it.
 */
using UnityEngine;

public class SWUITweenItem : MonoBehaviour 
{
	public SWUITweenType	tweenType;
	public tk2dUIItem		uiItem;
	
	private Transform		_transform;
	[HideInInspector]
	public float 			duration = 0.2f;
	
	private Vector3			origScale = Vector3.zero;
	[HideInInspector]
	public Vector3			scaleFactor = new Vector3(0.95f, 0.95f, 1);
	public bool 			canButtonBeHeldDown = true;
	
	/// <summary>
	/// Hides the inherited transform property with a cached GetComponent lookup.
	/// </summary>
	public Transform transform {
		get
		{
			if(_transform == null)
			{
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
	}
	
	void Awake()
	{
		origScale = transform.localScale;
	}
	
	void OnEnable()
	{
		if (uiItem)
		{
			uiItem.OnDown += ButtonDown;
			uiItem.OnUp += ButtonUp;
		}
	}
	
	void OnDisable()
	{
		if (uiItem)
		{
			uiItem.OnDown -= ButtonDown;
			uiItem.OnUp -= ButtonUp;
		}
	}

	void ButtonDown()
	{
			switch(tweenType)
			{
			case SWUITweenType.ScaleTween:
				// Only x and y are scaled. For example, an original scale of (2,2,1) with a factor
				// of (0.95,0.95,1) targets (1.9,1.9,1).
				Vector3 targetScale = new Vector3(origScale.x*scaleFactor.x,
												  origScale.y*scaleFactor.y,
												  origScale.z);
				if(duration <= 0)
				{
					transform.localScale = targetScale;
				}
				else
				{
					Go.killAllTweensWithTarget(transform);

					GoTweenConfig go = new GoTweenConfig();
					go.easeType = GoEaseType.Linear;
					
					go.vector3Prop("localScale", targetScale);
					
					Go.to(transform, duration, go);
				}
				break;
			}
	}

	void ButtonUp()
	{
		if(duration <= 0)
		{
			transform.localScale = origScale;
		}
		else
		{
			Go.killAllTweensWithTarget(transform);
		
			GoTweenConfig go = new GoTweenConfig();
			go.easeType = GoEaseType.Linear;
			
			go.vector3Prop("localScale", origScale);
			
			Go.to(transform, duration, go);
		}
	}
	
	/// <summary>
	/// Stops any tween still targeting this transform once the object is destroyed.
	/// </summary>
	void OnDestroy()
	{
		Go.killAllTweensWithTarget(transform);
	}
}
