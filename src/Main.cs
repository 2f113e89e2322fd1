/*
 * Application-wide singleton that survives scene loads. Awake sets up notifications, full-screen
 * mode, no sleep, background running and the server client. Start sets up the bank, events and
 * GCM, plus social sign-in after the first run. OnApplicationPause locks the orientation, pauses
 * the level and saves on pause. On resume it restores auto-rotation after one second, resumes play
 * when no window is open, and on the map watches for new messages. Update turns Escape into a
 * per-scene exit confirmation. shownQuitConfirm keeps a second dialog from opening while one is
 * shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Main : MonoBehaviour
{

    public static Main instance
    {
        get;
        private set;
    }



	public PFEvents pfevents;

	public TALTETRA.IServer server = new TALTETRA.Server();

    /// <summary>
    /// GetApplicationSystemLanguage returns this code for devices that report zh_TW.
    /// </summary>
    public const string DEFAULT_LANGUAGE = "zh_tr";

    /// <summary>
    /// Facebook Permissions.
    /// </summary>
    public const string FBPermissions = "email, public_profile, publish_actions, user_birthday, user_friends, user_games_activity";

    /// <summary>
    /// IDS for for leaderbord
    /// </summary>
    public static string googleLeaderbordID = "YOUR_GOOGLE_LEADERBOARD_ID";
    public static string iosLeaderbordID = "12345";

    public static int messageShowCount = 0;

    public static bool dailyBonusShown = false;

    public static int bulbulyatorShowCount;

    public bool saveBlock = false;

	private bool shownQuitConfirm = false;

	private static Action<bool> jk;

	private void Awake()
	{
		MobileNotification.Init();
		MobileNotification.CancelAll();
        DeviceInfo.Init();
		AndroidUI.EnableFullScreen();
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Application.runInBackground = true;
		Application.backgroundLoadingPriority = ThreadPriority.High;
		DontDestroyOnLoad(gameObject);
		// instance is set after DontDestroyOnLoad, so the static reference points at the object
		// that persists.
		instance = this;
		TrialpayManager.CreateInstance();
		instance.server.SetMode(TALTETRA.ServerMode.PRODUCTION);
		instance.server.SetFormat(TALTETRA.ServerFormat.JSON);
	}

	/// <summary>
	/// This holds viralityCount as it was when the app resumed on the map. OnMessageCountChange
	/// compares against it to see whether the count rose.
	/// </summary>
	public int prevMessageCount;

	void OnApplicationPause(bool pause)
	{
		if (!pause)
		{
		

            StartCoroutine(ResetOrientation());
            AndroidUI.EnableFullScreen();

            if (GlobalSceneManager.instance.IsLevelScene())
			{
				if (WindowsManager.instance.GetOpenWindowsCount() == 0)
					PlayPanel.instance.Resume();
			}
			else if (GlobalSceneManager.instance.IsMapScene())
			{
				prevMessageCount = UserData.instance.viralityCount;
				// The handler is removed before it is added, so repeated resumes never register it
				// twice.
				UserData.instance.onMessageCountChange -= OnMessageCountChange;
				UserData.instance.onMessageCountChange += OnMessageCountChange;

				PresentsUI.GetPresentsCount();
			}
			// The life auto-increment check is skipped while a scene is loading.
			if (!GlobalSceneManager.instance.isLoad)
				UserData.instance.life.CheckAutoIncrement();
		}
		else
		{
            SaveOrientation(); 
			if (GlobalSceneManager.instance.IsLevelScene())
				PlayPanel.instance.Pause();
			// The save is skipped while saveBlock is set or while a scene is loading.
			if (!saveBlock && !GlobalSceneManager.instance.isLoad)
				UserData.instance.Save();
		}
	}
       

    public static ScreenOrientation screenOrientation;

    private void SaveOrientation()
    {
        // The current landscape or portrait family is pinned so the screen cannot rotate while
        // paused. ResetOrientation releases it one second after resume.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else if (Screen.orientation == ScreenOrientation.Portrait ||Screen.orientation ==  ScreenOrientation.PortraitUpsideDown)
        {
            Screen.orientation = ScreenOrientation.Portrait;
        }
              
    }

    private IEnumerator ResetOrientation(ScreenOrientation orientation = ScreenOrientation.AutoRotation)
    {
        
        yield return new WaitForSeconds(1);
        Screen.orientation = orientation;
        
    }


	private void OnMessageCountChange()
	{
		// The handler removes itself on the first change. The presents window opens only if the
		// count went up.
		UserData.instance.onMessageCountChange -= OnMessageCountChange;
		if (UserData.instance.viralityCount > prevMessageCount)
		{
			messageShowCount++;
			GlobalSceneManager.instance.ShowPresents();
		}
	}

	public void PostLoad(Action callback)
	{
		Debug.Log("POST LOAD");
			
		ContentHelper.instance.Init();
		
		ContentHelper.instance.PreloadGems(30);
		
		//загружаем список друзей
		FriendsManager.Get(false, delegate (List<BaseFriendData> friends)
		{
			if (callback != null)
				callback();

		});

		AddNotificationDelegate();
		Debug.Log("POST LOAD END");
	}

	public NineGame nineGame;



	void Start()
	{
		nineGame = new NineGame();
		nineGame.Init();
		
		BankManager.instance.Init(); 
		
		pfevents = gameObject.AddComponent<PFEvents>();
		
		AppNotification.Init(); 
		
		if (FileManager.GetFileExists(FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat"))
		{
			FriendsManager.ReadDicFromFile(FileManager.GetPersistentDataPath() + "/VK_NOTIFICATION/invite.dat");
			FriendsManager.DeleteExpiredFriendLim(7);
		}
		
		var firstRun = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.firstRunCompleted);
		
		if (InternetHelper.Available())
		{
			GCM.Initialize();
			
			string[] senderIds = new string[] {"YOUR_GCM_SENDER_ID"};
			
			GCM.Register(senderIds);
			
			// Social sign-in is attempted only when the internet is available and the
			// firstRunCompleted setting is the string "true".
			if (firstRun == "true")
			{
				Social.localUser.Authenticate((bool success) =>{
					if (!success) {
						Debug.Log("Social error");
					}
				});
			}
		}
	}

	void OnApplicationQuit()
	{
		TutorialController.instance.Clear();
		UserData.instance.Save();
		
		//сбрасывание уведомлений
		AppNotification.Clear();

	}

	void Update()
	{

        // The navigation bar is hidden again on every frame.
        AndroidUI.HideNavigationBar();
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (!shownQuitConfirm)
			{
	
				if (GlobalSceneManager.instance.IsLevelScene())
				{
					Action<bool> callback = delegate (bool isOK){
						shownQuitConfirm = false;
						if (isOK)
						{
							// Leaving a level that has not finished costs one life. The data is
							// saved and the map is shown before the tutorial cells are cleared.
							if (!LevelScene.playDone)
								UserData.instance.life.ChangeCount(-1);
							UserData.instance.Save();
							GlobalSceneManager.instance.ShowMap(0);
                            TutorialController.instance.availableCells.Clear();
						}
						else
						{
							// On cancel, play resumes only if no other window is open.
							if (WindowsManager.instance.HasNoOpenWindows())
								PlayPanel.instance.Resume();
						}
					};			
					shownQuitConfirm = true;
					PlayPanel.instance.Pause();
					WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("exit-confirm"), callback);				
				}
				else if (GlobalSceneManager.instance.IsMarketScene())
				{
					// The market exits to the map at once, with no dialog. The flag is set and
					// cleared within the same call.
					shownQuitConfirm = true;
					UserData.instance.Save();
					GlobalSceneManager.instance.ShowMap(0);
					shownQuitConfirm = false;
				}
				else if (GlobalSceneManager.instance.currentScene != null)
				{
					Action<bool> callback = delegate(bool isOK){
						shownQuitConfirm = false;
						if (isOK)
						{
							NotificationDelegate nd = new NotificationDelegate();
							nd.QuitGame();											
							StartCoroutine(Quit());
						}
					};
					// In any other loaded scene, confirming runs QuitGame and then the Quit
					// coroutine.
					shownQuitConfirm = true;					
					WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("exit-game"), callback);
				}
			}
		}
	}


   
	void OnDestroy()
	{
		UserData.instance.Save();
	}
	
	
	private IEnumerator Quit()
	{
		// Setting timeScale to 0 freezes gameplay for the last frame before the app quits.
		Time.timeScale = 0;
		yield return new WaitForEndOfFrame();
		Application.Quit();
	}
	
	public void PFInvoke(float delay, Action callback)
	{
		this.Invoke(delay, callback);
	}

	public static string GetApplicationSystemLanguage()
	{
		string lang = "en";
		SystemLanguage systemLanguage = Application.systemLanguage;
		switch (systemLanguage)
		{
			case SystemLanguage.Korean:
				lang = "ko";
				break;
			case SystemLanguage.Japanese:
				lang = "jp";
				break;
		}

        // This check runs after the SystemLanguage switch and overrides it. A device whose
        // SystemLanguage is Japanese but whose DeviceInfo reports "zh_TW" gets DEFAULT_LANGUAGE,
        // not "jp".
        if (DeviceInfo.systemLanguage == "zh_CN")
		{
			lang = "zh_s";
        }
        else if (DeviceInfo.systemLanguage == "zh_TW")
        {
            lang = DEFAULT_LANGUAGE;
        }

		return lang;
	}

    public void AddNotificationDelegate()
    {
        gameObject.AddComponent<NotificationDelegate>();
    }
}
