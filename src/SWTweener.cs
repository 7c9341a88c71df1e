/*
 * Interpolates a float linearly from start to end, adding Time.deltaTime on each ProcessTweener
 * call after InitTweener fills the data passed by ref.
 */
using UnityEngine;

public class SWTweener
{
	public static void InitTweener(ref SWTweenData tweenData, float duration, float startValue, float endValue)
	{
		tweenData.duration = duration;
		tweenData.startValue = startValue;
		tweenData.endValue = endValue;
		tweenData.curTime = 0.0f;
		tweenData.curValue = startValue;
		tweenData.deltaValue = endValue - startValue;
	}

	public static float ProcessTweener(ref SWTweenData tweenData)
	{
		if (tweenData.curTime < tweenData.duration)
		{
			tweenData.curTime += Time.deltaTime;
			if (tweenData.curTime >= tweenData.duration)
			{
				tweenData.curValue = tweenData.endValue;
			}
			else
			{
				// For example, start 2, end 6, duration 1 and curTime 0.25 give 2 + 0.25 * 4 = 3.
				tweenData.curValue = tweenData.startValue + tweenData.curTime/tweenData.duration * tweenData.deltaValue;
			}
		}
		return tweenData.curValue;
	}
}
