/*
 * Asks the user to allow notifications. Allow turns on all five notification flags and clears
 * showNotificationWindow before closing. Not now only closes the window and leaves every flag as
 * it was.
 */
using UnityEngine;

public class GameNotificationWindowController : WindowController
{
    [SerializeField]
    private GameObject allowButton;
    [SerializeField]
    private GameObject notNowButton;

    protected override void Start()
    {
        base.Start();
        Open();
        UIEventListener.Get(allowButton).onClick += OnAllowClick;
        UIEventListener.Get(notNowButton).onClick += OnNotNowClick;
    }

    public void OnAllowClick(GameObject obj)
    {
        UserData.instance.mainNotification = true;
        UserData.instance.liveNotification = true;
        UserData.instance.newsNotification = true;
        UserData.instance.specialNotification = true;
        UserData.instance.postsNotification = true;
        UserData.instance.showNotificationWindow = false;

        Close(false);
    }

    public void OnNotNowClick(GameObject obj)
    {
        Close(false);
    }
}
