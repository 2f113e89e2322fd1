/*
 * Holds one layout of the boost window: one orientation, either authorized or not. It exposes its
 * buttons and ask-panel parts to the controller. The controller fills it with boost info and then
 * either shows a friend's name and avatar or collapses it to the buy panel alone.
 */
using UnityEngine;

public class AskBoostWindowView : MonoBehaviour
{
    [SerializeField]
    UISprite boostIcon;
    [SerializeField]
    UILabel boostDescription;
    [SerializeField]
    UILabel boostPrice;
    [SerializeField]
    UILabel boostCount;
    [SerializeField]
    DownloadTexTop avatar;
    [SerializeField]
    UILabel friendName;
    [SerializeField]
    GameObject askContent;
    [SerializeField]
    GameObject buyContent;
    [SerializeField]
    GameObject closeBtn;
    [SerializeField]
    GameObject buyBtn;
    [SerializeField]
    GameObject askBtn;
    /// <summary>
    /// The local position the buy panel moves to when the ask panel is hidden; set in the
    /// inspector.
    /// </summary>
    [SerializeField]
    Vector3 centerPosition;

    public GameObject AskContent
    {
        get { return askContent; }
    }

    public UILabel FriendName
    {
        get { return friendName; }
    }

    public DownloadTexTop Avatar
    {
        get { return avatar; }
    }

    public GameObject CloseBtn
    {
        get { return closeBtn; }
    }

    public GameObject BuyBtn
    {
        get { return buyBtn; }
    }

    public GameObject AskBtn
    {
        get { return askBtn; }
    }

    public void LoadBoostInfo(BoostLibItem boost, string boostPrice, string boostCountText)
    {
        boostIcon.spriteName = boost.GetSpriteName();
        boostDescription.text = LocaleManager.instance.GetItem(boost.description);
        this.boostPrice.text = boostPrice;
        boostCount.text = boostCountText;
    }

    /// <summary>
    /// Hides the ask panel and moves the buy panel to centerPosition. Nothing in this class moves
    /// it back.
    /// </summary>
    public void CentrizeBuyContent()
    {
        askContent.SetActive(false);
        buyContent.transform.localPosition = centerPosition;
    }

    /// <summary>
    /// Runs the LabelTranslator font change if that component is present, then checks the name that
    /// was already set for unsupported symbols.
    /// </summary>
    public void SetupFriendNameLabel()
    {
        LabelTranslator labelTranslator = friendName.gameObject.GetComponent<LabelTranslator>();
        if (labelTranslator != null)
        {
            labelTranslator.FontChange();
        }

        friendName.CheckFriendsNameHasNotSupportedSymbols();
    }

    /// <summary>
    /// Sets the avatar URL before activating its object, so the object becomes active with the new
    /// URL already in place.
    /// </summary>
    public void TurnOnAvatar(string avatarUrl)
    {
        avatar.url = avatarUrl;
        avatar.gameObject.SetActive(true);
    }
}
