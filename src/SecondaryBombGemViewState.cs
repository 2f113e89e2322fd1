/*
 * Turns an existing bomb view into its second stage. TransformFromBomb takes over the caller's
 * view, gem, content and clip, switches the clip to the _bomb2 animation and adds a pooled
 * explosion effect. Blow and Cleanup return that effect before the bomb base class releases its
 * own parts.
 */
using UnityEngine;

public class SecondaryBombGemViewState : BombGemViewState
{
	//==
	MovieClip explosionMC;
	//===========================================================================
	
	//==
	public void TransformFromBomb(GemView view, GemData gem, GemContent content, MovieClip mc)
	{
		this.view = view;
		this.gem = gem;
		this.content = content;
		this.mc = mc;
		SwitchBombToSecondaryBomb();
	}
	//==
	private void SwitchBombToSecondaryBomb()
	{
		mc.Play("_bomb2", string.Empty);

		explosionMC = ContentHelper.instance.specialEffect.explosion.Pop();
		explosionMC.transform.parent = view.transform;
		explosionMC.transform.localScale = BaseGemViewState.SCALE_VECTOR;
		// The explosion is placed three quarters of a cell left and up from the view origin, at z
		// = 1.
		explosionMC.transform.localPosition = new Vector3(-PlayPanel.CELL_WIDTH * 0.75f, PlayPanel.CELL_HEIGHT * 0.75f, 1);
		
		explosionMC.Play();
	}
	//===========================================================================
	
	
	//==
	public override void Blow()
	{
		ContentHelper.instance.specialEffect.explosion.Push(explosionMC);
		base.Blow();
	}
	//===========================================================================
	
	//==
	public override void Cleanup()
	{
		ContentHelper.instance.specialEffect.explosion.Push(explosionMC);
		base.Cleanup();
	}
}
