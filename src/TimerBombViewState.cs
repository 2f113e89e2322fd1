/*
 * Draws a timer bomb from the colour's timer-bomb pool at a fixed offset and plays its _normal
 * animation. updateTimer rewrites the countdown on the GemView's TimerBomb overlay from
 * gem.turnsTillExplosion. Blow plays a pooled boom that returns itself when done and sends the
 * bomb clip back to its pool.
 */
using UnityEngine;
using System;


public class TimerBombViewState : BaseGemViewState
{
	//==
	TimerBombContent content;
	//===========================================================================
	//==
	public override void Load(GemData gem, GemView view)
	{
		base.Load(gem, view);

		content = ContentHelper.instance.GetColor(gem.color).timerbomb;
		mc = content.timerbomb.Pop();
		mc.transform.parent = view.transform;
		mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

		// A fixed 30-unit offset is used here instead of the sprite bounds that the other states
		// measure.
		float width = 30;
		float height = 30;
		mc.transform.localPosition = new Vector3(-width, height);

		mc.Play("_normal");
	}
	//===========================================================================
	//==
	public override void ShowHint()
	{
		base.ShowHint();
	}
	public void updateTimer(){
		// This needs the overlay that GemView.LoadTimerBomb creates, because the label is read
		// from that object.
		view.TimerBomb.GetComponent<UILabel>().text = gem.turnsTillExplosion.ToString();

	}

	//===========================================================================
	//==
	public override void Blow()
	{
		
		base.Blow();
		
		MovieClip boomMC = ContentHelper.instance.specialEffect.boom.Pop();
		boomMC.transform.parent = view.transform.parent;
		boomMC.transform.localScale = BaseGemViewState.SCALE_VECTOR;
		boomMC.transform.localPosition = view.transform.localPosition - new Vector3(PlayPanel.CELL_WIDTH * 0.7f, -PlayPanel.CELL_HEIGHT * 0.7f);
		
		Action playCallback = delegate(){
			ContentHelper.instance.specialEffect.boom.Push(boomMC);
		};
		boomMC.Play(playCallback);
		
		if (content != null) {
			content.timerbomb.Push(mc);
		}
		base.Cleanup();
	}
	//==
	public override void Cleanup()
	{
	content.timerbomb.Push(mc);
		base.Cleanup();
	}
	//===========================================================================
}
