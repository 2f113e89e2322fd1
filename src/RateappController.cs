/*
 * Shows a rate-the-app prompt with selectable stars. Tapping a star takes the rating from that
 * star's object name, clears all gold stars and lights them one at a time. The rate button handles
 * a five-star rating by marking the rating done and opening the Android store page, and sends any
 * lower rating to the submit window. Close and Later record when the prompt was shown.
 */
using PFExtensions;
using UnityEngine;
using System.Collections.Generic;

public class RateAppController : WindowController
{
    [SerializeField]
    private GameObject closeBtn;
    [SerializeField]
    private GameObject nonBtn;
    [SerializeField]
    private GameObject laterBtn;
    [SerializeField]
    private GameObject rateAppBtn;
    [SerializeField]
    private List<GameObject> stars;
    [SerializeField]
    private rateSettings rateSetting;

    private int rateApp;

    [System.Serializable]
    private struct rateSettings
    {
        public string iOSAppLink;
        public string AndroidAppLink;
    }

    protected override void Start()
    {
        base.Start();
        // The "no" button is hidden, and the later and rate buttons are moved to sit side by side.
        showHider = true;
        nonBtn.SetActive(false);
        laterBtn.transform.localPosition = new Vector3(-140f, -160f);
        rateAppBtn.transform.localPosition = new Vector3(140f, -160f);
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        UIEventListener.Get(laterBtn).onPress += OnCloseClick;
        UIEventListener.Get(rateAppBtn).onPress += OnRateAppClick;
        foreach (GameObject star in stars)
        {
            UIEventListener.Get(star).onPress += OnStarClick;
        }
        Open();
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            UserData.instance.lastShowRateApp = PFExtension.GetTimestamp();
            Close();
        }
    }

    private void OnRateAppClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            // rateApp stays 0 until a star is tapped, so pressing rate without choosing a star
            // also opens the submit window.
            if (rateApp == 5)
            {
                Close();
                UserData.instance.showRateApp = false;
                UserData.instance.appRateDone = true;
                UserData.instance.Save();
                Application.OpenURL("market://details?id=" + rateSetting.AndroidAppLink);
            }
            else
            {
                WindowsManager.instance.ShowSubmit();
            }
        }
    }

    private void OnStarClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].transform.FindChild("empty_star").FindChild("gold_star").gameObject.SetActive(false);
                stars[i].transform.FindChild("empty_star").FindChild("gold_star").GetComponent<TweenScale>().enabled = false;
            }
            // The star's object name must be an integer string: a star named 3 sets rateApp to 3
            // and lights the first three stars.
            rateApp = System.Convert.ToInt32(btn.name);
            AnimStar();
        }
    }

    private void AnimStar(int star = 0)
    {
        // Each step lights the star at index star and schedules the next step 0.2 seconds later,
        // so a rating of 4 lights indices 0 to 3 over about 0.6 seconds.
        if (star < rateApp)
        {
            stars[star].transform.FindChild("empty_star").FindChild("gold_star").gameObject.SetActive(true);
            stars[star].transform.FindChild("empty_star").FindChild("gold_star").GetComponent<TweenScale>().enabled = true;
            star++;
            // The value is copied into a local so the delayed lambda captures this step's next
            // index.
            var stardLocal = star;
            this.Invoke(0.2f, () => AnimStar(stardLocal));
        }
    }
}
