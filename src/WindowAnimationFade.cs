/*
 * A window animation that fades the panel's alpha from its current value to 1 on open or to 0 on
 * close over 0.15 seconds. The given delegate runs when the tween finishes.
 */
using UnityEngine;

public class WindowAnimationFade: WindowAnimation 
{
	public override void Open(EventDelegate completeDelegate)
	{
		// Each call adds a new TweenAlpha component rather than reusing an existing one.
		TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
		tweenAlpha.onFinished.Add(completeDelegate);
		tweenAlpha.from = GetComponent<UIPanel>().alpha;
		tweenAlpha.to = 1f;
		tweenAlpha.duration = 0.15f;
	}

	public override void Close(EventDelegate completeDelegate)
	{
		TweenAlpha tweenAlpha = gameObject.AddComponent<TweenAlpha>();
		tweenAlpha.onFinished.Add(completeDelegate);
		tweenAlpha.from = GetComponent<UIPanel>().alpha;
		tweenAlpha.to = 0f;
		tweenAlpha.duration = 0.15f;
	}
}
