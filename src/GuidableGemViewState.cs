/*
 * Draws a rune gem. Load pops a pooled MovieClip for the gem's library id, parents it to the view,
 * scales it and centres the sprite on the view's origin. Blow and Cleanup push it back to the same
 * pool.
 */
using UnityEngine;

public class GuidableGemViewState : BaseGemViewState
{
	//==
	private RuneContent content;
	//===========================================================================
	
	//==

	public override void Load(GemData gem, GemView view)
	{
		base.Load(gem, view);
		content = ContentHelper.instance.GetRune(gem.libItem.id);
		mc = content.runeHelper.Pop();
		mc.transform.parent = this.view.transform;
		mc.GotoAndStop("_normal");

		mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

		tk2dSprite sprite = mc.GetComponentInChildren<tk2dSprite>();
		float width = sprite.GetBounds().size.x * BaseGemViewState.SCALE;
		float height = sprite.GetBounds().size.y * BaseGemViewState.SCALE;
		// The clip is shifted by half the scaled sprite size, and the sprite's own child offset is
		// cancelled. For a 100×80 sprite at SCALE 0.4 with no child offset, the position is (−20,
		// 16, 0.1).
		mc.transform.localPosition = new Vector3(-width * 0.5f - sprite.transform.localPosition.x * BaseGemViewState.SCALE, height * 0.5f - sprite.transform.localPosition.y * BaseGemViewState.SCALE, 0.1f);
	}
	//===========================================================================
	//==


	public override void Blow()
	{
		base.Blow();
		content.runeHelper.Push(mc);
		base.Cleanup();
	}
	
	//==
	public override void Cleanup()
	{
		content.runeHelper.Push(mc);
		content = null;
		mc = null;
		base.Cleanup();
	}
	//===========================================================================
}
