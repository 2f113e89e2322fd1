/*
 * Keeps five notification switches, one global and four per category, in step with flags stored on
 * UserData, mirroring each change on the portrait and landscape views. Show reloads the switches
 * from the stored flags before displaying; clicks flip one flag, write it back and update both
 * views. The global switch and the categories keep each other consistent: turning a category on
 * turns the global switch on, and turning the last one off turns it off.
 */
using UnityEngine;

public class NotificationsWindowController : OrientableWindowController {
	[SerializeField]
	private NotificationsWindowView portraitView;
	[SerializeField]
	private NotificationsWindowView landscapeView;
	
	protected override void Start() {
		base.Start();
		Open(true);
	}
	
	private void Init() {
		// With the global flag off, the stored category flags are also reset to false, not only
		// the switches.
		if(UserData.instance.mainNotification) {
			SetNoLifesState(UserData.instance.liveNotification);
			SetNewsState(UserData.instance.newsNotification);
			SetSpecialOffersState(UserData.instance.specialNotification);
			SetWallPostsState(UserData.instance.postsNotification);

		} else {
			SetGlobalState(false);
		}
	}
	
	public override void Show() {
		Init();
		base.Show();
	}
	
	private void SetGlobalState(bool bState) {
		SetGameNotificationsState(bState);
		SetNoLifesState(bState);
		SetNewsState(bState);
		SetSpecialOffersState(bState);
		SetWallPostsState(bState);

		if(bState) {
			// Enabling everything also clears the request to show this window.
			UserData.instance.showNotificationWindow = false;
		}
	}
	
	public void OnGameNotificationsSwitchClick(GameObject obj) {
		// The global switch flips every category along with itself.
		SetGlobalState(!UserData.instance.mainNotification);
	}
	
	private void SetGameNotificationsState(bool bState) {
		UserData.instance.mainNotification = bState;
		portraitView.GameNotificationsSwitch.SetState(bState);
		landscapeView.GameNotificationsSwitch.SetState(bState);
	}
	
	public void OnNoLifesSwitchClick(GameObject obj) {
		bool chState = !UserData.instance.liveNotification;
		
		SetNoLifesState(chState);
		SwitchGameNotificationsOn(chState);

	}
	
	private void SetNoLifesState(bool bState) {
		UserData.instance.liveNotification = bState;

		portraitView.NoLifesSwitch.SetState(bState);
		landscapeView.NoLifesSwitch.SetState(bState);
	}
	
	public void OnNewsSwitchClick(GameObject obj) {
		bool chState = !UserData.instance.newsNotification;
		
		SetNewsState(chState);
		SwitchGameNotificationsOn(chState);
	}
	
	private void SetNewsState(bool bState) {
		UserData.instance.newsNotification = bState;
		portraitView.NewsSwitch.SetState(bState);
		landscapeView.NewsSwitch.SetState(bState);
	}

	public void OnSpecialOffersSwitchClick(GameObject obj) {
		bool chState = !UserData.instance.specialNotification;
		
		SetSpecialOffersState(chState);
		SwitchGameNotificationsOn(chState);

	}

	private void SetSpecialOffersState(bool bState) {
		UserData.instance.specialNotification = bState;
		portraitView.SpecialOffersSwitch.SetState(bState);
		landscapeView.SpecialOffersSwitch.SetState(bState);
	}
	
	public void OnWallPostsSwitchClick(GameObject obj) {
		bool chState = !UserData.instance.postsNotification;
		
		SetWallPostsState(chState);
		SwitchGameNotificationsOn(chState);

	}
	
	private void SetWallPostsState(bool bState) {
		UserData.instance.postsNotification = bState;
		portraitView.WallPostsSwitch.SetState(bState);
		landscapeView.WallPostsSwitch.SetState(bState);
	}
	
	private void SwitchGameNotificationsOn(bool bState) {
		// Example: global on with only news on; switching news off passes false, which differs
		// from true, and all four flags are now false, so the global switch goes off. Switching a
		// category on never changes the other categories.
		if(bState != UserData.instance.mainNotification) {
			if(bState) {
				SetGameNotificationsState(true);
			} else {
				if(!UserData.instance.liveNotification &&
				   !UserData.instance.newsNotification &&
				   !UserData.instance.specialNotification &&
				   !UserData.instance.postsNotification) {
					SetGameNotificationsState(false);
				}
			}
		}
	}
	
	public void OnClosePress(GameObject obj, bool isPressed) {
		if(isPressed) {
			Close(false, true);
		}
	}
}
