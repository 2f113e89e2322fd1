/*
 * Adds a pooled bomb front clip on top of the simple gem clip. It can be built by Load or turned
 * from a live simple gem by TransformInFromSimple. TransformOut returns the front clip and hands
 * the same gem clip, content, gem and view to a new secondary-bomb state.
 */
using UnityEngine;

public class BombGemViewState : SimpleGemViewState
{
    private MovieClip frontMC;

    public BombGemViewState() { }

    public override void Load ( GemData gem, GemView view )
    {
        base.Load ( gem, view );

        SwitchSimpleToBomb ();
    }

    public void TransformInFromSimple ( GemView view, GemData gem, GemContent content, MovieClip mc )
    {
        // Fields are set directly instead of through Load, so the simple gem's existing clip is
        // kept rather than popped again.
        this.view = view;
        this.gem = gem;
        this.content = content;
        this.mc = mc;

        SwitchSimpleToBomb ();
    }

    protected void SwitchSimpleToBomb ()
    {
        frontMC = ContentHelper.instance.specialEffect.bombFront.Pop ();

        frontMC.transform.parent = view.transform;
        frontMC.GotoAndStop ( 0 );
        frontMC.transform.localScale = BaseGemViewState.SCALE_VECTOR;

        tk2dSprite innerSprite = frontMC.GetComponentInChildren <tk2dSprite> ();
        // The inner sprite's offset is zeroed before the front is placed at the gem clip's
        // position.
        innerSprite.transform.localPosition = Vector3.zero;

        // The front sits one unit lower on z than the gem clip, so the two draw as separate
        // layers.
        frontMC.transform.localPosition = mc.transform.localPosition + new Vector3 ( 0, 0, -1 );

        frontMC.Play ();
    }
	public override void ShowHint ()
	{
		base.ShowHint ();

	}

    public override void Blow ()
    {
        if ( frontMC != null )
        {
            ContentHelper.instance.specialEffect.bombFront.Push ( frontMC );
		
        }
        base.Blow ();
    }

    public override void Cleanup ()
    {
        if ( frontMC != null )
        {
            ContentHelper.instance.specialEffect.bombFront.Push ( frontMC );
        }

        base.Cleanup ();
    }

    public override BaseGemViewState TransformOut ()
    {
        
		if ( frontMC != null )
		{
			ContentHelper.instance.specialEffect.bombFront.Push ( frontMC );
		}

        // The gem clip is not pushed here; the new state takes ownership of it.
        SecondaryBombGemViewState secVS = new SecondaryBombGemViewState ();
        secVS.TransformFromBomb ( view, gem, content, mc );

        return secVS;
    }
}
