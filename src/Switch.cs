/*
 * A two-state toggle that shows the enabled object or the disabled object to match the stored
 * state.
 */
using UnityEngine;

public class Switch : MonoBehaviour {
	[SerializeField]
	private bool state;
	[SerializeField]
	private string disabledIconName;
	[SerializeField]
	private string enabledIconName;
	[SerializeField]
	private GameObject disabled;
	[SerializeField]
	private GameObject isEnabled;


	public bool GetState() {
		return state;
	}

	public void SetState(bool state) {
		this.state = state;
		isEnabled.SetActive(state);
		// Exactly one of the two objects is active after every call.
		disabled.SetActive(!state);
	}

	public void SwitchState() {
		// The flipped value is applied through SetState, so the visible objects always follow it.
		state = !state;
		SetState(state);
	}
}
