// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions. A stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutines.Wait wait;
		internal object waitFor;
		internal double resumeAt;
		internal int yieldFrame;
	}

	internal static class Coroutines
	{
		internal enum Phase { Fixed, Update, EndOfFrame }
		internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Coroutine, Done }

		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly Dictionary<Type, Func<object, bool>> isDoneReaders = new Dictionary<Type, Func<object, bool>>();

		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = mb, routine = routine, methodName = methodName };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in running.ToArray())
				if (c.owner == (object)mb && which(c)) c.done = true;
			running.RemoveAll(c => c.done);
		}

		internal static void Clear() { running.Clear(); }

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					c.done = true;
					break;
				}
				if (c.done) break;
				if (!moved)
				{
					c.stack.Pop();
					if (c.stack.Count == 0) c.done = true;
					continue;
				}
				object current = top.Current;
				c.yieldFrame = Time.frameCount;
				c.waitFor = current;
				if (current is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (current is WaitForSeconds ws) { c.wait = Wait.Seconds; c.resumeAt = Time.now + ws.seconds; }
				else if (current is WaitForEndOfFrame) c.wait = Wait.EndOfFrame;
				else if (current is WaitForFixedUpdate) c.wait = Wait.FixedUpdate;
				else if (current is Coroutine) c.wait = Wait.Coroutine;
				else if (current != null && IsDoneReader(current.GetType()) != null) c.wait = Wait.Done;
				else c.wait = Wait.Frame;
				return;
			}
			running.Remove(c);
			// Those waiting on it go on at once.
			foreach (Coroutine waiter in running.ToArray())
				if (!waiter.done && waiter.wait == Wait.Coroutine && waiter.waitFor == c) Step(waiter);
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			switch (c.wait)
			{
				case Wait.EndOfFrame: return phase == Phase.EndOfFrame;
				case Wait.FixedUpdate: return phase == Phase.Fixed;
			}
			if (phase != Phase.Update || c.yieldFrame >= Time.frameCount) return false;
			switch (c.wait)
			{
				case Wait.Seconds: return Time.now >= c.resumeAt - 1e-6;
				case Wait.Coroutine: return ((Coroutine)c.waitFor).done;
				case Wait.Done: return IsDoneReader(c.waitFor.GetType())(c.waitFor);
				default: return true;
			}
		}

		internal static void Tick(Phase phase)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (Ready(c, phase)) Step(c);
			}
			running.RemoveAll(c => c.done);
		}

		// Any object with a bool isDone (WWW, AsyncOperation, AssetBundleRequest, ...) is waited on.
		static Func<object, bool> IsDoneReader(Type type)
		{
			if (isDoneReaders.TryGetValue(type, out Func<object, bool> reader)) return reader;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			PropertyInfo p = type.GetProperty("isDone", flags);
			FieldInfo f = type.GetField("isDone", flags);
			if (p != null && p.PropertyType == typeof(bool)) reader = o => (bool)p.GetValue(o);
			else if (f != null && f.FieldType == typeof(bool)) reader = o => (bool)f.GetValue(o);
			isDoneReaders[type] = reader;
			return reader;
		}
	}
}
