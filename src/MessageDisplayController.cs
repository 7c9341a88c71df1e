/*
 * Queues messages and plays them one at a time in a scrolling text bar, with listMessages[0] being
 * the message now scrolling or next to scroll. ScrollerFinished drops that message and starts the
 * next one, or hides the scroller when the queue is empty. New messages start scrolling only while
 * the display is visible and no tutorial is shown. Otherwise they wait until SetIsVisible turns
 * the display on.
 */
using System.Collections;
using UnityEngine;
using DarkTonic.MasterAudio;

public class MessageDisplayController : MonoBehaviour
{
	public ScrollTextController scroller;

	public ArrayList listMessages;

	[HideInInspector]
	public bool isVisible;
	[HideInInspector]
	public bool scrollerIsActive;

	/// <summary>
	/// Searches the scene on every access, so callers get null when no instance exists.
	/// </summary>
	public static MessageDisplayController current
	{
		get{
			return FindObjectOfType<MessageDisplayController>();
		}
	}

	void OnEnable()
	{
		scroller.On_ScrollerFinished += new ScrollTextController.ScrollerFinished(ScrollerFinished);
	}

	void OnDisable()
	{
		scroller.On_ScrollerFinished -= new ScrollTextController.ScrollerFinished(ScrollerFinished);
	}

	void OnDestroy()
	{
		scroller.On_ScrollerFinished -= new ScrollTextController.ScrollerFinished(ScrollerFinished);
	}

	void Awake()
	{
		listMessages = new ArrayList();
		scroller.gameObject.SetActive(false);
	}

	void Start () {
	
	}

	void Update () {
	
	}

	void ScrollerFinished()
	{

		// Assumes the finished message is still at index 0; an empty list would throw here.
		listMessages.RemoveAt(0);
		if(listMessages.Count > 0)
		{
			SetScrollText(SWHelper.SafeStringCast(listMessages[0]));
		}
		else
		{
			scrollerIsActive = false;
			scroller.gameObject.SetActive(false);
		}
	}

	public void SetIsVisible(bool visible)
	{
		if(visible != isVisible)
		{
			isVisible = visible;
			// Becoming visible resumes the queue. SetScrollText sets scrollerIsActive, so the next
			// check turns the scroller object on.
			if(isVisible == true && scrollerIsActive == false && listMessages.Count > 0)
				SetScrollText(SWHelper.SafeStringCast(listMessages[0]));

			if(scrollerIsActive == true)
				scroller.gameObject.SetActive(isVisible);

		}
	}

	public static void SetMessage(string message)
	{
		MessageDisplayController instance = MessageDisplayController.current;
		if(instance != null)
		{
			instance.AddMessage(message);
		}
	}

	public void AddMessage(string message)
	{
		// Text that is already queued or scrolling is dropped.
		if (listMessages.Contains (message))
						return;

		if (isVisible == true && !TutorialManager.isVisible) {
			// Starts scrolling the first waiting message only when nothing is scrolling; otherwise
			// the message waits its turn.
			listMessages.Add (message);
			if (scrollerIsActive == false) {
				scroller.gameObject.SetActive (true);
				SetScrollText (SWHelper.SafeStringCast (listMessages [0]));
			}
		} else {
			
			listMessages.Add (message);
		}
	}

	void SetScrollText(string text)
	{
		MasterAudio.PlaySound("New Message");
		scrollerIsActive = true;
		scroller.SetText(text);
	}



	public static void HandleDisplayMessages(ArrayList messages)
	{
		//iterate over array
		MessageDisplayController displayController = MessageDisplayController.current;
		if(displayController != null)
		{
			// Each entry must be a Hashtable with a text key. When a placeholder table is present,
			// it is filled into the localized text.
			foreach (Hashtable htMessage in messages)
			{
				if(htMessage.ContainsKey("placeholder"))
				{
					Hashtable placeholders = (Hashtable)htMessage["placeholder"];
					displayController.AddMessage(SWHelper.GetLocalizedPlaceholderExchangedString(SWHelper.SafeStringCast(htMessage["text"]), placeholders));
				}
				else
				{
					displayController.AddMessage(SWHelper.GetLocalizedString(SWHelper.SafeStringCast(htMessage["text"])));
				}

			}			
		}		
	}

}
