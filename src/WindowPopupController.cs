/*
 * A short text popup that neither uses the curtain nor registers with WindowsManager. It closes
 * itself after 2 seconds or on click, using the same no-registration flag in Close.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class WindowPopupController : WindowController
{
    [SerializeField] private UILabel text;

    /// <summary>
    /// Awake runs before WindowController.Start, so clearing showHider here stops Start from
    /// lowering the curtain and stops Close from raising it.
    /// </summary>
    public void Awake()
    {
        showHider = false;
    }

    public void Load(string text) 
    {
        this.text.text = text;
        Open(false);
        StartCoroutine(BlockWait());
    }

    private IEnumerator BlockWait()
    {
        yield return new WaitForSeconds(2f);
        // Uses the fade-out close, and passes false so no unregistration is attempted for a window
        // that was never registered.
        Close(false, false);
    }

    /// <summary>
    /// Lets the player dismiss the popup before the 2-second timer runs out.
    /// </summary>
    private void OnClick() 
    {
        Close(false, false);
    }
}
