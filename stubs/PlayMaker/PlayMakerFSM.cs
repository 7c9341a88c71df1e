// Stand-in for PlayMaker (HutongGames.PlayMaker): a stand-in. The component that runs one FSM.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Holds one FSM. On Start it enters its start state. Entering a state calls the state's method
/// on every other component of this GameObject that has it (a method returning IEnumerator is started
/// as a coroutine there). Then "FINISHED" is sent: after finishAfter seconds if that is >= 0,
/// else once the method or its coroutines are done; unless the FSM has moved on meanwhile.
/// SendEvent takes the active state's transition for the event, else a global one, else
/// ignores it; BroadcastEvent does that for every active FSM.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
	private const string FinishedEvent = "FINISHED";
	private static readonly List<PlayMakerFSM> fsmList = new List<PlayMakerFSM>();

	private readonly Fsm fsm = new Fsm();
	private int entries;

	public string StartState
	{
		get { return fsm.StartState; }
		set { fsm.StartState = value; }
	}

	public string ActiveStateName
	{
		get { return fsm.ActiveStateName; }
	}

	public void AddState(string name, string method = null, float finishAfter = -1)
	{
		fsm.AddState(name, method, finishAfter);
	}

	public void AddTransition(string fromState, string eventName, string toState)
	{
		fsm.AddTransition(fromState, eventName, toState);
	}

	public void AddGlobalTransition(string eventName, string toState)
	{
		fsm.AddGlobalTransition(eventName, toState);
	}

	private void Awake()
	{
		fsmList.Add(this);
	}

	private void OnDestroy()
	{
		fsmList.Remove(this);
	}

	private void Start()
	{
		if (fsm.StartState != null)
			Enter(fsm.states[fsm.StartState]);
	}

	public void SendEvent(string eventName)
	{
		var target = fsm.Target(eventName);
		if (target != null)
			Enter(target);
	}

	public static void BroadcastEvent(string eventName)
	{
		foreach (var fsm in fsmList.ToArray())
			if (fsm != null && fsm.enabled && fsm.gameObject.activeInHierarchy)
				fsm.SendEvent(eventName);
	}

	private void Enter(Fsm.State state)
	{
		fsm.activeState = state;
		int entry = ++entries;
		var coroutines = new List<Coroutine>();
		if (state.method != null)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (var receiver in GetComponents<MonoBehaviour>())
			{
				if (receiver == this)
					continue;
				MethodInfo method = null;
				for (var type = receiver.GetType(); type != null && method == null; type = type.BaseType)
					method = type.GetMethod(state.method, flags | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
				if (method == null)
					continue;
				object result;
				try
				{
					result = method.Invoke(receiver, null);
				}
				catch (TargetInvocationException e)
				{
					Debug.LogException(e.InnerException);
					continue;
				}
				if (result is IEnumerator routine)
					coroutines.Add(receiver.StartCoroutine(routine));
			}
		}
		if (entry != entries)
			return;
		if (state.finishAfter >= 0)
			StartCoroutine(FinishLater(entry, new WaitForSeconds(state.finishAfter)));
		else if (coroutines.Count > 0)
			StartCoroutine(FinishAfterCoroutines(entry, coroutines));
		else
			SendEvent(FinishedEvent);
	}

	private IEnumerator FinishLater(int entry, object wait)
	{
		yield return wait;
		if (entry == entries)
			SendEvent(FinishedEvent);
	}

	private IEnumerator FinishAfterCoroutines(int entry, List<Coroutine> coroutines)
	{
		foreach (var coroutine in coroutines)
			yield return coroutine;
		if (entry == entries)
			SendEvent(FinishedEvent);
	}
}

/// <summary>PlayMaker's on-screen state display; nothing is drawn here.</summary>
public class PlayMakerGUI : MonoBehaviour
{
}
