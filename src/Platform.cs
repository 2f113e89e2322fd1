/*
 * Runs account sign-in and server synchronization for the game's user data. SignIn logs in through
 * the Facebook platform object and notes whether the stored platform or id changed. It then asks
 * the current platform for its user. OnGetAppFriendsDone, protected for subclasses, stores the
 * friend list, marks the account synchronized and calls Sync. Sync requests the server state,
 * updates the content library and merges the server user data over any local save, then reports
 * success with the profile-change flag. Each failure path falls back to local data and the fail
 * callback, and PlatformCurrent routes static calls to the platform named in the settings.
 */
using System;
using System.Collections.Generic;

using TALTETRA;
using PFExtensions;

using Newtonsoft.Json.Linq;

public abstract class PlatformBase : IPlatform
{
    /// <summary>
    /// The callbacks are static, so all platform instances share one pair, and each SignIn or Sync
    /// call replaces the pair set by the previous call.
    /// </summary>
    public static System.Action<bool> onSyncSuccess = null;
    public static System.Action      onSyncFail    = null;

    /// <summary>
    /// Platform and id as they were when SignIn started; OnLoginSuccess compares them with the
    /// values after login to detect a switch of account.
    /// </summary>
    private static string oldPlatform;
    private static string oldID;

    /// <summary>
    /// Set only in OnLoginSuccess and passed to the success callback, so a Sync started without a
    /// sign-in reports the value from the last sign-in, or false before any sign-in.
    /// </summary>
    private static bool profileChange;

    public void SignIn(System.Action<bool> successCallback, System.Action failCallback)
    {
        onSyncSuccess = successCallback;
        onSyncFail    = failCallback;
        
        oldPlatform = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);
        oldID       = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);

        // Login always goes through the Facebook platform object, whatever platform the settings
        // name, and OnLoginSuccess then rereads platform and id from settings, so the change check
        // sees whatever login wrote there.
        PlatformFacebook.instance.LogIn(OnLoginSuccess, OnLoginFail);
    }

    void OnLoginSuccess() 
    {
        string platform = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);
        string id       = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);
        // True if either value differs from what SignIn saw, for example a platform setting that
        // goes from local to fb.
        profileChange = oldPlatform != platform || oldID != id;

        TryGetMe();
    }

    void OnLoginFail()
    {
        if (onSyncFail != null)
            onSyncFail();
    }

    public virtual void LogOut()
    {
        SettingsManager.SetSettingValue(SettingsManager.SETTINGS.isSynchronized, "false");
    }

    public abstract void GetMe();
    public abstract string GetName();
    public abstract string GetUserId();
    public abstract void GetFriends();
    public abstract void ChangeProfile();

    /// <summary>
    /// GetMe goes to the platform named in settings, not necessarily this instance; if it throws
    /// synchronously, the user and friends steps are skipped and Sync runs at once with the stored
    /// callbacks.
    /// </summary>
    void TryGetMe()
    {
        try
        {
            PlatformCurrent.GetMe();
        }
        catch(Exception e)
        {
            UnityEngine.Debug.Log(e);
            Sync(onSyncSuccess, onSyncFail);
        }
    }

    protected void TryGetFriends()
    {
        try
        {
            PlatformCurrent.GetFriends();
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e);
            // A failed friends request still completes the flow, with an empty friend list in
            // place of the friends.
            OnGetAppFriendsDone(new List<string>());
        }
    }

    // common
    protected void OnGetAppFriendsDone(List<string> friends)
    {
        // The account is marked synchronized before the server request, and SyncError does not
        // clear the mark, so it stays set even if the request then fails.
        FriendsManager.appFriendsForSync = friends;
        
        SettingsManager.SetSettingValue(SettingsManager.SETTINGS.isSynchronized, "true");

        Sync(onSyncSuccess, onSyncFail);
    }

    public void Sync(System.Action<bool> successCallback, System.Action failCallback)
    {
        UnityEngine.Debug.Log("LOGIN sync");
        onSyncSuccess = successCallback;
        onSyncFail    = failCallback;
        
        string platform = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);
        string id       = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);

        try
        {
            // The response arrives in OnSyncGet; this catch only covers exceptions thrown while
            // starting the request.
            RequestSync.Default(platform, id, OnSyncGet);
        }
        catch(System.Exception e)
        {
            UnityEngine.Debug.Log(e);
            SyncError();
        }
    }

    /// <summary>
    /// An error status, a body that fails to parse, a missing response field or an error field
    /// inside it all end in SyncError; only an error-free payload reaches the library update and
    /// the user data load.
    /// </summary>
    void OnSyncGet(Request.ResponseStatus status, string response)
    {
        UnityEngine.Debug.Log("OnSyncGet");

        if(status == Request.ResponseStatus.ERROR) 
        {
            UnityEngine.Debug.Log(response);
            SyncError();
            return;
        }

        JToken syncToken = null;

        try
        {
            // Only the top-level response field is kept; when that field is missing the indexer
            // gives null, which the check below turns into a sync error.
            syncToken = JToken.Parse(response)["response"];
        }
        catch
        {
            UnityEngine.Debug.Log("OnSyncGet: Parse error!");
            UnityEngine.Debug.Log(response);
            SyncError();
            return;
        }

        if (syncToken == null)
        {
            UnityEngine.Debug.Log("OnSyncGet: response == null");
            UnityEngine.Debug.Log(response);
            SyncError();
            return;
        }

        // Runs when the library update reports done, or directly if starting that update throws.
        System.Action onUserDataLoadDone = () => 
        {
            // system
            JToken system = syncToken["system"];
            UserData.instance.serverTimestamp = (double)system["time"];

            // Offset between server and device clock, for example server 1000.5 and device 1000.0
            // give 0.5.
            UserData.instance.deltaTime = UserData.instance.serverTimestamp - PFExtension.GetTimestamp();

            // load
            if(UserData.HasLocalCopy())
                UserData.instance.LoadFromSave();

            // The local save, if one exists, was loaded just above, and the server user object is
            // then applied over it by DataForLoad and Load.
            JToken userData = syncToken["data"]["user"];

            UserData.instance.DataForLoad(userData);

            UserData.instance.Load(userData);
            // Load cleared the presents count: the server is asked it again.
            PresentsUI.GetPresentsCount();

            // The merged data is saved locally before success is reported.
            UserData.instance.Save();

            LogTable.AddUser();
            
            if (onSyncSuccess != null) onSyncSuccess(profileChange);
        };

        if (syncToken["error"] == null)
        {
            try
            {
                string libraryUrl = (string)syncToken["data"]["library_url"];

                // Debug builds take the library from try_library_url instead of library_url.
                if (UnityEngine.Debug.isDebugBuild)
                {
                    libraryUrl = (string)syncToken["data"]["try_library_url"];
                }

                LibraryManager.instance.UpdateLibrary(libraryUrl, onUserDataLoadDone);
            }
            catch(System.Exception e)
            {
                UnityEngine.Debug.Log("OnSyncGet: library update error!");
                UnityEngine.Debug.Log(e);
                // A failed library update does not stop the sync: the user data is still loaded
                // and success is still reported.
                onUserDataLoadDone();
            }
        }
        else
        {
            UnityEngine.Debug.Log("OnSyncGet: Error != null");
            UnityEngine.Debug.Log(syncToken["error"]);
            SyncError();
        }
    }

    /// <summary>
    /// Keeps the game usable after a failed sync: the local save is reloaded, or fresh data is
    /// created when there is none, and it is saved before the fail callback runs.
    /// </summary>
    void SyncError()
    {
        if (UserData.HasLocalCopy())
            UserData.instance.LoadFromSave();
        else
            UserData.instance.Init();

        // log save cur user
        UserData.instance.Save();

        if (onSyncFail != null)
            onSyncFail();
    }
}

public class PlatformCurrent
{
    public static string GetName()
    {
        return GetCurrentPlatform().GetName();
    }

    public static string GetUserId()
    {
        return GetCurrentPlatform().GetUserId();
    }

    public static void SignIn(System.Action<bool> successCallback, System.Action failCallback)
    {
        GetCurrentPlatform().SignIn(successCallback, failCallback);
    }

    public static void GetMe()
    {
        GetCurrentPlatform().GetMe();
    }

    public static void GetFriends()
    {
        GetCurrentPlatform().GetFriends();
    }

    public static void Sync(System.Action<bool> successCallback, System.Action failCallback)
    {
        GetCurrentPlatform().Sync(successCallback, failCallback);
    }

    public static void LogOut()
    {
        GetCurrentPlatform().LogOut();
    }

    /// <summary>
    /// Maps the platform setting vk, fb or local to the matching singleton, and returns null for
    /// any other value.
    /// </summary>
    private static IPlatform GetCurrentPlatform()
    {
        IPlatform platform = null;

        var value = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);

        if(value == "vk") {
            platform = PlatformVK.instance;
        }
        else if(value == "fb") {
            platform = PlatformFacebook.instance;
        }
        else if(value == "local") {
            platform = PlatformLocal.instance;
        }

        return platform;
    }
}
