/*
 * Draws an ordinary coloured gem from its colour's pool and serves as the base for specials that
 * grow out of one. TransformOut builds a line, bomb or color-bomb state from the gem's current
 * library item. It hands that state this state's view, gem, content and clip, then clears its own
 * view and gem. When nothing matches, it returns itself unchanged. Blow places a pooled boom
 * effect at the gem that returns itself to its pool when its animation ends.
 */
using UnityEngine;
using System;

public class SimpleGemViewState : BaseGemViewState
{
	//==
	protected GemContent content;
	//===========================================================================
	
	//==
	public override void Load(GemData gem, GemView view)
	{
		base.Load(gem, view);
		// A gem with no colour gets a plain MovieClip that comes from no pool, and content stays
		// null. Blow and Cleanup then skip the Push.
		if (gem.color != null)
		{
			content = ContentHelper.instance.GetColor(gem.color).gem;
			mc = content.gemHelper.Pop();

			mc.GotoAndStop("_normal");

			mc.transform.parent = view.transform;
			mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

			tk2dSprite sprite = mc.GetComponentInChildren<tk2dSprite>();
			float width = sprite.GetBounds().size.x * BaseGemViewState.SCALE;
			float height = sprite.GetBounds().size.y * BaseGemViewState.SCALE;
			// The sprite is centred on the view origin. A 100×100 sprite at SCALE 0.4 with no
			// child offset lands at (−20, 20).
			mc.transform.localPosition = new Vector3(-width * 0.5f, height * 0.5f) - sprite.transform.localPosition * BaseGemViewState.SCALE;
		
		}
		else {
			mc = new MovieClip();
		}
	}
	//===========================================================================
	//==
	public override void ShowHint()
	{
		base.ShowHint();
		if (mc == null)
			return;
		Action playCallback = delegate(){
			mc.GotoAndStop(0);
		};
		// The hint plays between the _hint and _bomb2 labels, then the clip rewinds to frame 0 and
		// stops.
		mc.Play("_hint", "_bomb2", playCallback);
	}
	//===========================================================================
	//==
	public override void Blow()
	{

		base.Blow();

		MovieClip boomMC = ContentHelper.instance.specialEffect.boom.Pop();
		// The boom is parented to the board, not the gem, so it stays visible after the gem's
		// object is deactivated. It is placed 0.7 of a cell left and up from the gem.
		boomMC.transform.parent = view.transform.parent;
		boomMC.transform.localScale = BaseGemViewState.SCALE_VECTOR;
		boomMC.transform.localPosition = view.transform.localPosition - new Vector3(PlayPanel.CELL_WIDTH * 0.7f, -PlayPanel.CELL_HEIGHT * 0.7f);

		Action playCallback = delegate(){
			ContentHelper.instance.specialEffect.boom.Push(boomMC);
		};
		boomMC.Play(playCallback);
		if (content != null) {
			content.gemHelper.Push(mc);
		}
		base.Cleanup();
	}
	//===========================================================================
	//==
	public override void Cleanup()
	{
		if (content != null) {
			content.gemHelper.Push(mc);
		}
		mc = null;
		base.Cleanup();
	}
	//===========================================================================
	public override BaseGemViewState TransformOut()
	{
		GemLibrary library = GemLibrary.instance;
		
		//==
		if (gem.libItem == library.lineItem)
		{
			return TransformOutToLine();
		}
		//==
		if (gem.libItem == library.bombItem)
		{
			return TransformOutToBomb();
		}
		//==
		if (gem.libItem == library.colorBombItem)
		{
			return TransformOutToColorBomb();
		}
		return this;
	}
	//===========================================================================
	private BaseGemViewState TransformOutToLine()
	{
		LineGemViewState state = new LineGemViewState();
		state.TransformInFromSimple(view, gem, content, mc);
		CleanupAfterTransformation();		
		return state;
	}
	//===========================================================================
	private BaseGemViewState TransformOutToBomb()
	{
		BombGemViewState state = new BombGemViewState();
		state.TransformInFromSimple(view, gem, content, mc);
		CleanupAfterTransformation();
		return state;
	}
	//===========================================================================
	private BaseGemViewState TransformOutToColorBomb()
	{
		ColorBombGemViewState state = new ColorBombGemViewState();
		content.gemHelper.Push(mc); // push previous helper
		state.TransformInFromSimple(view, gem, content, mc);
		CleanupAfterTransformation();
		return state;
	}
	//===========================================================================
	private void CleanupAfterTransformation()
	{
		gem = null;
		view = null;
	}
}
