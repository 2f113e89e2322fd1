/*
 * Adds a pooled line-effect clip in front of a simple gem. The state is entered by Load, or by
 * TransformInFromSimple, which takes over an existing simple state's view, gem, content and clip
 * without popping new ones.
 */
using UnityEngine;

public class LineGemViewState : SimpleGemViewState
{
	//==
	MovieClip frontMC;
	//==
	public override void Load(GemData gem, GemView view)
	{
		base.Load(gem, view);
		SwitchSimpleToLine();
	}
	//==
	public void TransformInFromSimple(GemView view, GemData gem, GemContent content, MovieClip mc)
	{
		this.view = view;
		this.gem = gem;
		this.content = content;
		this.mc = mc;
		SwitchSimpleToLine();
	}
	//==
	private void SwitchSimpleToLine()
	{
		frontMC = ContentHelper.instance.specialEffect.lineFront.Pop();

		frontMC.transform.parent = view.transform;
		frontMC.transform.localPosition = new Vector3(0, 0, -1);
		int rotation = gem.isVertical ? 0 : 90;
		// The rotation is reset before rotating because a pooled clip may still carry the rotation
		// from its last use. Vertical gems stay at 0° and horizontal ones turn 90° around z.
		frontMC.transform.rotation = Quaternion.identity;
		frontMC.transform.Rotate(0, 0, rotation);
		
		frontMC.Play();
	}
	//===========================================================================
	public override void ShowHint()
	{
		base.ShowHint();
	}
	//===========================================================================
	public override void Blow()
	{
		// The front clip goes back to its own pool before the base class returns the gem clip to
		// the gem pool.
		ContentHelper.instance.specialEffect.lineFront.Push(frontMC);
		base.Blow();
	}
	//===========================================================================

	//==
	public override void Cleanup()
	{
		ContentHelper.instance.specialEffect.lineFront.Push(frontMC);
		base.Cleanup();
	}
	//===========================================================================
}
