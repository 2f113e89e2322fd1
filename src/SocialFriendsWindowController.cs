/*
 * Base for an orientable window that holds a social panel in both a landscape and a portrait view
 * and slides itself aside to make room for it. It opens on Start, and it keeps the social
 * controller disabled from Awake until the open finishes. It exposes its tween, social controller
 * and buttons controller to the panels. SetTopPanel or SetAuthPanel picks the panel in both views
 * and runs StartAnimations, which shows only the view that matches the current orientation and
 * offsets the window. Once a panel is set, each orientation change reruns the animations after the
 * splash duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class SocialFriendsWindowController : OrientableWindowController
{
	[SerializeField] protected SocialFriendsWindowView viewLandscape;
	[SerializeField] protected SocialFriendsWindowView viewPortrait;

	[SerializeField] private TweenPosition animator;

 	[SerializeField] private SocialFriendsBaseController socialController;
 	[SerializeField] private SocialFriendsButtonsBaseController mainPartButtonsController;

 	/// <summary>
 	/// Offsets handed to the window tween: -100 on x in landscape, +100 on y in portrait.
 	/// </summary>
 	private readonly Vector2 deltaLandscape = new Vector2(-100, 0); 
	private readonly Vector2 deltaPortrait = new Vector2(0, 100);

	/// <summary>
	/// Set once a panel is chosen. Until then, orientation changes do not start panel animations.
	/// </summary>
	private bool hasPanel;

	#region base functions

	public TweenPosition Animator
	{
		get 
		{
			return animator;
		}
	}

	public SocialFriendsBaseController SocialController
	{
		get 
		{
			return socialController;
		}
	}

	public SocialFriendsButtonsBaseController MainPartButtonsController
	{
		get
		{
			return mainPartButtonsController;
		}
	}

	void Awake ()
	{
		socialController.enabled = false;
	}

	protected override void Start()
	{
		base.Start();
		Open(true);
	}

	protected override void OnOpened()
	{
		base.OnOpened();
		socialController.enabled = true;
	}

	public override void Close(bool forced = false, bool needHide = true)
	{
		// Whatever arguments are passed, the base close runs non-forced and with hiding.
		base.Close(false, true);
	}

	protected override void OnClosed()
	{
		base.OnClosed();
	}

	protected override void OnOrientationChanged()
	{
		base.OnOrientationChanged();

		if (hasPanel)
		{
			StartCoroutine(AnimateForChangeOrientationCoroutine());
		}
	}

	protected override IEnumerator HideForOneSecondCoroutine()
	{
		Hide();

		yield return new WaitForSeconds(1f);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		Show();
	}

	#endregion

	protected IEnumerator AnimateForChangeOrientationCoroutine()
	{
		yield return new WaitForSeconds(GlobalSceneManager.splashDuration);

		StartAnimations();
	}

	public void SetTopPanel()
	{
		hasPanel = true;

		viewLandscape.SetTopPanel();
		viewPortrait.SetTopPanel();

		StartAnimations();
	}

	public void SetAuthPanel()
	{
		hasPanel = true;

		viewLandscape.SetAuthPanel();
		viewPortrait.SetAuthPanel();

		StartAnimations();
	}

	public void LoadAllItemsToTopPanel(Dictionary<SocialFriendsTopPlayerData.Places, SocialFriendsTopPlayerData> playerDatasDictionary)
	{
		viewLandscape.LoadAllItemsToPanel(playerDatasDictionary);
		viewPortrait.LoadAllItemsToPanel(playerDatasDictionary);
	}

	private void StartAnimations()
	{
	    // Both portrait orientations use the portrait view. Every other orientation uses the
	    // landscape view, and the unused view's panel is switched off.
	    if (orientationCurrent == ScreenOrientation.Portrait || orientationCurrent == ScreenOrientation.PortraitUpsideDown)
		{
			viewLandscape.Panel.TurnGameObjectOff();
			viewPortrait.Panel.TurnGameObjectOn();
			viewPortrait.Panel.Animate();
			animator.AnimateFromCurrentPosition(deltaPortrait);
		} 
		else
		{
			viewPortrait.Panel.TurnGameObjectOff();
			viewLandscape.Panel.TurnGameObjectOn();
			viewLandscape.Panel.Animate();
			animator.AnimateFromCurrentPosition(deltaLandscape);
		}
	}
}
