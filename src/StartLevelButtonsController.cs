/*
 * Handles the start-level window's close and play buttons. Before closing the window, it records
 * in ToMap or ToPlay which button closed it, and it can switch both buttons' colliders on or off.
 */
using UnityEngine;

public class StartLevelButtonsController : SocialFriendsButtonsBaseController
{
    [SerializeField] private StartLevelWindowController windowController;
    [SerializeField] private GameObject closeBtn;
	[SerializeField] private GameObject playBtn;

	public bool ToPlay { get; private set; }
	public bool ToMap { get; private set; }
	
	void Start()
    {
        // Close reacts on press-down, while play reacts on a full click.
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		UIEventListener.Get (playBtn).onClick += OnPlayClick;
    }

    public override void SetButtonsCollidersEnabled(bool value)
    {
        closeBtn.collider.enabled = value;
		playBtn.collider.enabled = value;
    }
	
	private void OnCloseClick(GameObject btn, bool isPressed)
	{
        if (isPressed)
        {
			ToMap = true;
            windowController.Close(false,true);
        }
	}
	
	private void OnPlayClick(GameObject btn)
	{
		ToPlay = true;
		windowController.Close (false, true);
	}
}
