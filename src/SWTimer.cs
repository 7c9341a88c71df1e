using UnityEngine;

[System.Serializable]
public class SWTimer 
{

	private float _timer;
	private bool _registered = false;
	
	public GameObject GOTimerDisplay;
	public tk2dTextMesh textCounter;
	GameObject CBReceiverGameObject;
	string CBReceiverMethodName;
	object CBReceiverParameter;
	SWTimerRepresentation timerRepresentation;
	
	public double GetTimeIntervalInMS ()
	{
		return _timer * 1000;
	}
	public void SetTimer (long timeIntervalInMS)
	{
		SetTimer(timeIntervalInMS, timerRepresentation);
	}
	public void SetTimer (long timeIntervalInMS, SWTimerRepresentation tRepresentation)
	{
		// Registers only once, so calling SetTimer again on a running timer just restarts it.
		if (!_registered) 
		{
			SWTimerManager.RegisterTimer(this);
			_registered = true;
		}
		timerRepresentation = tRepresentation;
		// Milliseconds to seconds, e.g. 2500 ms gives 2.5 s. A negative interval hides the display
		// and the timer stays registered but never counts down.
		_timer = timeIntervalInMS * 0.001f;
		if (_timer >= 0.0f) 
		{
			if (GOTimerDisplay != null)
				GOTimerDisplay.SetActive(true);
			// A zero delta refreshes the text at once without spending time. A zero interval is
			// left to the manager's next update, after the caller has set its callback.
			if (_timer > 0.0f)
				UpdateTimerByManager(0.0f);
		}
		else 
		{
			if (GOTimerDisplay != null)
				GOTimerDisplay.SetActive(false);
		}
}
	
public void UpdateTimerByManager (float deltaTime)
{
	if (_timer >= 0 && _registered)
	{
		_timer -= deltaTime;
		
		if(_timer > 0) 
		{
			if (textCounter != null)
			{
				string text = SWHelper.timeRepresentationOfTimeInSeconds(_timer, timerRepresentation);
				textCounter.text = text;
			}
		}
		else
		{
			_timer = 0;
			if (GOTimerDisplay != null)
				GOTimerDisplay.SetActive(false);
			// Removal is deferred by the manager, so unregistering here while it iterates is
			// allowed. It comes before the callback, so a callback may start the timer again.
			SWTimerManager.UnregisterTimer(this);
			_registered = false;
			// The receiver must have the method: RequireReceiver logs an error otherwise.
			if (CBReceiverGameObject != null && CBReceiverMethodName != null)
			{
				if (CBReceiverParameter != null)		
					CBReceiverGameObject.SendMessage(CBReceiverMethodName, CBReceiverParameter, SendMessageOptions.RequireReceiver);
				else
					CBReceiverGameObject.SendMessage(CBReceiverMethodName, SendMessageOptions.RequireReceiver);
			}
		}
	}
}
	
public void SetCallbackReceiverTimerFinished (GameObject goReceiver, string methodName, object parameter = null)
{
	CBReceiverGameObject = goReceiver;
	CBReceiverMethodName = methodName;
	CBReceiverParameter = parameter;
}

/// <summary>
/// A finished timer sits at zero and still counts as active; only a negative interval makes this
/// false.
/// </summary>
public bool IsActive ()
{
	if (_timer < 0.0f)
		return false;
	return true;
	
}

}
