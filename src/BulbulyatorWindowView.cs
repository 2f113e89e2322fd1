/*
 * Holds one orientation's layout of the reward window: it exposes the four task buttons to the
 * controller and switches each between available, disabled and done. Each state sets both the
 * button's visual state and its collider, so a button that looks disabled also takes no clicks.
 * The goal label text is set from outside.
 */
using PFExtensions;
using UnityEngine;

public class BulbulyatorWindowView : MonoBehaviour
{
    [SerializeField]
    private GameObject authBtn;
    [SerializeField]
    private GameObject rateBtn;
    [SerializeField]
    private GameObject shareBtn;
    [SerializeField]
    private GameObject rewardBtn;
    [SerializeField]
    private UILabel goalLabel;

    public GameObject AuthBtn
    {
        get
        {
            return authBtn;
        }
    }

    public GameObject RateBtn
    {
        get
        {
            return rateBtn;
        }
    }

    public GameObject ShareBtn
    {
        get
        {
            return shareBtn;
        }
    }

    public GameObject RewardBtn
    {
        get
        {
            return rewardBtn;
        }
    }

    public void SetAuthAvailable(bool available)
    {
        SetTaskAvailable(authBtn, available);
    }

    public void SetRateAvailable(bool available)
    {
        SetTaskAvailable(rateBtn, available);
    }

    public void SetShareAvailable(bool available)
    {
        SetTaskAvailable(shareBtn, available);
    }

    public void SetRewardAvailable(bool available)
    {
        SetTaskAvailable(rewardBtn, available);
    }

    public void SetGoalLabel(string text)
    {
        goalLabel.text = text;
    }

    public void SetAuthDone()
    {
        SetTaskDone(authBtn);
    }

    public void SetRateDone()
    {
        SetTaskDone(rateBtn);
    }

    public void SetShareDone()
    {
        SetTaskDone(shareBtn);
    }

    private void SetTaskAvailable(GameObject taskButton, bool available)
    {
        // Unavailable maps to Disabled and available to Normal; the true argument applies the
        // state at once instead of tweening to it.
        UIButtonColor.State state = (!available) ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal;
        taskButton.GetComponent<UIButton>().SetState(state, true);
        taskButton.collider.enabled = available;
    }

    private void SetTaskDone(GameObject taskButton)
    {
        taskButton.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        // The done state needs the button's first child to contain an object named Tick, which is
        // shown; as with Disabled, the collider is switched off.
        taskButton.transform.GetChild(0).FindChild("Tick").gameObject.SetActive(true);
        taskButton.collider.enabled = false;
    }
}
