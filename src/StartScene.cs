/*
 * Startup loading scene: when GlobalSceneManager reports a pending load, it runs library creation,
 * FB init, user sync and post-load in strict order through a CallChain, each step calling
 * ChainComplete from its completion callback. Each step raises a target progress value, and Update
 * moves the slider toward it by 0.015 per frame. When the slider reaches 1 the load flag is
 * cleared and the start UI is shown. Saving through Main is blocked from the start of the chain
 * until post-load finishes.
 */
using System;
using Facebook;
using UnityEngine;

public class StartScene : BaseScene
{
	[SerializeField]
	private UISlider progress;

	[SerializeField]
	private StartUI ui;

	[SerializeField]
	private UISprite progressBar;

	[SerializeField]
	private UILabel progressCountLabel;

	private CallChain callChain;

	private float progressValue;

	private bool isLoad = true;

	protected override void Awake()
	{
		base.Awake();
		isLoad = GlobalSceneManager.instance.isLoad;
		if (isLoad)
		{
			base.Awake();
			progress.value = 0f;
			progressValue = progress.value;
			progress.onChange.Add(new EventDelegate(this, "OnProgressChange"));
		}
	}

	protected override void Start()
	{
		base.Start();
		if (isLoad)
		{
			base.Start();
			Main.instance.saveBlock = true;
			progressValue = 0.9f;
			callChain = new CallChain();
			callChain.AddChain(CreateLibrary);
			callChain.AddChain(FBInit);
			callChain.AddChain(UserSync);
			callChain.AddChain(PostLoad);
			callChain.Start();
		}
	}

	private void CreateLibrary()
	{
		Debug.Log("START LOAD: start library create");
		progressValue = 0.15f;
		LibraryManager.instance.CreateLibrary(delegate
		{
			Debug.Log("START LOAD: finish library create");
			callChain.ChainComplete();
		});
	}

	private void FBInit()
	{
		Debug.Log("START LOAD: start FB init");
		progressValue = 0.2f;
		// Offline, the init is skipped and the chain moves on at once without setting
		// PlatformFacebook.isInit.
		if (!InternetHelper.Available())
		{
			Debug.Log("START LOAD: finish FB init (internet not available)");
			callChain.ChainComplete();
		}
		else
		{
			FB.Init(delegate
			{
				Debug.Log("START LOAD: finish FB init");
				PlatformFacebook.isInit = true;
				callChain.ChainComplete();
			});
		}
	}

	private void UserSync()
	{
		Debug.Log("START LOAD: start user sync");
		progressValue = 0.85f;
		if (!InternetHelper.Available())
		{
			UserData.instance.Load(null);
			UserData.instance.Save();
			Debug.Log("START LOAD: finish user sync (internet not available)");
			callChain.ChainComplete();
		}
		else
		{
			// The sync tells the server the saved goals (a reward taken offline among them).
			if (UserData.HasLocalCopy())
				UserData.instance.LoadFromSave();
			// Both callbacks passed to Sync advance the chain, so loading goes on whichever one
			// fires.
			PlatformCurrent.Sync(delegate
			{
				Debug.Log("START LOAD: finish user sync");
				callChain.ChainComplete();
			}, delegate
			{
				Debug.Log("START LOAD: finish user sync");
				callChain.ChainComplete();
			});
		}
	}

	private void PostLoad()
	{
		Debug.Log("START LOAD: start post load");
		progressValue = 0.9f;
		Main.instance.PostLoad(delegate
		{
			progressValue = 1f;
			Main.instance.saveBlock = false;
			callChain.ChainComplete();
			Debug.Log("START LOAD: finish post load");
		});
	}

	protected override void Update()
	{
		base.Update();
		if (isLoad && progress.value < progressValue)
		{
			// At 0.015 per frame a full bar from zero takes about 67 frames.
			progress.value += 0.015f;
		}
	}

	private void OnProgressChange()
	{
		// For example, a value of 0.853 shows "85%".
		progressCountLabel.text = Math.Round(progress.value * 100f) + "%";
		if (progress.value == 1f)
		{
			isLoad = false;
			GlobalSceneManager.instance.isLoad = false;
			ui.ShowStartUI();
		}
	}
}
