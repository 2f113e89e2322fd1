/*
 * Shows a bird gem from the pool for the gem's color. On Blow it also launches a separate boom
 * clip that rises off the board and then returns to its own pool.
 */
using System;
using UnityEngine;

public class BirdGemViewState : BaseGemViewState
{
    private BirdContent content;
    public BirdGemViewState() { }

    public override void Load(GemData gem, GemView view)
    {
        base.Load(gem, view);

        content = ContentHelper.instance.GetColor(gem.color).bird;

        mc = content.bird.Pop();
        mc.transform.parent = view.transform;
        mc.transform.localScale = BaseGemViewState.SCALE_VECTOR;
        // Fixed offsets are used instead of sprite bounds, and the clip moves by the full width
        // and height, not by half.
        float width = 31;
        float height = 32;
        mc.transform.localPosition = new Vector3(-width, height);
        
        mc.Play("_normal", "_hint");
    }

    public override void ShowHint ()
    {
        base.ShowHint ();

        Action callback = delegate ()
        {
            mc.Play ( "_normal", "_hint" );
        };
        // Plays _hint once, and the callback restarts the same _normal play that Load starts.
        mc.Play ( "_hint", string.Empty, callback );
    }

    public override void Blow()
    {
        base.Blow();

        MovieClip boomMC = content.boom.Pop();
        // The boom clip is parented to the view's parent and placed at the view's local position,
        // so it shows in the same spot but does not hang under the gem view.
        boomMC.transform.parent = view.transform.parent;
        boomMC.transform.localScale = BaseGemViewState.SCALE_VECTOR;
        boomMC.transform.localPosition = view.transform.localPosition;

		Action callback = delegate()
		{         
            boomMC.Pause ();
            // After the boom animation ends, the clip is paused and tweened 800 units up over one
            // second.
            TweenPosition tween = boomMC.gameObject.AddComponent<TweenPosition>();
            tween.duration = 1f;
            tween.from = boomMC.transform.localPosition;
            tween.to = boomMC.transform.localPosition + new Vector3(0, 800, 0);
            tween.eventReceiver = boomMC.gameObject;
            EventDelegate.Add(tween.onFinished, delegate()
            {
                // The tween component is destroyed before the clip is pushed, so a reused boom
                // clip does not carry an old tween.
                UnityEngine.Object.Destroy(tween);
                content.boom.Push(boomMC);
            });
		};
        boomMC.Play( callback );

		if(content != null)
		{
			content.bird.Push(mc);
		}

        base.Cleanup();
    }

    public override void Cleanup()
    {
        content.bird.Push(mc);
        base.Cleanup();
    }
}
