// Stand-in for PlayMaker (HutongGames.PlayMaker): a stand-in. The state graph of one FSM.
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
	/// <summary>
	/// States by name, each with the method it sends and an optional finish time, transitions by
	/// event name per state, and global transitions. The graph is scene data: the host builds it.
	/// </summary>
	public class Fsm
	{
		internal class State
		{
			public string name;
			public string method;
			public float finishAfter;
			public readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
		}

		internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
		internal readonly Dictionary<string, string> globalTransitions = new Dictionary<string, string>();
		internal State activeState;

		public string StartState { get; set; }

		public string ActiveStateName
		{
			get { return activeState != null ? activeState.name : null; }
		}

		internal void AddState(string name, string method, float finishAfter)
		{
			states[name] = new State { name = name, method = method, finishAfter = finishAfter };
			if (StartState == null)
				StartState = name;
		}

		internal void AddTransition(string fromState, string eventName, string toState)
		{
			states[fromState].transitions[eventName] = toState;
		}

		internal void AddGlobalTransition(string eventName, string toState)
		{
			globalTransitions[eventName] = toState;
		}

		/// <summary>The state that the event leads to from the active state, or null.</summary>
		internal State Target(string eventName)
		{
			if (activeState == null)
				return null;
			string to;
			if (!activeState.transitions.TryGetValue(eventName, out to) && !globalTransitions.TryGetValue(eventName, out to))
				return null;
			return states[to];
		}
	}
}
