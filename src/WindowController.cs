/*
 * Base class for these windows. Start creates one-shot open and close EventDelegates and, when
 * showHider is set, lowers the curtain over the parent. Open registers the window with
 * WindowsManager, waits several frames, runs the WindowAnimation with openDelegate and shows the
 * panel. Close re-enables map touch when allowed, unregisters the window, raises the curtain, and
 * then either destroys the window at once or lets the animation fire closeDelegate, which leads to
 * Destroy and OnClosed. Subclasses call Open after base.Start so both delegates already exist.
 */
using System;
using System.Collections;
using UnityEngine;

public class WindowController : MonoBehaviour
{
    [SerializeField] protected UISprite background;
    [SerializeField] protected GameObject header;
    [SerializeField] protected GameObject body;

    protected EventDelegate openDelegate;
    protected EventDelegate closeDelegate;

    /// <summary>
    /// Set by Open and cleared by Close. OnDestroy uses it to decide whether the curtain still has
    /// to be raised.
    /// </summary>
    protected bool isOpened;

    protected bool isHideByAnotherWindow;

    /// <summary>
    /// Subclasses clear this in Awake, before Start runs, to skip lowering and raising the curtain.
    /// </summary>
    protected bool showHider = true;

    /// <summary>
    /// Passing false keeps the window out of WindowsManager's open list; the popup uses this and
    /// matches it with Close(…, false).
    /// </summary>
    public void Open(bool needHide = true)
    {
        if (needHide)
        {
            WindowsManager.instance.AddOpenedWindow(this);
        }

        isOpened = true;
        StartCoroutine(OpenCoroutine());
    }

    public bool HideByAnotherWindow
    {
        get
        {
            return isHideByAnotherWindow;
        }
        set
        {
            isHideByAnotherWindow = value;
        }
    }

    /// <summary>
    /// Five end-of-frame waits pass before the open animation, the sound and Show run.
    /// </summary>
    protected IEnumerator OpenCoroutine()
    {
        // We need wait because we need delay for resize texture
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (GetComponent<WindowAnimation>())
        {
            GetComponent<WindowAnimation>().Open(openDelegate);
        }
        AudioManager.instance.Play("window_open");
        Show();

    }

    public virtual void Close(bool forced = false, bool needHide = true)
    {
        // Map touch and zoom are turned back on only when a "MapScene(Clone)" object exists and
        // the curtain counter is below 2.
        if (GameObject.Find("MapScene(Clone)") && WindowsManager.instance.curtainCounter < 2)
        {
          TouchMove.touchAvailable = true;
          TouchZoom.touchAvailable = true;
        }

        if (needHide)
        {
            WindowsManager.instance.RemoveOpenedWindow(this);
        }

        if (showHider)
        {
            WindowsManager.instance.OpenTheCurtain();
        }

        // With no close delegate, or when forced, the window is destroyed at once, with no fade-out.
        if (closeDelegate == null || forced)
        {
            // Destroys the window at once and runs OnClosed.
            OnFadeOutComplete();
        }
        else
        {
            // The animation calls closeDelegate when it finishes, which runs OnFadeOutComplete.
            GetComponent<WindowAnimation>().Close(closeDelegate);
        }
        AudioManager.instance.Play("window_close");
        isOpened = false;
    }

    protected virtual void OnClosed() 
    {

    }

    public GameObject GetBody()
    {
        GameObject body = transform.FindChild("Body").gameObject;
        if (body == null)
        {
            throw new NullReferenceException();
        }
        return body;
    }

    public GameObject GetHeader()
    {
        GameObject header = transform.FindChild("Header").gameObject;
        if (header == null)
        {
            throw new NullReferenceException();
        }
        return header;
    }

    protected virtual void Start()
    {
        InstantiateOpenDelegate();
        InstantiateCloseDelegate();
        if(showHider)
        {
            WindowsManager.instance.CloseTheCurtain(transform.parent.gameObject);
        }
    }

    protected virtual void OnOpened()
    {

    }

    /// <summary>
    /// A window destroyed with its scene, without Close, is no longer counted as open nor keeps the curtain down.
    /// </summary>
    protected virtual void OnDestroy()
    {
        WindowsManager.instance.RemoveOpenedWindow(this);
        if (isOpened && showHider)
            WindowsManager.instance.OpenTheCurtain();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so OnClosed still runs on a valid object.
    /// </summary>
    protected void OnFadeOutComplete()
    {
        Destroy(gameObject);
        OnClosed();
    }

    /// <summary>
    /// EventDelegate finds the method by name, so renaming OnOpened breaks it. oneShot removes the
    /// delegate after it fires once.
    /// </summary>
    protected void InstantiateOpenDelegate()
    {
        openDelegate = new EventDelegate(this, "OnOpened");
        openDelegate.oneShot = true;
    }

    /// <summary>
    /// Bound by name to OnFadeOutComplete, so a rename breaks the fade-out close.
    /// </summary>
    protected void InstantiateCloseDelegate()
    {
        closeDelegate = new EventDelegate(this, "OnFadeOutComplete");
        closeDelegate.oneShot = true;
    }

    protected virtual void Reposition()
    {
        StartCoroutine(RepositionCoroutine());
    }

    /// <summary>
    /// After three frames, the window is moved to half its measured bounds: for a 400 by 300 size,
    /// the local position becomes (-200, 150).
    /// </summary>
    protected IEnumerator RepositionCoroutine()
    {
        // We need wait because we need delay for resize texture
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        
        Vector3 windowDimensions = NGUIMath.CalculateRelativeWidgetBounds(transform).size;
        Vector3 windowPosition = new Vector3();
        windowPosition.x = -1f * windowDimensions.x / 2f;
        windowPosition.y = windowDimensions.y / 2f;
        transform.localPosition = windowPosition;
    }

    /// <summary>
    /// Setting alpha to 0 hides the window without deactivating it. Without a UIPanel, this does
    /// nothing.
    /// </summary>
    public virtual void Hide() 
    {
        if (GetComponent<UIPanel>() != null)
        {
            GetComponent<UIPanel>().alpha = 0;
        }
    }

    public virtual void Show()
    {
        if (GetComponent<UIPanel>() != null)
        {
            GetComponent<UIPanel>().alpha = 1;
        }
    }
}
