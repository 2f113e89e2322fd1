/*
 * Shows a panel with a button that starts Facebook authorization and reacts to the result. A click
 * turns off orientation checks and the window's main buttons, saves the synchronized-account
 * setting, and hands control to a FacebookAuthorizer with success and failure callbacks. On
 * success, if the setting is unchanged and a level scene is open, the panel and the window animate
 * out, and a coroutine later turns the social controller, the buttons and the orientation checks
 * back on. Otherwise the map is shown. On failure, the orientation checks and buttons that were
 * turned off are turned back on.
 */
using UnityEngine;
using System.Collections;

public class AuthPanelController : MonoBehaviour, IAnimatedSocialPanel 
{
    [SerializeField] private GameObject button;
    [SerializeField] private TweenPosition animator;
	[SerializeField] private SocialFriendsWindowController windowController;

	/// <summary>
	/// Setting value saved at click time. After a successful login it is compared with the current
	/// value to tell whether a different account got synchronized.
	/// </summary>
	private string oldSynchronizedAccountValue;

	void Start()
	{
		UIEventListener.Get(button).onClick += OnButtonClick;
	}

	public void Animate()
	{
		animator.Restart();
	}

	public void TurnGameObjectOn()
	{
		gameObject.SetActive(true);
	}

	public void TurnGameObjectOff()
	{
		gameObject.SetActive(false);
	}

	#region Facebook

	private void OnButtonClick(GameObject btn)
	{
    	OrientationController.SetNeedToCheckOrientation(false);
		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(false);

		oldSynchronizedAccountValue = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.synchronizedAccount);

        FacebookAuthorizer authorizer = new FacebookAuthorizer(button, OnSuccesFacebookAuthorization, OnFailedFacebookAuthorization);
        authorizer.Authorize();
	}

	private void OnSuccesFacebookAuthorization()
	{
		string newSynchronizedAccountValue = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.synchronizedAccount);
		// An unchanged account in a level scene keeps the player in the level and refreshes the
		// social window instead of leaving for the map.
		if (newSynchronizedAccountValue == oldSynchronizedAccountValue && GlobalSceneManager.instance.IsLevelScene())
		{
			StartCoroutine(AfterAnimationCoututine());
			animator.PlayReverse();
			windowController.Animator.PlayReverse();
		}
		else
		{
			GlobalSceneManager.instance.ShowMap(0);
		}
	}

	private void OnFailedFacebookAuthorization()
	{
		OrientationController.SetNeedToCheckOrientation(true);
		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(true);
	}

	private IEnumerator AfterAnimationCoututine()
	{
		// Waits one animation length so that the reverse animations started on success can finish
		// before the window comes back.
		yield return new WaitForSeconds(GlobalSceneManager.maxTimeForAnimation);

		windowController.Animator.PlayForward();

		windowController.Animator.enabled = false;
		windowController.SocialController.enabled = true;
		// Start is called directly here, because Unity runs a component's Start by itself at most
		// once.
		windowController.SocialController.Start();

		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(true);

		// A second wait of the same length passes before orientation checks resume.
		yield return new WaitForSeconds(GlobalSceneManager.maxTimeForAnimation);

		OrientationController.SetNeedToCheckOrientation(true);
	}

	#endregion
}
