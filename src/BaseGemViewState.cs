/*
 * Base for the per-kind gem visuals. Load keeps the gem data and view for subclasses, the other
 * members are empty hooks, and a TransformOut that returns this means the state does not change.
 */
using UnityEngine;

public class BaseGemViewState
{
    public static float SCALE = 0.4f;
    /// <summary>
    /// Built once from SCALE with z set to 0; assigning SCALE later does not update it.
    /// </summary>
    public static Vector3 SCALE_VECTOR = new Vector3 ( SCALE, SCALE );

    public MovieClip mc { get; protected set; }

    protected GemData gem;
    protected GemView view;

    public BaseGemViewState() { }
    public virtual void Load(GemData gem, GemView view) { this.gem = gem; this.view = view; }
    public virtual void TryForceTransformIn() { }

    public virtual void ShowHint() { }

    public virtual void Blow() { }

    public virtual void Cleanup() { }

    public virtual BaseGemViewState TransformOut() { return this; }
}
