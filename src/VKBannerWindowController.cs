/*
 * A banner window that opens itself on Start. Its button starts FacebookAuthorizer with a success
 * action that shows the map, and the close button closes the window on press.
 */
using UnityEngine;

public class VKBannerWindowController: WindowController
{
    [SerializeField] private GameObject VKBtn;
    [SerializeField] private GameObject closeBtn;

    protected override void Start() 
    {
        base.Start();
        UIEventListener.Get(VKBtn).onClick += OnVKClick;
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;

        Open();
    }

    private void OnVKClick(GameObject btn) 
    {
        FacebookAuthorizer facebookAuth = new FacebookAuthorizer(VKBtn, delegate {GlobalSceneManager.instance.ShowMap();}, null);
        facebookAuth.Authorize();
    }

    private void OnCloseClick(GameObject btn, bool isPressed) 
    {
        if (isPressed) 
        {
            Close();
        }
    }
}
