// Stand-in for GoKit (the Go tween engine): a stand-in. The tween settings builder.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings of one tween: the properties to animate (by name, through reflection), delay,
/// iterations, loop type, ease and callbacks.
/// </summary>
public class GoTweenConfig
{
	internal List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
	public int iterations = 1;
	public float delay;
	public GoLoopType loopType;
	public GoEaseType easeType;
	internal Action<AbstractGoTween> onUpdateHandler;
	internal Action<AbstractGoTween> onIterationEndHandler;
	internal Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
	{
		tweenProperties.Add(new FloatTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false)
	{
		tweenProperties.Add(new IntTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig vector3Prop(string propertyName, Vector3 endValue, bool isRelative = false)
	{
		tweenProperties.Add(new Vector3TweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig vector3XProp(string propertyName, float endValue, bool isRelative = false)
	{
		tweenProperties.Add(new Vector3XTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig vector3PathProp(string propertyName, GoSpline path, bool isRelative = false)
	{
		tweenProperties.Add(new Vector3PathTweenProperty(propertyName, path, isRelative));
		return this;
	}

	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false)
	{
		tweenProperties.Add(new ColorTweenProperty(propertyName, endValue, isRelative));
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		delay = seconds;
		return this;
	}

	public GoTweenConfig setIterations(int iterations)
	{
		this.iterations = iterations;
		return this;
	}

	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		this.iterations = iterations;
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig setLoopType(GoLoopType loopType)
	{
		this.loopType = loopType;
		return this;
	}

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		this.easeType = easeType;
		return this;
	}

	public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate)
	{
		onUpdateHandler = onUpdate;
		return this;
	}

	public GoTweenConfig onIterationEnd(Action<AbstractGoTween> onIterationEnd)
	{
		onIterationEndHandler = onIterationEnd;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		onCompleteHandler = onComplete;
		return this;
	}
}

public static class GoTweenConfigExtensions
{
	/// <summary>The call form of setEaseType that some callers use.</summary>
	public static GoTweenConfig easeType(this GoTweenConfig config, GoEaseType easeType)
	{
		return config.setEaseType(easeType);
	}
}
