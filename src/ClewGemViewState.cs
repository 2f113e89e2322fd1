/*
 * Shows a clew gem. Load takes a clip from the clew pool for the gem's color, ShowHint plays a
 * hint and settles back on _normal, and Blow or Cleanup returns the clip to that pool.
 */
using System;
using UnityEngine;

public class ClewGemViewState: BaseGemViewState
{
	private ClewContent content;

	public ClewGemViewState() 
	{
	}
	
	public override void Load(GemData gem, GemView view)
	{
		base.Load (gem, view);
		
		content = ContentHelper.instance.GetColor(gem.color).clew;
		mc = ContentHelper.instance.GetColor(gem.color).clew.gemHelper.Pop();
		mc.transform.parent = this.view.transform;
		mc.GotoAndStop("_normal");
		mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

		tk2dSprite innerSprite = mc.GetComponentInChildren <tk2dSprite> ();
		float width = innerSprite.GetBounds ().size.x * BaseGemViewState.SCALE;
		float height = innerSprite.GetBounds ().size.y * BaseGemViewState.SCALE;
		
		// Placed like the other pooled gems, at half the scaled size minus the inner sprite's
		// scaled offset, but at z -0.1.
		mc.transform.localPosition = new Vector3 (-width * 0.5f - innerSprite.transform.localPosition.x * BaseGemViewState.SCALE, height * 0.5f - innerSprite.transform.localPosition.y * BaseGemViewState.SCALE, -0.1f);
	}
	
	public override void ShowHint ()
	{
		base.ShowHint ();

		Action callback = delegate ()
		{
			mc.GotoAndStop ( "_normal" );
		};
		mc.Play ( "_hint", string.Empty, callback );
	}
	
	public override void Blow()
	{
		base.Blow();

		// No Cleanup call follows, so the clip is pushed once here.
		if(content != null)
		{
			content.gemHelper.Push(mc);
		}
	}

	public override void Cleanup()
	{
		// Assumes Load has run, since content is used without a null check.
		content.gemHelper.Push(mc);
		base.Cleanup();
	}
}
