/*
 * Exposes one orientation's close button and five switches, and on Awake routes their events to
 * the shared window controller; both views call the same controller methods, which then set the
 * switch states on both.
 */
using UnityEngine;

public class NotificationsWindowView : MonoBehaviour {
	[SerializeField]
	private NotificationsWindowController windowController;
	[SerializeField]
	private GameObject closeButton;
	[SerializeField]
	private Switch gameNotificationsSwitch;
	[SerializeField]
	private Switch noLifesSwitch;
	[SerializeField]
	private Switch newsSwitch;
	[SerializeField]
	private Switch specialOffersSwitch;
	[SerializeField]
	private Switch wallPostsSwitch;
	
	public GameObject CloseButton {
		get {
			return closeButton;
		}
	}

	public Switch GameNotificationsSwitch {
		get {
			return gameNotificationsSwitch;
		}
	}

	public Switch NoLifesSwitch {
		get {
			return noLifesSwitch;
		}
	}

	public Switch NewsSwitch {
		get {
			return newsSwitch;
		}
	}

	public Switch SpecialOffersSwitch {
		get {
			return specialOffersSwitch;
		}
	}

	public Switch WallPostsSwitch {
		get {
			return wallPostsSwitch;
		}
	}

	private void Awake() {
		// Close is bound to the press event, and the controller acts only on press-down; every
		// subscription goes through windowController, so it must be assigned before Awake.
		UIEventListener.Get(closeButton) 				   .onPress += windowController.OnClosePress;
		UIEventListener.Get (gameNotificationsSwitch.gameObject).onClick += windowController.OnGameNotificationsSwitchClick;
		UIEventListener.Get (noLifesSwitch.gameObject)			 .onClick += windowController.OnNoLifesSwitchClick;
		UIEventListener.Get (newsSwitch.gameObject)				 .onClick += windowController.OnNewsSwitchClick;
		UIEventListener.Get (specialOffersSwitch.gameObject)	 .onClick += windowController.OnSpecialOffersSwitchClick;
		UIEventListener.Get (wallPostsSwitch.gameObject)		 .onClick += windowController.OnWallPostsSwitchClick;
	}
}
