// Stand-in for the NGUI UI plug-in's input pieces (UIEventListener, UIButtonMessage,
// UIButtonColor, UIButton, UISlider, UIToggle). The host's clicks and presses arrive as Unity's
// OnClick/OnPress messages sent to the object; an object whose collider is off gets none, as no
// touch would reach it.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);

	public VoidDelegate onClick;
	public BoolDelegate onPress;

	/// <summary>The object's listener, added when it has none.</summary>
	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}

	void OnClick()
	{
		if (onClick != null && !Blocked(gameObject)) onClick(gameObject);
	}

	void OnPress(bool isPressed)
	{
		if (onPress != null && !Blocked(gameObject)) onPress(gameObject, isPressed);
	}

	internal static bool Blocked(GameObject go)
	{
		Collider c = go.GetComponent<Collider>();
		return c != null && !c.enabled;
	}
}

/// <summary>Sends functionName to target when clicked: a button wired to a method in the editor.</summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!UIEventListener.Blocked(gameObject)) target.SendMessage(functionName, gameObject);
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State state = State.Normal;

	public void SetState(State state, bool instant)
	{
		this.state = state;
	}
}

public class UIButton : UIButtonColor
{
	/// <summary>A disabled button has its collider off, so it takes no clicks, and looks disabled.</summary>
	public bool isEnabled
	{
		get { return state != State.Disabled; }
		set
		{
			collider.enabled = value;
			SetState(value ? State.Normal : State.Disabled, true);
		}
	}

	public override string Describe()
	{
		return isEnabled ? null : "disabled";
	}
}

public class UISlider : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float current;

	/// <summary>Kept within 0..1; onChange runs when the value really changes.</summary>
	public float value
	{
		get { return current; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == current) return;
			current = v;
			EventDelegate.Execute(onChange);
		}
	}

	public override string Describe()
	{
		return current.ToString("0.##", CultureInfo.InvariantCulture);
	}
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool state;

	/// <summary>onChange runs when the state really changes.</summary>
	public bool value
	{
		get { return state; }
		set
		{
			if (value == state) return;
			state = value;
			EventDelegate.Execute(onChange);
		}
	}

	void OnClick()
	{
		if (!UIEventListener.Blocked(gameObject)) value = !value;
	}

	public override string Describe()
	{
		return state ? "on" : "off";
	}
}
