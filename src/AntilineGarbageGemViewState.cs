/*
 * Shows an antiline-garbage gem. Load takes a clip from the shared antiline-garbage pool and
 * parents it under the gem view, and Blow or Cleanup hands it back to that pool.
 */
using UnityEngine;

public class AntilineGarbageGemViewState : BaseGemViewState
{
    private AntilineGarbageContent content;
    public AntilineGarbageGemViewState() 
    {
    }

    public override void Load(GemData gem, GemView view)
    {
        base.Load (gem, view);

        content = ContentHelper.instance.antilineGarbageContent;
        mc = content.antilineGarbageHelper.Pop();
        mc.GotoAndStop("_normal");
        mc.transform.parent = view.transform;
        mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;

        tk2dSprite innerSprite = mc.GetComponentInChildren <tk2dSprite> ();
        float width = innerSprite.GetBounds ().size.x * BaseGemViewState.SCALE;
        float height = innerSprite.GetBounds ().size.y * BaseGemViewState.SCALE;

        // The clip moves left by half its scaled width and up by half its scaled height, and the
        // inner sprite's scaled offset is subtracted. Example: bounds of 100 by 80 with the sprite
        // at (10, -5) give (-20, 16) minus (4, -2), which is (-24, 18).
        mc.transform.localPosition = new Vector3 ( -width * 0.5f, height * 0.5f ) - innerSprite.transform.localPosition * BaseGemViewState.SCALE;
    }

    public override void Blow ()
    {
        base.Blow ();

        if ( content != null )
        {
            content.antilineGarbageHelper.Push(mc);
        }
        
        // Calls the base Cleanup rather than this class's override, so the clip pushed above is
        // not pushed a second time.
        base.Cleanup();
    }

    public override void Cleanup()
    {
        content.antilineGarbageHelper.Push ( mc );
        base.Cleanup();
    }
}
