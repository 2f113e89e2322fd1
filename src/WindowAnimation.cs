using UnityEngine;

/// <summary>
/// How a window comes in and goes out; each calls the delegate when it is done.
/// </summary>
public abstract class WindowAnimation : MonoBehaviour
{
	public abstract void Open(EventDelegate completeDelegate);

	public abstract void Close(EventDelegate completeDelegate);
}
