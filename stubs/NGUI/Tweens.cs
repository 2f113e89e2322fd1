// Stand-in for the NGUI UI plug-in's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha)
// and its EventDelegate. A tween moves its value from "from" to "to" over its duration, frame by
// frame, through its animation curve; when a one-shot tween ends it turns itself off, runs its
// onFinished delegates and sends callWhenFinished to its eventReceiver. A tween whose "from" and
// "to" are equal (as a prefab's tween is here, having no editor values) leaves its value alone.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public bool ignoreTimeScale = true;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	// How far the tween is, 0 at "from" and 1 at "to", and which way it runs.
	private float factor;
	private float direction = 1f;
	private float lastRealTime;

	/// <summary>Seconds still to wait before the tween moves.</summary>
	protected float delayLeft;

	/// <summary>Puts the value at the curve's point t (0 is "from", 1 is "to").</summary>
	protected abstract void Sample(float t);

	private void Apply()
	{
		Sample(animationCurve != null ? animationCurve.Evaluate(factor) : factor);
	}

	void OnEnable()
	{
		lastRealTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		// Time.realtimeSinceStartup runs on while Time.timeScale stops game time.
		float now = Time.realtimeSinceStartup;
		float delta = ignoreTimeScale ? now - lastRealTime : Time.deltaTime;
		lastRealTime = now;
		if (delayLeft > 0f)
		{
			delayLeft -= delta;
			return;
		}
		factor += direction * (duration > 0f ? delta / duration : 1f);
		if (style == Style.Loop)
		{
			if (factor > 1f || factor < 0f) factor -= (float)Math.Floor(factor);
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f)
			{
				factor = 2f - factor;
				direction = -direction;
			}
			else if (factor < 0f)
			{
				factor = -factor;
				direction = -direction;
			}
		}
		else if (direction > 0f ? factor >= 1f : factor <= 0f)
		{
			factor = Mathf.Clamp01(factor);
			Apply();
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this);
			return;
		}
		Apply();
	}

	public void PlayForward()
	{
		direction = 1f;
		enabled = true;
	}

	public void PlayReverse()
	{
		direction = -1f;
		enabled = true;
	}

	/// <summary>Back to the start of the way it runs: "from" when forward, "to" when reversed.</summary>
	public void ResetToBeginning()
	{
		factor = direction > 0f ? 0f : 1f;
		delayLeft = 0f;
		Apply();
	}

	/// <summary>Plays forward again from "from".</summary>
	public void Restart()
	{
		direction = 1f;
		ResetToBeginning();
		PlayForward();
	}

	/// <summary>The callback becomes the only onFinished delegate.</summary>
	public void SetOnFinished(EventDelegate.Callback callback)
	{
		onFinished.Clear();
		EventDelegate.Add(onFinished, callback);
	}

	/// <summary>The object's tween of that kind (added when it has none), started afresh, once, forward.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = go.GetComponent<T>();
		if (tween == null) tween = go.AddComponent<T>();
		tween.style = Style.Once;
		tween.duration = duration;
		tween.direction = 1f;
		tween.factor = 0f;
		tween.delayLeft = 0f;
		tween.enabled = true;
		return tween;
	}

	/// <summary>Ends the tween where it is going, at once, without its finishing calls.</summary>
	protected void Finish()
	{
		factor = direction > 0f ? 1f : 0f;
		Apply();
		enabled = false;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	// Not clamped: a curve may overshoot "to".
	protected override void Sample(float t)
	{
		if (from == to) return;
		value = from * (1f - t) + to * t;
	}

	/// <summary>Moves the object from its local position to pos.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = tween.value;
		tween.to = pos;
		if (duration <= 0f) tween.Finish();
		return tween;
	}

	/// <summary>Moves the object from where it is now by delta.</summary>
	public void AnimateFromCurrentPosition(Vector2 delta)
	{
		from = value;
		to = from + new Vector3(delta.x, delta.y, 0f);
		Restart();
	}

	/// <summary>After delay seconds, brings the object from its position plus delta back to where it is now.</summary>
	public void AnimateToCurrentPosition(Vector2 delta, float delay, float duration)
	{
		to = value;
		from = to + new Vector3(delta.x, delta.y, 0f);
		this.duration = duration;
		Restart();
		delayLeft = delay;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void Sample(float t)
	{
		if (from == to) return;
		transform.localScale = from * (1f - t) + to * t;
	}
}

/// <summary>Fades the object's panel, or else its widget.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void Sample(float t)
	{
		if (from == to) return;
		float alpha = from * (1f - t) + to * t;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = alpha;
			return;
		}
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null) widget.alpha = alpha;
	}
}

/// <summary>
/// A call kept for later: a callback, or a method named on a behaviour (of any visibility, as
/// the editor wires them). A oneShot delegate is dropped from its list once it has run.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot;

	private readonly Callback callback;
	private readonly MonoBehaviour target;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		for (Type t = target.GetType(); t != null && callback == null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			if (m != null && m.ReturnType == typeof(void))
				callback = (Callback)Delegate.CreateDelegate(typeof(Callback), target, m);
		}
		if (callback == null) Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()");
	}

	/// <summary>Runs the call; a method of a destroyed behaviour is not called.</summary>
	public void Execute()
	{
		if (callback == null) return;
		if ((object)target != null && target == null) return;
		callback();
	}

	public static void Add(List<EventDelegate> list, Callback callback)
	{
		list.Add(new EventDelegate(callback));
	}

	/// <summary>Runs every delegate of the list in order, dropping the oneShot ones.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate d in list.ToArray())
		{
			if (d == null) continue;
			d.Execute();
			if (d.oneShot) list.Remove(d);
		}
	}
}
