/*
 * Drives a prompt to bring back a friend. Start shows the loading overlay, then LoadFriend asks
 * the virality service for one id under the RETANTION filter and fetches that user's name and
 * picture from the Facebook Graph API. When both succeed, the text, avatars and reward preview are
 * filled in and the window opens; any other outcome hides the overlay and closes it. Pressing send
 * issues a Facebook app request to that one friend. A reply carrying a request key credits money,
 * records the request in user data, marks the friend in the filter and closes the window.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ReturnFriendWindowController : WindowController
{
    [SerializeField]
    GameObject closeBtn;

    [SerializeField]
    GameObject sendBtn;

    [SerializeField]
    UILabel text;

    [SerializeField]
    DownloadTexture friendAvatar;

    [SerializeField]
    DownloadTexture myAvatar;

    [SerializeField]
    UISprite friendReward;

    [SerializeField]
    UILabel myRewardCount;

    /// <summary>
    /// Filled only by a successful filter lookup in LoadFriend; OnSendClick sends its request to
    /// this id.
    /// </summary>
    private string friendId;

    protected override void Start()
    {
        // Shown before base.Start and hidden on every path where LoadFriend finishes, whether it
        // opens or closes the window.
        WindowsManager.instance.ShowLoading();

        base.Start();
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(sendBtn).onPress += OnSendClick;
        // The window is not opened here; Open waits for both asynchronous replies in LoadFriend.
        LoadFriend();
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close();
        }
    }

    private void OnSendClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            // LoadFriend reads the same virality entry type to pick the reward icon shown to the
            // user.
            var type = 19;
            var lib = ViralityLibrary.instance.GetByType(type);
            var wallMessage = lib.wallMessage;
            FB.AppRequest(wallMessage,
                          to: new[] { friendId },
                          callback: result =>
                              {
                                  // An empty reply text ends the callback with no reward and
                                  // leaves the window open.
                                  if (string.IsNullOrEmpty(result.Text))
                                      return;
                                  var reply = JToken.Parse(result.Text);
                                  // Only a reply containing a request key counts as sent;
                                  // otherwise nothing is granted and the window stays open.
                                  if (reply["request"] != null)
                                  {
                                      // The amount credited is the same Controls value that
                                      // LoadFriend showed as the reward count.
                                      var rewardAmount = Controls.instance.window_return_friend_reward_count;

                                      var rewardCurrency = CurrencyLibrary.instance.GetItem(CurrencyType.MONEY);
                                      UserData.instance.money.AddCount(rewardCurrency.name, rewardAmount);                                  

                                      // Stores the server timestamp as the last request time and
                                      // bumps the request count; Save then persists these together
                                      // with the new money total.
                                      UserData.instance.secondaryPanel_lastRequest = PFExtensions.PFExtension.TimestampToDateTime(UserData.instance.serverTimestamp);
                                      UserData.instance.secondaryPanel_requestCount++;

                                      UserData.instance.Save();
                                      // Reports this friend under the same filter that LoadFriend
                                      // queried, with no callback.
                                      TALTETRA.RequestVirality.SetFilter(TALTETRA.FilterType.RETANTION, friendId, null);

                                      Close();
                                  }
                              }
                          );
        }
    }

    private void LoadFriend()
    {
        TALTETRA.RequestVirality.GetFilter(TALTETRA.FilterType.RETANTION, 1, (status, reply) =>
                                                                            {
                                                                                // The reply is parsed before the status check; a
                                                                                // missing data key yields a null array, which the
                                                                                // condition below treats like a failed lookup.
                                                                                var json = JToken.Parse(reply);
                                                                                var response = json["response"];
                                                                                var data = (JArray)response["data"];
                                                                                
                                                                                if (status == TALTETRA.Request.ResponseStatus.SUCCESS && data != null && data.Count > 0)
                                                                                {
                                                                                    // Only the first returned id is used, matching the
                                                                                    // request for a single entry.
                                                                                    friendId = data[0].ToString();
                                                                                    // The Graph call asks for just the id, name and
                                                                                    // picture of this user.
                                                                                    FB.API("/" + friendId + "?fields=id,name,picture", Facebook.HttpMethod.GET, result =>
                                                                                    {
                                                                                        var friend = JToken.Parse(result.Text);
                                                                                        // A result without a name hides the loading overlay
                                                                                        // and closes the window instead of opening it.
                                                                                        if (friend["name"] != null)
                                                                                        {
                                                                                            Debug.Log(friend["name"]);
                                                                                            Debug.Log(friend["picture"]["data"]["url"]);
                                                                                            var answer = LocaleManager.instance.GetItem("window-return-friend-text");
                                                                                            // Substitutes the friend's name for every {name}
                                                                                            // placeholder in the localized template.
                                                                                            answer = answer.Replace("{name}", friend["name"].ToString());
                                                                                            text.text = answer;
                                                                                            friendAvatar.url = friend["picture"]["data"]["url"].ToString();
                                                                                            friendAvatar.enabled = true;
                                                                                            myAvatar.url = UserData.instance.avatar;
                                                                                            myAvatar.enabled = true;
                                                                                            var type = 19;
                                                                                            var lib = ViralityLibrary.instance.GetByType(type);
                                                                                            friendReward.spriteName = lib.drops.GetIcon();
                                                                                            // Shows the reward as the count followed by x, e.g.
                                                                                            // 5x for a value of 5.
                                                                                            myRewardCount.text = Controls.instance.window_return_friend_reward_count +
                                                                                                                "x";
                                                                                            WindowsManager.instance.HideLoading();
                                                                                            // Open runs only after every label, avatar and
                                                                                            // reward field has been set.
                                                                                            Open();
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            WindowsManager.instance.HideLoading();
                                                                                            Close();
                                                                                        }
                                                                                    });
                                                                                }
                                                                                else
                                                                                {
                                                                                    WindowsManager.instance.HideLoading();
                                                                                    Close();
                                                                                }
                                                                            });
    }
}
