/*
 * Builds a picker of levels worth replaying. Start collects non-bonus levels whose best star count
 * is 1 or 2, one-star entries first, into a list of at most 15. LoadPillow then clones a template
 * button for each entry, sets its star and dot-number digit textures, and adds the clones to a
 * grid. Pressing a clone matches its name back to a level id and opens the level start window if
 * the user has lives, or the no-lives window otherwise. Either way, the picker then closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectLevelController : WindowController
{
    [SerializeField]
    protected GameObject closeBtn;

    [SerializeField]
    GameObject pillowPrefab;

    [SerializeField]
    UIGrid grid;


    [SerializeField]
    UITexture digit;

    [SerializeField]
    UITexture star_1;

    [SerializeField]
    UITexture star_2;

    [SerializeField]
    UITexture star_3;

    [SerializeField]
    public UILabel stars_enm;

    [SerializeField]
    public UILabel stars_full;


    /// <summary>
    /// Ordered level statistics to show, one-star levels before two-star ones.
    /// </summary>
    List<CompletedLevelStatisticsStruct> pillowsList;



    /// <summary>
    /// Level ids in pillow order; OnSelectLevel searches it by the pressed object's name.
    /// </summary>
    List<int> levels = new List<int>();

    /// <summary>
    /// Textures for the digits 0 to 9, indexed by the digit's value.
    /// </summary>
    Texture[] digitTexture = new Texture[10];

    protected override void Start()
    {
        base.Start();
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;
        stars_enm.text = UserData.instance.levelStatistics.GetTotalStarCount().ToString();
        // Places the second star label right after the first: its x is the first label's x plus
        // its width, at a fixed y of -108.
        stars_full.transform.localPosition = new Vector3(stars_enm.transform.localPosition.x + stars_enm.width, -108, 0);

        pillowsList = new List<CompletedLevelStatisticsStruct>();

        var stats_need_levels = new List<CompletedLevelStatisticsStruct>();

        int justone_counter = 1;

        foreach (var stats in UserData.instance.levelStatistics.dict.Values)
        {
            var levelLibItem = LevelLibrary.instance.GetItem(stats.level);
            // Zero-star, three-star and bonus levels are left out.
            if (stats.bestStarCount != 0 && stats.bestStarCount != 3 && !levelLibItem.isBonusType)
            {
                stats_need_levels.Add(stats);
            }
        }

        // The first pass (counter 1) takes one-star levels and the second (counter 2) takes
        // two-star levels; the counter reaching 3 ends the loop. The inner break fires once a 15th
        // entry is added, so 20 one-star levels give 15 entries and no two-star ones, while 3
        // one-star and 4 two-star levels give 7 entries.
        while (justone_counter != 3)
        {
            foreach (var stats in stats_need_levels)
            {
                if (stats.bestStarCount == justone_counter)
                {
                    pillowsList.Add(stats);
                }

                if (pillowsList.Count > 14)
                {

                    break;
                }
            }

            if (justone_counter != 3)
            { justone_counter++; }

            if (justone_counter == 3 || pillowsList.Count > 14)
            {
                break;
            }
        }

        LoadPillow();
        Open();

    }

    void LoadPillow()
    {
        for (int i = 0; i < 10; i++)
        {
            digitTexture[i] = Resources.Load<Texture>("Digits/dgt_color_" + i);
        }

        // Keeps the starting textures of star_3 and star_1. Each pillow first gets star_1's
        // texture on all three slots, then star_3's original texture on the first bestStarCount
        // slots, up to two.
        var emptyStar = star_3.mainTexture;

        Texture star = star_1.mainTexture;

        star_3.mainTexture = star;



        // The template is activated during cloning so the clones come out active, and it is
        // deactivated again afterwards.
        pillowPrefab.gameObject.SetActive(true);

        foreach (var statistics in pillowsList)
        {
            star_1.mainTexture = star;
            star_2.mainTexture = star;
            star_3.mainTexture = star;

            levels.Add(statistics.level);
            // A level id of 0 skips the star changes and keeps star_1's texture on all three
            // slots.
            if (statistics.level != 0)
            {
                if (statistics.bestStarCount >= 1)
                {
                    star_1.mainTexture = emptyStar;
                }

                if (statistics.bestStarCount >= 2)
                {
                    star_2.mainTexture = emptyStar;
                }
            }

            var level = LevelLibrary.instance.GetItem(statistics.level);
            // Unity appends (Clone) to instantiated copies, so the clone is named dotID(Clone),
            // which is what OnSelectLevel matches.
            pillowPrefab.name = level.dotID.ToString();
            var digitText = level.dotID.ToString();
            digit.name = digitText.Substring(0, 1);
            digit.mainTexture = digitTexture[System.Convert.ToInt32(digit.name)];
            // Shifts the first digit left by 6 per extra digit; for dotID 123 it sits at x -15,
            // and the two cloned digits land at 0 and 15.
            digit.transform.localPosition = new Vector3(-3 - (digitText.Length - 1) * 6, 24, 0);
            var pillow = (GameObject)Object.Instantiate(pillowPrefab);

            UIEventListener.Get(pillow).onPress += OnSelectLevel;
            pillow.transform.parent = this.transform.Find("Body");
            pillow.transform.localScale = this.transform.Find("Body").localScale;

            for (int i = 0; i < digitText.Length - 1; i++)
            {
                digit.name = digitText.Substring(i + 1, 1);
                // Each further digit is a copy of the template digit texture, parented to this
                // pillow and spaced 15 apart.
                var tex = (UITexture)Object.Instantiate(digit);
                tex.mainTexture = digitTexture[System.Convert.ToInt32(digit.name)];
                tex.transform.parent = pillow.transform;
                tex.transform.localPosition = digit.transform.localPosition + new Vector3((i + 1) * 15, 0, 0);
                tex.transform.localScale = pillow.transform.localScale;
            }

            grid.AddChild(pillow.transform);
        }

        pillowPrefab.gameObject.SetActive(false);
    }

    void Update()
    {
    }

    protected void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close();
        }
    }

    protected void OnSelectLevel(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            // Picks the first id whose dotID plus (Clone) equals the pressed object's name.
            var levelId = levels.Find(id => LevelLibrary.instance.GetItem(id).dotID + "(Clone)" == btn.name);

            if (UserData.instance.life.count > 0)
            {
                WindowsManager.instance.ShowStartLevel(LevelLibrary.instance.GetItem(levelId));
            }
            else
            {
                WindowsManager.instance.ShowNoLives();
                AudioManager.instance.Play("end_energy");
            }
            // The picker closes after either branch.
            Close();
        }
    }
}
