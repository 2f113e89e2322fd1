/*
 * Runs the settings window. On Start it wires press and click handlers to its buttons, hides the
 * four switchable buttons and shows again only those that fit the current scene and sync state,
 * then fills the version and uid labels and opens itself. The sound and music switches toggle
 * AudioManager and then read its state back into the switch. Exit, profile change and sync each
 * close this window before they hand control to a confirm dialog, a scene change or a network
 * request whose callback updates UserData. The leaderboard and achievement buttons first
 * authenticate the local Social user when it is not yet signed in.
 */
using System;
using UnityEngine;
using TALTETRA;
using PFExtensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SettingsWindowController : WindowController
{
    [SerializeField] private Switch soundBtn;
    [SerializeField] private UISprite soundIcon;
    [SerializeField] private Switch musicBtn;
    [SerializeField] private UISprite musicIcon;
    [SerializeField] private GameObject changeProfileBtn;
    [SerializeField] private GameObject notificationsBtn;
    [SerializeField] private GameObject appErrorBtn;
    [SerializeField] private GameObject syncBtn;
    [SerializeField] private GameObject loginBtn;
    [SerializeField] private GameObject exitBtn;
    [SerializeField] private GameObject closeBtn;
    [SerializeField] private DownloadTexTop userAvatar;

    [SerializeField] private GameObject googleTopBtn;
    [SerializeField] private GameObject googleAchievementsBtn;

    [SerializeField]  private UILabel version;
    [SerializeField]  private UILabel uid;
    
    /// <summary>
    /// base.Start must run first, because it creates the open and close delegates that Open and
    /// Close use and lowers the curtain that Close later raises.
    /// </summary>
    protected override void Start() 
    {
        base.Start();
        UIEventListener.Get(soundBtn.gameObject).onPress += OnSoundClick;
        UIEventListener.Get(musicBtn.gameObject).onPress += OnMusicClick;

        UIEventListener.Get(loginBtn).onClick += OnLoginClick;
        UIEventListener.Get(exitBtn).onClick += OnExitClick;
        UIEventListener.Get(changeProfileBtn).onClick += OnChangeProfileClick;
        UIEventListener.Get(notificationsBtn).onClick += OnNotificationsClick;
        UIEventListener.Get(appErrorBtn).onClick += OnAppErrorPress;
        UIEventListener.Get(syncBtn).onClick += OnSyncClick;
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(googleTopBtn).onClick += OnGoogleTopClick;
        UIEventListener.Get(googleAchievementsBtn).onClick += OnGoogleAchievementsClick;
        
        // Hiding all four buttons first means UpdateUserPanel only ever has to enable buttons,
        // whatever state the prefab was saved in.
        TurnOffAllSwitchableButtons();
        UpdateMusicStatus();
        UpdateSoundStatus();
        UpdateUserPanel();

        version.text = "v " + DeviceInfo.bundleVersion;
        // The localized template's "{uid}" placeholder is replaced with the user's uid, so "ID
        // {uid}" with uid "42" gives "ID 42".
        uid.text = LocaleManager.instance.GetItem("uid-user").Replace("{uid}", UserData.instance.uid);
        
        Open();
    }

    /// <summary>
    /// Only reachable in a level scene, since UpdateUserPanel shows the exit button only there.
    /// Confirming costs one life, saves, returns to the map and clears the tutorial's available
    /// cells. Declining resumes the level.
    /// </summary>
    private void OnExitClick(GameObject btn) 
    {
        Action<bool> callback = (bool isOK) =>
        {
            if (isOK)
            {
                UserData.instance.life.ChangeCount(-1);
                UserData.instance.Save();
                GlobalSceneManager.instance.ShowMap();
                TutorialController.instance.availableCells.Clear();
            }
            else
            {
                PlayPanel.instance.Resume();
            }
        };
        // An unforced Close plays the fade-out animation when closeDelegate exists, and the
        // confirm dialog is requested right after.
        Close(false);
        WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("exit-confirm"), callback);
    }

    private void OnSoundClick(GameObject btn, bool isPressed) 
    {
        // onPress fires on both press and release, so acting only when isPressed is true toggles
        // once per tap.
        if (isPressed)
        {
            AudioManager.instance.ToggleSound();
            UpdateSoundStatus();
        }
    }

    private void OnMusicClick(GameObject btn, bool isPressed) 
    {
        if (isPressed)
        {
            AudioManager.instance.ToggleMusic();
            UpdateMusicStatus();
        }
    }

    /// <summary>
    /// When synchronized, a confirm is shown and this window is force-closed, so it is destroyed at
    /// once with no fade. On OK the first-run flag is cleared and saved, friends are cleared, the
    /// platform logs out and the start scene is shown. When not synchronized, the start scene is
    /// shown directly with no confirm.
    /// </summary>
    private void OnChangeProfileClick(GameObject btn) 
    {
        Action<bool> callback = (bool isOK) =>
        {
            if (isOK) 
            {
                UserData.instance.isFirstRunVK = false;
                UserData.instance.Save();
                FriendsManager.Clear();
                PlatformCurrent.LogOut();
                GlobalSceneManager.instance.ShowStart();
            }
        };

        // The setting is stored as a string and must equal "true" exactly; any other value, null
        // included, counts as not synchronized.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
        {
            WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("change-profile-confirm"), callback);
            Close(true);
        }
        else
        {
            Close(true);
            GlobalSceneManager.instance.ShowStart();
        }
    }

    private void OnNotificationsClick(GameObject btn) 
    {
        WindowsManager.instance.ShowNotifications();
    }

    /// <summary>
    /// Without internet it only shows an error and returns, leaving this window open. Otherwise it
    /// shows loading, closes the window and sends the sync request with the stored platform and id;
    /// the callback always hides loading first.
    /// </summary>
    private void OnSyncClick(GameObject btn) 
    {
        if (!InternetHelper.Available())
        {
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("internet-alert"));
            return;
        }

        Action<Request.ResponseStatus, string> callback = (Request.ResponseStatus status, string response) => 
        {
            WindowsManager.instance.HideLoading();
            if (status == Request.ResponseStatus.ERROR) 
            {
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("sync-error"));
                return;
            }

            // A transport error, a body with no "response" key, or a response carrying "error" all
            // end in the same sync-error message.
            JToken resp = JToken.Parse(response)["response"];
            if (resp == null || resp["error"] != null)
            {
                WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("window-error-title"), LocaleManager.instance.GetItem("sync-error"));
                return;
            }
            
            JToken system = resp["system"];
            UserData.instance.serverTimestamp = (double)system["time"];
            // The offset is server time minus the local timestamp: with a server time of 1000 and
            // a local time of 990 it is 10.
            UserData.instance.deltaTime = UserData.instance.serverTimestamp - PFExtension.GetTimestamp();
            
            // The user block from response.data.user replaces the loaded user data and is saved
            // before the success message is shown.
            UserData.instance.Load(resp["data"]["user"]);
            UserData.instance.Save();
            WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("sync-success-title"), LocaleManager.instance.GetItem("sync-success"), () => 
            {
                // After the message is dismissed, the map is shown again only when the map scene
                // is the current scene.
                if (GlobalSceneManager.instance.IsMapScene()) 
                {
                    GlobalSceneManager.instance.ShowMap();
                }
            });
        };

        WindowsManager.instance.ShowLoading();
        Close();
        RequestSync.Default(SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform), SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id), callback, false);
    }
    
    private void OnLoginClick(GameObject btn)
    {
        FacebookAuthorizer facebookAuth = new FacebookAuthorizer(btn, delegate { GlobalSceneManager.instance.ShowMap(); }, null);
        facebookAuth.Authorize();
    }

    /// <summary>
    /// Resume is called only in a level scene; on any other scene the window just closes.
    /// </summary>
    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed) 
        {
            if (GlobalSceneManager.instance.IsLevelScene()) 
            {
                PlayPanel.instance.Resume();
            }      
            Close();
        }
    }

    /// <summary>
    /// The switch state is read back from AudioManager rather than flipped locally, so it always
    /// matches the stored setting.
    /// </summary>
    private void UpdateMusicStatus()
    {
        bool isMusicEnabled = AudioManager.instance.GetMusicEnabled();
        musicBtn.SetState(isMusicEnabled);
    }

    private void UpdateSoundStatus()
    {
        bool isSoundEnabled = AudioManager.instance.GetSoundEnabled();
        soundBtn.SetState(isSoundEnabled);
    }

    private void TurnOffAllSwitchableButtons()
    {
        changeProfileBtn.SetActive(false);
        syncBtn.SetActive(false);
        exitBtn.SetActive(false);
        loginBtn.SetActive(false);
    }

    /// <summary>
    /// Precedence: a level scene shows only the exit button, otherwise the synchronized state shows
    /// profile, sync and the avatar, and otherwise only the login button is shown.
    /// </summary>
    private void UpdateUserPanel()
    {
        if (GlobalSceneManager.instance.IsLevelScene()) 
        {
            exitBtn.SetActive(true);
        }
        else if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true") 
        {
            changeProfileBtn.SetActive(true);
            syncBtn.SetActive(true);
            userAvatar.url = UserData.instance.avatar;
            userAvatar.gameObject.SetActive(true);
        }
        else
        {
            loginBtn.SetActive(true);
        }
    }

    /// <summary>
    /// If the local user is not authenticated, it authenticates first and shows the leaderboard
    /// only on success; a failure is only logged.
    /// </summary>
    private void OnGoogleTopClick(GameObject btn) 
    {
        if (!Social.localUser.authenticated)
        {
            // authenticate user:
            Social.localUser.Authenticate((bool success) => 
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    Debug.Log("Social error");
                }
            });
        }
        else
        {
            Social.ShowLeaderboardUI(); // show leaderboard UI
        }
    }
    
    /// <summary>
    /// Follows the same authenticate-then-show flow as the leaderboard handler, but opens the
    /// achievements UI.
    /// </summary>
    private void OnGoogleAchievementsClick(GameObject btn) 
    {
        if (!Social.localUser.authenticated)
        {
            // authenticate user:
            Social.localUser.Authenticate((bool success) => 
            {
                if (success)
                {
                    Social.ShowAchievementsUI();
                }
                else
                {
                    Debug.Log("Social error");
                }
            });
        }
        else
        {
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Opens a support page in the external browser.
    /// </summary>
    private void OnAppErrorPress(GameObject btn) 
    {
        Application.OpenURL("http://support.garmerel.example/index.php?/Tickets/Submit");
    }
}
