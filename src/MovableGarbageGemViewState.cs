/*
 * Draws a movable garbage tile with a clip popped from the shared movable-garbage pool and centred
 * on the view. Blow and Cleanup return the clip to that pool before the base cleanup runs.
 */
using UnityEngine;

public class MovableGarbageGemViewState : BaseGemViewState
{
	//==
	private MovableGarbageContent content;
	//===========================================================================
	
	//==
	public override void Load(GemData gem, GemView view)
	{
		base.Load(gem, view);
		content = ContentHelper.instance.movableGarbageContent;
		mc = content.movableGarbageHelper.Pop();

		mc.GotoAndStop("_normal");

		mc.transform.parent = view.transform;
		mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

		tk2dSprite sprite = mc.GetComponentInChildren<tk2dSprite>();
		float width = sprite.GetBounds().size.x * BaseGemViewState.SCALE;
		float height = sprite.GetBounds().size.y * BaseGemViewState.SCALE;
		// The clip is shifted left by half the scaled sprite width and up by half its height,
		// minus the sprite's scaled child offset. A 100×100 sprite at 0.4 with no child offset
		// sits at (−20, 20).
		mc.transform.localPosition = new Vector3(-width * 0.5f, height*0.5f) - sprite.transform.localPosition * BaseGemViewState.SCALE;
	}
	//===========================================================================
	//==
	public override void Blow()
	{
		base.Blow();
        // Blow checks content for null, while Cleanup pushes without a check.
        if (content != null){
            content.movableGarbageHelper.Push(mc);
        }
		base.Cleanup();
	}
	//===========================================================================

	//==
	public override void Cleanup()
	{
		content.movableGarbageHelper.Push(mc);
		base.Cleanup();
	}
}
