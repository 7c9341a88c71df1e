/*
 * Scrolls one line of text leftward through a window bounded by two tk2d UI masks. Once the text
 * has passed the left border, it restarts at the right edge and raises On_ScrollerFinished. Start
 * finds the masks among the children when neither is assigned, computes leftBorder and places the
 * text. Update then moves the text by scrollSpeed world units per second, but only while scrolling
 * is on and SetText has produced a positive scrollLength. Setting isStartManually pauses scrolling
 * until OnStartManuallyOnPopInFinished re-lays out the window and resumes it.
 */
using UnityEngine;

public class ScrollTextController : MonoBehaviour 
{
	public tk2dTextMesh 	textScroll;

	public tk2dUIMask		depthMaskLeft;
	public tk2dUIMask		depthMaskRight;

	public float			scrollSpeed = 1.0f;
	public float			scrollLength;

	private float			leftBorder;
	
	private bool 			scrollerEnabled = true;
	
	private bool			_isStartManually;
    public delegate void ScrollerFinished();
    public event ScrollerFinished On_ScrollerFinished;
				
	private float			_manualLength;
	
	public bool isStartManually
	{
		get{return _isStartManually;}
		set
		{
			_isStartManually = value;
			if(value)
			{
				scrollerEnabled = false;	// is enabled in OnStartManuallyOnPopInFinished
			}
		}
	}
	
	void Start () 
	{
		if(depthMaskLeft == null && depthMaskRight == null)
		{
			tk2dUIMask[] depthMaskList = GetComponentsInChildren<tk2dUIMask>();
			foreach(tk2dUIMask item in depthMaskList)
			{
				// The first mask fills both slots. A later mask lying further left than the
				// current left mask replaces it, and any other mask replaces the right one, so two
				// masks end up split into left and right.
				if(depthMaskLeft == null)
				{
					depthMaskLeft = item;
					depthMaskRight = item;
				}
				else if(item.transform.position.x < depthMaskLeft.transform.position.x)
				{
					depthMaskLeft = item;
				}
				else
				{
					depthMaskRight = item;
				}
			}
		}
		
		if(depthMaskLeft != null)
		{
			// The border is the left mask's right edge. For example, a centre at -5 with width 2
			// gives -4.
			leftBorder = depthMaskLeft.transform.position.x + depthMaskLeft.size.x * 0.5f;
		}
		ResetScrollPosition();
	}

	void Update () 
	{
		if(scrollerEnabled && scrollLength > 0)
		{
			textScroll.transform.position = new Vector3(textScroll.transform.position.x - (Time.deltaTime*scrollSpeed),
														textScroll.transform.position.y,
														textScroll.transform.position.z);

			// Resets once the text's x position plus scrollLength falls below leftBorder.
			if(textScroll.transform.position.x + scrollLength < leftBorder)
			{
				ResetScrollPosition();

                // event that gets called when the text has scrolled over the selected area one time
                if (On_ScrollerFinished != null)
                {
                    On_ScrollerFinished();
                }
			}
		}
	}

	public void OnStartManuallyOnPopInFinished()
	{
		SetViewLength(_manualLength);
		leftBorder = depthMaskLeft.transform.position.x + depthMaskLeft.size.x * 0.5f*SWHelper.GetWorldScale(gameObject).x;
		ResetScrollPosition();
		
		scrollerEnabled = true;
	}

	private void ResetScrollPosition()
	{
		// Starts the text 0.1 units to the right of the right mask's left edge.
		textScroll.transform.position = new Vector3(depthMaskRight.transform.position.x - depthMaskRight.size.x * 0.5f + 0.1f,
													textScroll.transform.position.y,
													textScroll.transform.position.z);
	}
	
	public void SetText(string text)
	{
		// Strips newlines so the text stays on one line and its measured width matches what
		// scrolls.
		text = text.Replace("\n", string.Empty);
		textScroll.text = text;
		
		Bounds textBounds = textScroll.GetEstimatedMeshBoundsForString(text);
		scrollLength = textBounds.size.x;
	}
	
	public void SetViewLength(float length)
	{
		_manualLength = length;
		// Places each mask just outside a window of the given width centred on this object's local
		// x. For example, length 10 at x 0 with masks of width 2 puts the mask centres at -6 and
		// 6.
		depthMaskLeft.transform.localPosition = new Vector3(transform.localPosition.x - length * 0.5f - depthMaskLeft.size.x * 0.5f,
															depthMaskLeft.transform.localPosition.y,
															depthMaskLeft.transform.localPosition.z);
		
		depthMaskRight.transform.localPosition = new Vector3(transform.localPosition.x + length * 0.5f + depthMaskRight.size.x * 0.5f,
															 depthMaskRight.transform.localPosition.y,
															 depthMaskRight.transform.localPosition.z);
	}
}
