/*
 * A floating score number. It shows the value through ImageDigit, moves 30 units up from the
 * position set by SetPosition, and destroys its own GameObject when the position tween finishes.
 */
using UnityEngine;
using PFExtensions;

public class ScorePopup : MonoBehaviour {
	[SerializeField]
	private TweenPosition tweenPosition;
	[SerializeField]
	private ImageDigit imageDigit;

	void Awake() {
		// The tween calls OnTweenEnd by name on its own GameObject when it finishes.
		tweenPosition.eventReceiver = tweenPosition.gameObject;
		tweenPosition.callWhenFinished = "OnTweenEnd";
	}
	// Use this for initialization
	void Start () {
	
	}

	public void Load(int score) {
		imageDigit.Load(score, true);
	}

	public void SetPosition(Vector3 position) {
		transform.localPosition = position;
		
		// The tween's start and end are taken from this position, so SetPosition has to be called
		// for the popup to move from the right place.
		tweenPosition.from = position;
		tweenPosition.to = position + new Vector3(0,30,0);
	}

	public void OnTweenEnd() {
		Destroy(gameObject);
	}
	

}
