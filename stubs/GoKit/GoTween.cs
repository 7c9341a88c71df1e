// Stand-in for GoKit (the Go tween engine): a stand-in. Tweens and chains.
using System;
using System.Collections.Generic;

internal enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}

/// <summary>
/// Common timing of a tween or a chain: delay, iterations (-1 forever), loop type, time scale,
/// and the update, iteration-end and complete callbacks.
/// </summary>
public abstract class AbstractGoTween
{
	internal GoTweenState state { get; set; }
	internal float duration { get; set; }
	internal float delay { get; set; }
	internal int iterations { get; set; } = 1;
	internal GoLoopType loopType { get; set; }
	public float timeScale { get; set; } = 1f;
	public bool autoRemoveOnComplete { get; set; } = true;

	protected Action<AbstractGoTween> onUpdateHandler;
	protected Action<AbstractGoTween> onIterationEndHandler;
	protected Action<AbstractGoTween> onCompleteHandler;

	protected float elapsedDelay;
	protected float iterationTime;
	protected int completedIterations;

	protected bool isReversedIteration
	{
		get { return loopType == GoLoopType.PingPong && completedIterations % 2 == 1; }
	}

	/// <summary>Advances by deltaTime; returns true once the tween has completed or been destroyed.</summary>
	internal bool update(float deltaTime)
	{
		if (state == GoTweenState.Complete || state == GoTweenState.Destroyed)
			return true;
		if (state == GoTweenState.Paused)
			return false;
		deltaTime *= timeScale;
		if (elapsedDelay < delay)
		{
			elapsedDelay += deltaTime;
			if (elapsedDelay < delay)
				return false;
			deltaTime = elapsedDelay - delay;
		}
		iterationTime += deltaTime;
		while (iterationTime >= duration)
		{
			apply(isReversedIteration ? 0f : duration);
			onUpdateHandler?.Invoke(this);
			iterationTime -= duration;
			completedIterations++;
			onIterationEndHandler?.Invoke(this);
			if (state == GoTweenState.Destroyed)
				return true;
			if (iterations >= 0 && completedIterations >= iterations)
			{
				state = GoTweenState.Complete;
				onCompleteHandler?.Invoke(this);
				return true;
			}
			onIterationStart();
			if (duration <= 0f)
			{
				iterationTime = 0f;
				if (iterations < 0)
					break;
			}
		}
		apply(isReversedIteration ? duration - iterationTime : iterationTime);
		onUpdateHandler?.Invoke(this);
		return false;
	}

	/// <summary>Sets the animated values for the given time into the iteration.</summary>
	protected abstract void apply(float time);

	protected virtual void onIterationStart()
	{
	}

	public void play()
	{
		if (state == GoTweenState.Paused)
			state = GoTweenState.Running;
		if (state == GoTweenState.Running)
			Go.addTween(this);
	}

	public void pause()
	{
		if (state == GoTweenState.Running)
			state = GoTweenState.Paused;
	}

	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}
}

/// <summary>Animates the config's properties of one target over its duration.</summary>
public class GoTween : AbstractGoTween
{
	internal object target { get; private set; }
	private readonly GoEaseType easeType;
	private readonly List<AbstractTweenProperty> properties;
	private bool didInit;

	public GoTween(object target, float duration, GoTweenConfig config)
	{
		this.target = target;
		this.duration = duration;
		delay = config.delay;
		iterations = config.iterations;
		loopType = config.loopType;
		easeType = config.easeType;
		properties = config.tweenProperties;
		onUpdateHandler = config.onUpdateHandler;
		onIterationEndHandler = config.onIterationEndHandler;
		onCompleteHandler = config.onCompleteHandler;
	}

	protected override void apply(float time)
	{
		if (!didInit)
		{
			didInit = true;
			foreach (var property in properties)
				property.init(target);
		}
		float t = duration > 0f ? GoEase.ease(easeType, Math.Clamp(time / duration, 0f, 1f)) : 1f;
		foreach (var property in properties)
			property.tick(target, t);
	}

	protected override void onIterationStart()
	{
		if (loopType != GoLoopType.RestartFromBeginning)
			return;
		foreach (var property in properties)
			property.tick(target, 0f);
	}
}

/// <summary>Plays tweens and delays one after the other; it completes after the last.</summary>
public class GoTweenChain : AbstractGoTween
{
	private readonly List<KeyValuePair<float, AbstractGoTween>> items = new List<KeyValuePair<float, AbstractGoTween>>();
	private int current;
	private float lastTime;

	public GoTweenChain()
	{
		state = GoTweenState.Paused;
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		Go.removeTween(tween);
		items.Add(new KeyValuePair<float, AbstractGoTween>(duration, tween));
		duration += tween.delay + tween.duration * tween.iterations;
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		duration += delay;
		return this;
	}

	/// <summary>Hands each started item the part of this step that falls after its start.</summary>
	protected override void apply(float time)
	{
		float previous = lastTime;
		lastTime = time;
		while (current < items.Count && items[current].Key <= time)
		{
			var tween = items[current].Value;
			float step = time - Math.Max(items[current].Key, previous);
			if (time >= duration)
				step += 0.001f;
			if (tween.state == GoTweenState.Paused)
				tween.play();
			Go.removeTween(tween);
			if (!tween.update(step))
				return;
			current++;
		}
	}
}
