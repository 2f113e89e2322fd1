/*
 * Sets up the win window's share, next-level, combined share-and-next and close buttons, and sends
 * their clicks to the window controller. Start chooses which buttons are visible from the
 * synchronized setting and from whether this instance sits in the fading part, then subscribes to
 * all four buttons. Sharing goes through the window's social controller, and the base class lets
 * the window switch all colliders on or off together.
 */
using UnityEngine;

public class LevelWinButtonsController : SocialFriendsButtonsBaseController {

	[SerializeField]
	private LevelWinWindowController windowController;
	
	[SerializeField]
	private GameObject closeBtn;
	
	[SerializeField]
	private GameObject nextLevelBtn;
	
	[SerializeField]
	private GameObject shareBtn;

    [SerializeField]
    private GameObject shareAndNextLeveBtn;

    [SerializeField]
    private bool isFadingPart;

    void Start()
    {
        // Unsynchronized players see only the next-level button. Synchronized players see share
        // and next as separate buttons in the main part, or only the combined button in the fading
        // part.
        if (IsAuth())
        {
            if (isFadingPart)
            {
                shareBtn.SetActive(false);
                nextLevelBtn.SetActive(false);
                shareAndNextLeveBtn.SetActive(true);
            }
            else
            {
                shareBtn.SetActive(true);
                nextLevelBtn.SetActive(true);
                shareAndNextLeveBtn.SetActive(false);
            }
        }
        else
        {
            shareBtn.SetActive(false);
            shareAndNextLeveBtn.SetActive(false);
            nextLevelBtn.SetActive(true);
        }

		UIEventListener.Get(shareBtn).onClick += OnShareClick;
		UIEventListener.Get(nextLevelBtn).onClick += OnNextLevelClick;
        UIEventListener.Get(shareAndNextLeveBtn).onClick += OnShareAndNextLevelClick;
		// Close listens to onPress rather than onClick, so OnCloseClick acts only on the
		// press-down event.
		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
	}

	public override void SetButtonsCollidersEnabled(bool value)
	{
		closeBtn.collider.enabled = value;
		nextLevelBtn.collider.enabled = value;
		shareBtn.collider.enabled = value;
        shareAndNextLeveBtn.collider.enabled = value;
	}
	
	protected void OnCloseClick(GameObject btn, bool isPressed) {
		if(isPressed) {
			windowController.Close(false, true);
		}
	}
		
	protected void OnShareClick(GameObject btn) {
        if (IsAuth() && InternetHelper.Available() && Controls.instance.viralityLevelWonBest)
        {
			((LevelWinSocialFriendsController)windowController.SocialController).ShareWithFriends();
		}
		// The share button is disabled after every click, whether or not a post was made.
		shareBtn.GetComponent<UIButton>().isEnabled = false;
	}
	
	protected void OnNextLevelClick(GameObject btn) {
        windowController.RunNextLevel();
	}

    protected void OnShareAndNextLevelClick(GameObject btn)
    {
        // When any of the checks fails, neither the share nor the level change happens.
        if (IsAuth() && InternetHelper.Available() && Controls.instance.viralityLevelWonBest)
        {
            ((LevelWinSocialFriendsController)windowController.SocialController).ShareWithFriends();
            windowController.RunNextLevel();
        }
    }

    bool IsAuth()
    {
        return SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true";
    }
}
