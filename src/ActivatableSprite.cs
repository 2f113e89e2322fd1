/*
 * Shows a disabled sprite from a prefab as soon as the object starts, and on request swaps in an
 * animated enabled sprite after a delay. Start builds the disabled instance once. Activate
 * schedules ActivateDelayed, which instantiates the enabled prefab at its original position and
 * scale and then adds NGUI position and scale tweens toward the final values. Both sprites are
 * children of this object, and their depths are set through the UIWidget on each prefab root.
 */
using UnityEngine;

public class ActivatableSprite : MonoBehaviour
{
	/// <summary>
	/// Created once in Start. Nothing shown here destroys it, so it stays under the enabled sprite
	/// after activation.
	/// </summary>
	private GameObject spriteDisabledInstance;
	[SerializeField]
	public GameObject spriteDisabled;
	[SerializeField]
	public Vector3 spriteDisabledScale;
	[SerializeField]
	public Vector3 spriteDisabledPosition;
	[SerializeField]
	public int spriteDisabledDepth;
	/// <summary>
	/// Reassigned on each delayed activation, so it refers only to the most recently created
	/// enabled sprite.
	/// </summary>
	private GameObject spriteEnabledInstance;
	[SerializeField]
	public GameObject spriteEnabled;
	[SerializeField]
	public Vector3 spriteEnabledScaleOriginal;
	[SerializeField]
	public Vector3 spriteEnabledScaleFinal;
	[SerializeField]
	public Vector3 spriteEnabledPositionOriginal;
	[SerializeField]
	public Vector3 spriteEnabledPositionFinal;
	[SerializeField]
	public int spriteEnabledDepth;
	/// <summary>
	/// Delay in seconds before ActivateDelayed runs. A value of zero still goes through Invoke.
	/// </summary>
	[SerializeField]
	public float activateTimeoutDuration;
	/// <summary>
	/// Shared by both tweens, so the move and the scale change start and end together.
	/// </summary>
	[SerializeField]
	private float animationDuration;

	public void Activate()
	{
		// Invoke finds the method by its string name, so renaming ActivateDelayed would silently
		// stop activation.
		Invoke("ActivateDelayed", activateTimeoutDuration);
	}

	protected void ActivateDelayed()
	{
		// Creation must come first, because both tween methods read spriteEnabledInstance and its
		// current transform as their starting values.
		CreateSpriteEnabled();
		AnimateSpriteEnabled();
	}

	protected void CreateSpriteDisabled()
	{
		spriteDisabledInstance = PrefabHelper.InstantiatePrefab(spriteDisabled, base.gameObject, true);
		spriteDisabledInstance.transform.localPosition = spriteDisabledPosition;
		spriteDisabledInstance.transform.localScale = spriteDisabledScale;
		// The prefab root must carry a UIWidget, or GetComponent returns null and this line
		// throws.
		spriteDisabledInstance.GetComponent<UIWidget>().depth = spriteDisabledDepth;
	}

	protected void CreateSpriteEnabled()
	{
		spriteEnabledInstance = PrefabHelper.InstantiatePrefab(spriteEnabled, base.gameObject, true);
		spriteEnabledInstance.transform.localPosition = spriteEnabledPositionOriginal;
		spriteEnabledInstance.transform.localScale = spriteEnabledScaleOriginal;
		spriteEnabledInstance.GetComponent<UIWidget>().depth = spriteEnabledDepth;
	}

	protected void AnimateSpriteEnabled()
	{
		AnimateSpriteEnabledPosition();
		AnimateSpriteEnabledScale();
	}

	protected void AnimateSpriteEnabledPosition()
	{
		TweenPosition tweenPosition = spriteEnabledInstance.AddComponent<TweenPosition>();
		tweenPosition.duration = animationDuration;
		// The start value is read from the transform, which CreateSpriteEnabled has just set to
		// spriteEnabledPositionOriginal.
		tweenPosition.from = spriteEnabledInstance.transform.localPosition;
		tweenPosition.to = spriteEnabledPositionFinal;
	}

	protected void AnimateSpriteEnabledScale()
	{
		TweenScale tweenScale = spriteEnabledInstance.AddComponent<TweenScale>();
		tweenScale.duration = animationDuration;
		tweenScale.from = spriteEnabledInstance.transform.localScale;
		tweenScale.to = spriteEnabledScaleFinal;
	}

	protected void Start()
	{
		CreateSpriteDisabled();
	}
}
