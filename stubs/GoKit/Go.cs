// Stand-in for GoKit (the Go tween engine): a stand-in. The tween runner, driven by the frame loop.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the live tweens each frame with Time.deltaTime from a hidden object that survives scene
/// loads. A tween whose target object was destroyed is dropped without callbacks.
/// </summary>
public class Go : MonoBehaviour
{
	private static Go _instance;
	private static List<AbstractGoTween> _tweens = new List<AbstractGoTween>();

	private static void ensureInstance()
	{
		if (_instance != null)
			return;
		_tweens.Clear();
		var go = new GameObject("GoKit");
		DontDestroyOnLoad(go);
		_instance = go.AddComponent<Go>();
	}

	private void Update()
	{
		if (_instance != this)
			return;
		foreach (var tween in _tweens.ToArray())
		{
			if (!_tweens.Contains(tween))
				continue;
			if (tween is GoTween t && t.target is Object o && o == null)
			{
				_tweens.Remove(tween);
				continue;
			}
			if (tween.update(Time.deltaTime) && tween.autoRemoveOnComplete)
				_tweens.Remove(tween);
		}
	}

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	internal static void addTween(AbstractGoTween tween)
	{
		ensureInstance();
		if (!_tweens.Contains(tween))
			_tweens.Add(tween);
	}

	internal static void removeTween(AbstractGoTween tween)
	{
		_tweens.Remove(tween);
	}

	public static List<GoTween> tweensWithTarget(object target)
	{
		var list = new List<GoTween>();
		foreach (var tween in _tweens)
			if (tween is GoTween t && ReferenceEquals(t.target, target))
				list.Add(t);
		return list;
	}

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var tween in tweensWithTarget(target))
			tween.destroy();
	}
}
