/*
 * Shows the feedback window that a low rating leads to: Close and Later record the current
 * timestamp in lastShowRateApp and close, while Write clears showRateApp and opens the support
 * page without closing the window.
 */
using UnityEngine;

public class SubmitController : WindowController
{
    [SerializeField]
    private GameObject closeBtn;
    [SerializeField]
    private GameObject laterBtn;
    [SerializeField]
    private GameObject writeBtn;

    protected override void Start()
    {
        base.Start();
        showHider = true;
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(laterBtn).onPress += OnCloseClick;
        UIEventListener.Get(writeBtn).onPress += OnWriteClick;
        Open();
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            UserData.instance.lastShowRateApp = PFExtensions.PFExtension.GetTimestamp();
            Close();
        }
    }

    private void OnWriteClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            UserData.instance.showRateApp = false;
            Application.OpenURL("http://support.studio.example/index.php?/Tickets/Submit");
        }
    }
}
