/*
 * Shows one gem on the board. Load asks GemViewStateFactory for a state object that creates and
 * places the graphics, then adds extra-time and timer-bomb overlays as children. Movement is
 * animated in three ways. The first is a TweenPosition that ends in OnFinished. The second is a
 * spiral that FixedUpdate steps while spiralPlay is set, ending in OnFinish. The third is a bounce
 * processor that is updated until it becomes inactive. Blow, Cleanup and Reload each remove the
 * overlays and call TryForceTransformIn before they release the state.
 */
using UnityEngine;
using System;


public class GemView : MonoBehaviour
{
	const float SWAP_TIME = 0.2f;
	public static float SCALE = 0.4f;
	public static Vector3 SCALE_VECTOR = new Vector3(SCALE, SCALE);
	//==
	public GemData gem;
	BaseGemViewState state;
	GameObject extraTime = null;
	GameObject timerBomb = null;
	Action animationCallback;
	GemBounceProcessor bounceProcessor;

	public float Step;
	public bool spiralPlay = false;
	public double time;
	/// <summary>
	/// FixedUpdate subtracts this amount from time on each step. A negative value runs the spiral
	/// the other way, and at the end it snaps the gem to its cell.
	/// </summary>
	public static double stepFor = 0.2792526803190927;
	public Vector2 centr;
	public float angle;
	private TweenPosition tween;
	private Vector3 from;
	public Vector3 tempToPos;
	private bool inMove = false;
	//==

	void Awake()
	{
		ShowSelection(false);
	}

	void Start()
	{
	}

	void OnEnable()
	{
	}

	void FixedUpdate()
	{
		// The processor is dropped once it reports inactive, so later frames skip it.
		if (bounceProcessor != null)
		{
			if (bounceProcessor.isActive)
			{
				bounceProcessor.Update();
			}
			else
			{
				bounceProcessor = null;
			}
		}
		if (spiralPlay)
		{
			time -= stepFor;
			SpiralShuffle(time);
			// The spiral stops once time leaves the range 0 to 4π.
			if (time < 0 || time > 2 * Math.PI * 2)
			{
				spiralPlay = false;
				if (stepFor < 0)
				{
					// This snaps the gem to its grid cell, with x = col·CELL_WIDTH and y =
					// −row·CELL_HEIGHT, since rows go downward.
					this.gameObject.transform.localPosition = new Vector3(gem.cell.col * PlayPanel.CELL_WIDTH, -gem.cell.row * PlayPanel.CELL_HEIGHT);
				}
				OnFinish();
			}
		}
	}

	public GameObject TimerBomb { get { return timerBomb; } set { timerBomb = value; } }

	public void SpiralShuffle(double t)
	{
		// The radius grows by Step for each full turn of t, which gives an Archimedean spiral. The
		// int casts truncate the offsets before centr is added.
		double r = Step * t / (2 * Math.PI);
		float xpos = (int)(r * Math.Cos(t - angle)) + centr.x;
		float ypos = (int)(r * Math.Sin(t - angle)) + centr.y;
		this.gameObject.transform.localPosition = new Vector3(xpos, ypos);
	}

	public void Load(GemData gem)
	{
		this.gem = gem;
		state = GemViewStateFactory.CreateState(gem);
		state.Load(gem, this);
		//это гемы, над которыми отображается бонус дополнительного времени
		if (gem.containsExtraTime)
		{
			LoadExtraTime();
		}
		//Это бонусная бомба
		if (gem.libItem.id == 17)
		{
			LoadTimerBomb(gem.turnsTillExplosion);
		}
		if (state != null && state.mc != null)
		{
			// An existing alpha tween is reused instead of adding a second one. The gem fades in
			// from 0 to 1 over 0.15 s.
			tk2dTweenAlpha tween = state.mc.gameObject.GetComponent<tk2dTweenAlpha>();
			if (tween == null) tween = state.mc.gameObject.AddComponent<tk2dTweenAlpha>();
			tween.from = 0;
			tween.to = 1;
			tween.duration = 0.15f;
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	void LoadExtraTime()
	{
		extraTime = Instantiate(ContentHelper.instance.specialEffect.extraTime) as GameObject;
		extraTime.transform.parent = transform;
		extraTime.transform.localPosition = new Vector3(0, -15, -1);
	}

	void LoadTimerBomb(int timer)
	{
		// Any previous overlay is destroyed first, so a repeated Load never leaves two counters on
		// the gem.
		if (timerBomb != null)
		{
			Destroy(timerBomb);
			timerBomb = null;
		}
		timerBomb = Instantiate(ContentHelper.instance.specialEffect.timerBomb) as GameObject;
		timerBomb.transform.parent = transform;
		timerBomb.transform.localPosition = new Vector3(0, -5, -10);
		timerBomb.GetComponent<UILabel>().text = timer.ToString();
	}

	void CleanExtraTime()
	{
		if (extraTime != null)
		{
			Destroy(extraTime);
			extraTime = null;
		}
	}

	void CleanTimerBomb()
	{
		if (timerBomb != null)
		{
			Destroy(timerBomb);
			timerBomb = null;
		}
	}

	public void ShowSelection(bool visible)
	{
		// This needs a child named "Selection". Awake calls it, so that child must exist before
		// the view becomes active.
		gameObject.transform.FindChild("Selection").gameObject.SetActive(visible);
	}
	
	public void AnimatePosition(int dx, int dy, bool backMode, float timeAdjustment, Action callback)
	{
		// If a move is still running, it is finished at once. The old callback fires and the old
		// target is applied before the new tween starts.
		if (inMove)
			OnFinished();
		inMove = true;
		animationCallback = callback;
		tween = this.gameObject.GetComponent<TweenPosition>();
		from = this.gameObject.transform.localPosition;
		tween.ResetToBeginning();
		tween.eventReceiver = tween.gameObject;
		// NGUI sends the message named here to eventReceiver when the tween ends, which routes the
		// end to OnFinished.
		tween.callWhenFinished = "OnFinished";
		tween.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
		tween.style = UITweener.Style.Once;
		tween.from = from;
		// dy is subtracted because row numbers grow downward on screen.
		tween.to = tween.from + new Vector3(dx, -dy);
		tempToPos = tween.to;
		tween.duration = SWAP_TIME + timeAdjustment;
		tween.PlayForward();
	}
	
	public void AnimateSpiral(Action callback)
	{
		inMove = true;
		// No motion starts here. The spiral runs only when spiralPlay is set from outside, and
		// tempToPos records the start position only when stepFor is positive.
		if (stepFor > 0)
			tempToPos = transform.localPosition;
		animationCallback = callback;
	}
	
	void OnFinish()
	{
		inMove = false;
		if (animationCallback != null)
			animationCallback();
	}
	
	void OnFinished()
	{
		inMove = false;
		// Writing tempToPos forces the exact end position when a tween is cut short.
		if (tween.value != tempToPos)
			tween.value = tempToPos;
		if (animationCallback != null)
			animationCallback();
	}
	
	public void BlowAndSelfRemove(Action<MovieClip, MovieClip, Action> showPartsFunc)
	{
		CleanExtraTime();
		CleanTimerBomb();
		state.TryForceTransformIn();
		state.Blow();
		gem = null;
		gameObject.SetActive(false);
	}
	
	public void AnimateBounce(GemBounceProcessor bounceProcessor)
	{
		this.bounceProcessor = bounceProcessor;
	}
	
	public void ShowTransformation()
	{
		CleanExtraTime();
		CleanTimerBomb();
		state.TryForceTransformIn();
		// TransformOut may return a different state object, which then owns the clip. The overlay
		// is rebuilt because it was cleared above.
		state = state.TransformOut();
		if (gem.containsExtraTime)
		{
			LoadExtraTime();
		}
	}
	//===========================================================================
	public void Cleanup()
	{
		CleanExtraTime();
		CleanTimerBomb();
		state.TryForceTransformIn();
		state.Cleanup();
		gem = null;
		gameObject.SetActive(false);
	}
	//===========================================================================
	public void ShowHint()
	{
		state.ShowHint();		
	}
	//===========================================================================
	public void Reload(GemData newGem)
	{
		CleanExtraTime();
		CleanTimerBomb();
		state.TryForceTransformIn();
		state.Cleanup();
		Load(newGem);
	}
	//===========================================================================

	public BaseGemViewState State { get { return state; } }
}
