/*
 * Replaces the simple gem clip with a pooled color-bomb token. This happens either from Load or,
 * through TransformInFromSimple, on a live simple gem. TransformOut passes the token clip on to a
 * secondary color-bomb state.
 */
using System;
using UnityEngine;

public class ColorBombGemViewState : SimpleGemViewState
{
	public ColorBombGemViewState() { }

	public override void Load ( GemData gem, GemView view )
    {
        base.Load ( gem, view );

        SwitchSimpleToColorBomb ();
    }

    public void TransformInFromSimple ( GemView view, GemData gem, GemContent content, MovieClip mc )
    {
        this.view = view;
        this.gem = gem;
        this.content = content;
        this.mc = mc;

        SwitchSimpleToColorBomb ();
    }

    protected void SwitchSimpleToColorBomb ()
    {
        // The inherited Cleanup runs on the current clip before mc is replaced by a token clip
        // from the pool.
        base.Cleanup ();

        mc = ContentHelper.instance.specialEffect.colorBombToken.Pop ();
        mc.GotoAndStop ( 0 );

        mc.transform.parent = view.transform;
        mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

        float width = 32;
        float height = 32;
        // Uses fixed offsets of the full width and height instead of sprite bounds.
        mc.transform.localPosition = new Vector3 ( -width, height );

        mc.Play ( "_normal", "_over" );
    }

    public override void ShowHint ()
    {
        // The inherited ShowHint is not called; only the token's _hint plays, and then the _normal
        // to _over play restarts.
        Action callback = delegate ()
        {
            mc.Play ( "_normal", "_over" );
        };
        mc.Play ( "_hint", string.Empty, callback );
    }

	public override void Blow ()
	{
        ContentHelper.instance.specialEffect.colorBombToken.Push ( mc );
        base.Blow ();
    }

    public override void Cleanup ()
    {
        ContentHelper.instance.specialEffect.colorBombToken.Push ( mc );

        base.Cleanup ();
    }

    public override BaseGemViewState TransformOut ()
    {
        SecondaryColorBombGemViewState sColVS = new SecondaryColorBombGemViewState ();
        // content is not passed on; the token clip goes to the new state without being pushed
        // here.
        sColVS.TransformInFromColorBomb ( view, gem, mc );

        return sColVS;
    }
}
