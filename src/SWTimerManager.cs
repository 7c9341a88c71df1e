using UnityEngine;
using System.Collections;

public class SWTimerManager : MonoBehaviour 
{
	private static SWTimerManager _instance = null;

    public static SWTimerManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(SWTimerManager)) as SWTimerManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("SWTimerManager");
					_instance = go.AddComponent<SWTimerManager>();
				}
			}
			return _instance;
		}
	}

	bool isInBackground = false;
	long timeMovedInBackground = 0;
		
	public ArrayList registeredTimers = new ArrayList();
	public ArrayList toDeleteTimers = new ArrayList();

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Frames are skipped while paused; the elapsed background time is applied once on resume
		// instead.
		if (!isInBackground)
		{
			// Removals are applied before iterating because timers unregister themselves during
			// the loop; removing directly would break the foreach.
			if (toDeleteTimers.Count > 0)
			{
				foreach (SWTimer timer in toDeleteTimers)
					registeredTimers.Remove(timer);
				toDeleteTimers.Clear();
			}
			// A copy: a finished timer's callback may register timers during the loop.
			foreach (SWTimer timer in registeredTimers.ToArray())
				timer.UpdateTimerByManager(Time.deltaTime);
		}
	}

	void OnApplicationPause(bool paused)
	{
		System.DateTime utcNow = System.DateTime.UtcNow;
		
		if (paused)
		{
			timeMovedInBackground = utcNow.Ticks;
			isInBackground = true;
		}
		else
		{
			// Ticks are 100 ns, so 1e-7 converts to seconds, e.g. 30,000,000 ticks give 3 s. Large
			// gaps lose precision as float.
			float deltaTime = (utcNow.Ticks - timeMovedInBackground) * 0.0000001f; // <- equals differenz in seconds
			// Timers finishing here are queued for deletion and removed on the next Update. A copy,
			// as in Update.
			foreach (SWTimer timer in registeredTimers.ToArray())
				timer.UpdateTimerByManager(deltaTime);
			isInBackground = false;
		}
	}

	public static void ResetManager()
	{
		if (_instance != null)
		{
			_instance.registeredTimers.Clear();
			_instance.toDeleteTimers.Clear();
		}
		// Clearing the field makes the next access find or create a manager again.
		_instance = null;
	}

	public static void RegisterTimer(SWTimer timer)
	{
		// A timer started again before its queued removal is applied stays registered.
		if (instance.toDeleteTimers.Contains(timer))
			instance.toDeleteTimers.Remove(timer);
		else if (instance.registeredTimers.Contains(timer))
			Debug.LogWarning("RegisterTimer: Timer already registered.");
		else
			instance.registeredTimers.Add(timer);
	}

	public static void UnregisterTimer(SWTimer timer)
	{
		// Only queues the timer; it keeps receiving updates until the next Update applies the
		// queue.
		if (instance.registeredTimers.Contains(timer))
			instance.toDeleteTimers.Add(timer);
		else
			Debug.LogWarning("UnregisterTimer:Timer not found.");
	}

}
