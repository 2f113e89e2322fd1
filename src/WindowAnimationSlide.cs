/*
 * A window animation that drops the window in from above the screen with a slight overshoot, and
 * slides it down past the bottom to close. Both tweens take 0.3 seconds and follow Time.timeScale.
 */
using UnityEngine;

public class WindowAnimationSlide: WindowAnimation 
{
	public static readonly float dropWindowDuration = 0.3f;
	
	public override void Open(EventDelegate completeDelegate) {
		// The window's bounds decide where it ends up. Example: a 400 by 300 window on a UIRoot
		// active height of 640 travels from (-200, 620) to (-200, 150), and z stays unchanged.
		Vector3 drawWindowSize = NGUIMath.CalculateRelativeWidgetBounds(transform).size;
		
		float localStartX = - drawWindowSize.x/2;
		float localFinishY = + drawWindowSize.y/2;
		
		float screenHeight = GameObject.FindGameObjectWithTag("MainUI").GetComponent<UIRoot>().activeHeight;
		
		float localStartY = drawWindowSize.y + screenHeight/2;
		
		float depth = transform.localPosition.z;
		
		Vector3 to = new Vector3(localStartX, localFinishY, depth);
		Vector3 from = new Vector3(localStartX, localStartY, depth);
		
		transform.localPosition = from;
		
		TweenPosition tweenPosition = gameObject.AddComponent<TweenPosition>();
		
		tweenPosition.ignoreTimeScale = false;
		
		// The curve runs to 1.02, back to 0.98, and settles at 1, so the window slightly
		// overshoots and then rebounds.
		tweenPosition.animationCurve.AddKey(new Keyframe(0, 0f));
		tweenPosition.animationCurve.AddKey(new Keyframe(0.333f, 1.02f));
		tweenPosition.animationCurve.AddKey(new Keyframe(0.666f, 0.98f));
		tweenPosition.animationCurve.AddKey(new Keyframe(1,1f));
		
		tweenPosition.onFinished.Add(completeDelegate);
		
		tweenPosition.from = from;
		tweenPosition.to = to;
		tweenPosition.duration = dropWindowDuration;
	}
	
	public override void Close(EventDelegate completeDelegate) {
		TweenPosition tweenPosition = gameObject.AddComponent<TweenPosition>();
		
		tweenPosition.ignoreTimeScale = false;
		
		tweenPosition.onFinished.Add(completeDelegate);
		
		float localFinishX = transform.localPosition.x;
		
		float screenHeight = GameObject.FindGameObjectWithTag("MainUI").GetComponent<UIRoot>().activeHeight;
		// Only y changes. With an active height of 640 the window ends at y -640, keeping its x
		// and z.
		float localFinishY = - screenHeight;
		float depth = transform.localPosition.z;
		
		tweenPosition.from = transform.localPosition;
		tweenPosition.to = new Vector3(localFinishX, localFinishY, depth);
		tweenPosition.duration = dropWindowDuration;
	}
}
