/*
 * Shows a coin gem with a clip from the shared boost-coin pool. The clip is held on frame 0 until
 * a hint plays, and it returns to the same pool on Blow or Cleanup.
 */
using System;
using UnityEngine;

public class CoinGemViewState: BaseGemViewState
{
    public CoinGemViewState() {}
    
    public override void Load(GemData gem, GemView view)
    {
        base.Load (gem, view);

        mc = ContentHelper.instance.specialEffect.boostCoinGem.Pop();
        mc.GotoAndStop(0);
        
        mc.transform.parent = this.view.transform;
        mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

        tk2dSprite innerSprite = mc.GetComponentInChildren <tk2dSprite> ();
        float width = innerSprite.GetBounds ().size.x * BaseGemViewState.SCALE;
        float height = innerSprite.GetBounds ().size.y * BaseGemViewState.SCALE;
        
        // Half the scaled bounds place the clip, at z -0.2; the inner sprite's offset is not
        // subtracted here.
        mc.transform.localPosition = new Vector3 (-width * 0.5f, height * 0.5f, -0.2f);
    }
    
    public override void ShowHint ()
    {
        base.ShowHint ();

        Action callback = delegate ()
        {
            mc.GotoAndStop ( 0 );
        };
        // Plays from _hint to _boom, and the callback then rests on frame 0 again.
        mc.Play ( "_hint", "_boom", callback );
    }
    
    public override void Blow()
    {
        ContentHelper.instance.specialEffect.boostCoinGem.Push ( mc );
        base.Blow();
    }

    public override void Cleanup()
    {
        ContentHelper.instance.specialEffect.boostCoinGem.Push ( mc );
        base.Cleanup();
    }
}
