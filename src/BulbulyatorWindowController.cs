/*
 * Runs a reward window where the player finishes social tasks (signing in with Facebook, rating
 * the app and inviting a friend) and then collects the drops of goal library item 1. Start shows a
 * loading indicator, gives both orientation views the same goal label and click handlers, then
 * CheckAuth leads into CheckTick. CheckTick marks finished tasks, sets whether the reward can be
 * taken, opens the window and hides the loading indicator. Task state lives in UserData flags and
 * the isSynchronized setting, which each check reads again. Closing refreshes the map's counter
 * and runs the callback if one is set.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PFExtensions;
using TALTETRA;
using UnityEngine;

public class BulbulyatorWindowController : PanelWindowController
{
    private const string bt02downState = "btn_02_down";
    private const string bt03downState = "btn_03_down";

    [SerializeField]
    private GameObject closeBtn;
    [SerializeField]
    private GameObject notificationBtn;
    [SerializeField]
    private GameObject catPlace;
    [SerializeField]
    private GameObject tutorialCat;
    [SerializeField]
    private GameObject cloud;
    [SerializeField]
    private UIWidget progressBarForeground;
    /// <summary>
    /// Serialized store ids; the rate handler reads only the Android id, appending it to the store
    /// page address it opens.
    /// </summary>
    [SerializeField]
    private rateSettings rateSetting;

    private BulbulyatorWindowView portraitView;
    private BulbulyatorWindowView landscapeView;
    /// <summary>
    /// One-slot recipient list for the app request; OnFilterGet overwrites slot 0 with one randomly
    /// chosen friend on each share.
    /// </summary>
    private string[] pids = new string[1];
    /// <summary>
    /// Goal library entry 1, whose drops supply both the plus label and the reward granted in
    /// OnRewardClick.
    /// </summary>
    private GoalLibItem libItem;
    /// <summary>
    /// Looked up by name once in Start, so the reward and close paths can reach the MapUI component
    /// on it.
    /// </summary>
    private GameObject uiRootGameObject;
    private System.Action callback;

    [System.Serializable]
    private struct rateSettings
    {
        public string iOSAppLink;
        public string AndroidAppLink;
    }

    protected override void Start()
    {
        base.Start();
        // The loading indicator stays up until CheckTick runs, and every path through CheckAuth
        // ends there.
        WindowsManager.instance.ShowLoading();
        uiRootGameObject = GameObject.Find("UI Root");
        libItem = GoalLibrary.instance.GetItem(1);
        portraitView = uiPortrait.GetComponent<BulbulyatorWindowView>();
        landscapeView = uiLandscape.GetComponent<BulbulyatorWindowView>();
        // Shows the goal's second currency count with a plus sign; a count of 10 gives "+10".
        string r = "+" + libItem.drops.GetCurrency2Count().ToString();
        portraitView.SetGoalLabel(r);
        landscapeView.SetGoalLabel(r);
        // Both orientation views get the same handlers, so each task works whichever layout is on
        // screen.
        UIEventListener.Get(closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(portraitView.AuthBtn).onClick += OnAuthClick;
        UIEventListener.Get(landscapeView.AuthBtn).onClick += OnAuthClick;
        UIEventListener.Get(portraitView.RateBtn).onClick += OnRateClick;
        UIEventListener.Get(landscapeView.RateBtn).onClick += OnRateClick;
        UIEventListener.Get(portraitView.ShareBtn).onClick += OnShareClick;
        UIEventListener.Get(landscapeView.ShareBtn).onClick += OnShareClick;
        UIEventListener.Get(portraitView.RewardBtn).onClick += OnRewardClick;
        UIEventListener.Get(landscapeView.RewardBtn).onClick += OnRewardClick;
        // Runs before CheckAuth, whose CheckTick may then add the done tick to the share button.
        CheckShareFriendsDone();
        CheckAuth();
    }

    protected override void OnOrientationChanged()
    {
        // Changes that come before the window has opened are dropped, so the base class's
        // fade-and-replay coroutine runs only once the window is open.
        if (!isOpened)
        {
            return;
        }
        base.OnOrientationChanged();
    }

    private void CheckShareFriendsDone()
    {
        // Sharing is offered only to a synchronized player who has not shared yet; otherwise the
        // button is disabled and its collider turned off.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true" && !UserData.instance.shareFriendsDone)
        {
            portraitView.SetShareAvailable(true);
            landscapeView.SetShareAvailable(true);
            return;
        }
        portraitView.SetShareAvailable(false);
        landscapeView.SetShareAvailable(false);
    }

    private void CheckAuth()
    {
        // Both branches end in CheckTick, because CheckGroupLike just forwards to it.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
        {
            CheckGroupLike();
        }
        else
        {
            CheckTick();
        }
    }

    private void CheckTick()
    {
        // The auth task counts as done only when the setting is the exact string "true"; any other
        // value leaves the button as it was.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true")
        {
            portraitView.SetAuthDone();
            landscapeView.SetAuthDone();
        }
        if (UserData.instance.shareFriendsDone)
        {
            portraitView.SetShareDone();
            landscapeView.SetShareDone();
        }
        if (UserData.instance.appRateDone)
        {
            portraitView.SetRateDone();
            landscapeView.SetRateDone();
        }
        // AvailableReward also opens the window if it is not yet open; only then are the tweens
        // restarted and the panel made fully visible.
        AvailableReward();
        WindowsManager.instance.HideLoading();
        System.Array.ForEach(base.animatorsList, f => f.Restart());
        base.changebaleObjectsPanel.alpha = 1f;
    }

    private void AvailableReward()
    {
        // The reward unlocks only when all three conditions hold: synchronized, app rated and
        // friends shared; the group-like flag plays no part here.
        if (SettingsManager.GetSettingValue(SettingsManager.SETTINGS.isSynchronized) == "true" && UserData.instance.appRateDone && UserData.instance.shareFriendsDone)
        {
            portraitView.SetRewardAvailable(true);
            landscapeView.SetRewardAvailable(true);
        }
        else
        {
            portraitView.SetRewardAvailable(false);
            landscapeView.SetRewardAvailable(false);
        }
        // Opening after the views are filled means the window first appears with its final button
        // states.
        if (!isOpened)
        {
            Open();
        }
    }

    private void OnCloseClick(GameObject btn)
    {
        AnimateForExit();
    }

    private void OnAuthClick(GameObject btn)
    {
        // The authorizer gets the clicked button and a delegate that switches to the map scene.
        FacebookAuthorizer facebookAuthorizer = new FacebookAuthorizer(btn, delegate
        {
            GlobalSceneManager.instance.ShowMap();
        });
        facebookAuthorizer.Authorize();
    }

    private void OnRateClick(GameObject btn)
    {
        // The flags are set and saved on the click alone, before the store page opens; nothing
        // checks whether a rating was actually left.
        Close();
        UserData.instance.appRateDone = true;
        UserData.instance.showRateApp = false;
        UserData.instance.Save();
        Application.OpenURL("market://details?id=" + rateSetting.AndroidAppLink);
    }

    private void OnLikeClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close();
            Debug.Log("Like FB group");
            Application.OpenURL("https://www.facebook.com/examplegamepage");
            Debug.Log("Group like successful");
            UserData.instance.likeGroupDone = true;
            UserData.instance.Save();
        }
    }

    private void CheckGroupLike()
    {
        CheckTick();
    }

    private void GetAppIDCallback(FBResult result)
    {
        // Reads the page id from the reply's id field, initialises the Facebook SDK if needed,
        // then asks whether the player likes that page and hands the reply to GroupLikeCallback.
        JObject jObject = JObject.Parse(result.Text);
        string fanPage_id = (string)jObject["id"];
        if (!PlatformFacebook.isInit)
        {
            FB.Init(delegate
            {
                PlatformFacebook.isInit = true;
                FB.API("/me/likes/" + fanPage_id, Facebook.HttpMethod.GET, GroupLikeCallback);
            });
        }
        else
        {
            FB.API("/me/likes/" + fanPage_id, Facebook.HttpMethod.GET, GroupLikeCallback);
        }
    }

    private void GroupLikeCallback(FBResult result)
    {
        Debug.Log("FBResult LIKES: " + result.Text);
        JObject jObject = JObject.Parse(result.Text);
        // An empty data array means the page is not liked; any entry counts as a like and is
        // saved.
        if (!jObject["data"].HasValues)
        {
            Debug.Log("Group not like");
        }
        else
        {
            Debug.Log("Group like successful");
            UserData.instance.likeGroupDone = true;
            UserData.instance.Save();
        }
        // Whatever the answer, CheckTick refreshes the task marks.
        CheckTick();
    }
    private void OnShareClick(GameObject btn)
    {
        // Virality item 97 supplies the wall post text; if it is missing, no post is made but the
        // friend lookup below still runs.
        ViralityLibItem itemToFriend = ViralityLibrary.instance.GetItem(97);
        if (itemToFriend != null)
        {
            JObject jObject = new JObject();
            jObject.Add("og:title", LocaleManager.instance.GetItem(itemToFriend.wallTitle));
            jObject.Add("og:image", itemToFriend.wallPicture);
            // The {friend.name} placeholder in the localized text is filled with the player's own
            // first name.
            jObject.Add("og:description", LocaleManager.instance.GetItem(itemToFriend.viralityText).Replace("{friend.name}", UserData.instance.firstName));
            jObject.Add("og:url", "https://apps.facebook.com/exampleapp");
            WallPost("friend", "me/exampleapp:tell", jObject.ToString());
        }
        // Asks for invitable friends with ids, names and 50x50 pictures; OnFilterGet picks one of
        // them to invite.
        FB.API("/me/invitable_friends?fields=id,first_name,last_name,picture.height(50).width(50)", Facebook.HttpMethod.GET, OnFilterGet);
    }

    private void WallPost(string nameObj, string query, string data)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        // Marks the post as explicitly shared and attaches the object JSON under the key nameObj,
        // such as "friend".
        dictionary["fb:explicitly_shared"] = "true";
        dictionary[nameObj] = data;
        JObject jObject = new JObject();
        jObject.Add("value", "EVERYONE");
        // The form fields are a string dictionary, so the privacy object is sent as serialized
        // JSON text.
        dictionary["privacy"] = jObject.ToString();
        Debug.Log(nameObj + "   " + query);
        // Posted with no callback, so the outcome of the wall post is never observed.
        FB.API(query, Facebook.HttpMethod.POST, null, dictionary);
    }

    private void OnFilterGet(FBResult result)
    {
        // A null result, an error or empty text ends the share flow here, with the window still
        // open and the share flag unchanged.
        if (result == null || result.Error != null || result.Text == string.Empty)
        {
            return;
        }
        JToken jToken = JToken.Parse(result.Text);
        List<string> friendIds = new List<string>();
        Debug.Log(jToken);
        foreach (JToken item in jToken["data"])
        {
            friendIds.Add(item["id"].ToString());
        }
        // With no invitable friends nothing is sent and the window stays open.
        if (friendIds.Count == 0)
        {
            return;
        }
        // The integer overload of Random.Range excludes the upper bound, so with 3 friends the
        // index is 0, 1 or 2.
        int index = Random.Range(0, friendIds.Count);
        pids[0] = friendIds[index];
        // The SDK is initialised on demand; both branches send the same localized come-play
        // request to the one chosen friend.
        if (!PlatformFacebook.isInit)
        {
            FB.Init(delegate
            {
                PlatformFacebook.isInit = true;
                FB.AppRequest(LocaleManager.instance.GetItem("come-play"), pids, null, null, null, string.Empty, string.Empty, ShareCallback);
            });
        }
        else
        {
            FB.AppRequest(LocaleManager.instance.GetItem("come-play"), pids, null, null, null, string.Empty, string.Empty, ShareCallback);
        }
    }

    private void ShareCallback(FBResult result)
    {
        // Empty text counts as no reply; the share task is marked done only when the parsed reply
        // has a request field.
        JToken jToken = string.IsNullOrEmpty(result.Text) ? null : JToken.Parse(result.Text);
        if (jToken != null && jToken["request"] != null)
        {
            UserData.instance.shareFriendsDone = true;
            UserData.instance.Save();
        }
        // The window closes whether or not a request was sent.
        Close();
    }
    private void OnRewardClick(GameObject btn)
    {
        // Turns off the offer, grants the goal drops and saves before the map is asked to refresh
        // its indicator.
        UserData.instance.bulbulyatorActive = false;
        UserData.instance.ApplyDrops(libItem.drops);
        UserData.instance.Save();
        if (GlobalSceneManager.instance.IsMapScene())
        {
            MapUI mapUI = uiRootGameObject.GetComponent<MapUI>();
            if (mapUI != null)
            {
                mapUI.CheckBulbylator();
            }
        }
        string platform = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.platform);
        string id = SettingsManager.GetSettingValue(SettingsManager.SETTINGS.id);
        // Asks RequestSync to synchronize the player using the stored platform and id settings.
        RequestSync.Default(platform, id, null, true);
        Close();
        // The alert replaces {count} with the money amount of the first drop, taken from
        // GetRewardCount.
        WindowsManager.instance.ShowInfo(LocaleManager.instance.GetItem("reward-alert-title"), LocaleManager.instance.GetItem("get-free-bows", "{count}", GetRewardCount(libItem.drops)));
    }

    private int GetRewardCount(Drops drops)
    {
        // Only the first drop is read: a MoneyDropItem gives its count, while a null or empty list
        // or any other first type gives 0.
        int result = 0;
        if (drops.items != null)
        {
            if (drops.items.Count > 0)
            {
                BaseDropItem baseDropItem = drops.items[0];
                if (baseDropItem is MoneyDropItem)
                {
                    MoneyDropItem moneyDropItem = baseDropItem as MoneyDropItem;
                    result = moneyDropItem.count;
                }
            }
        }
        return result;
    }

    protected override void OnClosed()
    {
        // On the map scene the map's counter is refreshed before the callback and the base close
        // run.
        if (GlobalSceneManager.instance.IsMapScene())
        {
            MapUI mapUI = uiRootGameObject.GetComponent<MapUI>();
            if (mapUI != null)
            {
                mapUI.UpdateBulbulyatorCounter();
            }
        }
        if (callback != null)
        {
            callback();
        }
        base.OnClosed();
    }
}
