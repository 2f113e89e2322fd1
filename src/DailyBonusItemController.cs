/*
 * Fills one day's tile in the daily bonus strip from DailyBonusLibrary with a day title, an icon
 * chosen by the kind of drop, and a count. Second currency wins over boosts for both the icon and
 * the count. The tile whose day equals the player's current bonus grade is restyled as today.
 */
using System.Collections.Generic;
using UnityEngine;
public class DailyBonusItemController : MonoBehaviour
{
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel dayTitle;
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UISprite background;
    [SerializeField]
    private UILabel countTitle;
    private int day;

    public void SetAllDataByDay(int day)
    {
        DailyBonusLibItem itemByDay = DailyBonusLibrary.instance.GetItemByDay(day);
        string spriteName = GetSpriteName(itemByDay);
        SetTitle(day);
        SetSprite(spriteName);
        // For a currency day the count is the currency amount; otherwise it is the number of boost
        // entries, not their summed quantities, so two boost entries of 3 each show "x2".
        int currency2Count = DailyBonusLibrary.instance.GetItemByDay(day).drops.GetCurrency2Count();
        if (currency2Count > 0)
        {
            SetCount(currency2Count);
        }
        else
        {
            int count = itemByDay.drops.GetBoostItems().Count;
            SetCount(count);
        }
        if (day == UserData.instance.dailyBonusGrade)
        {
            SetToday();
        }
    }

    private string GetSpriteName(DailyBonusLibItem data)
    {
        Drops drops = data.drops;
        if (drops.GetCurrency2Count() > 0)
        {
            return "ico_bank_86x86";
        }
        // Only the first boost sets the icon; an id outside these seven cases, or a day with
        // neither currency nor boosts, gives an empty sprite name.
        if (drops.GetBoostItems().Count > 0)
        {
            List<BoostDropItem> boostItems = drops.GetBoostItems();
            BoostLibItem item = BoostLibrary.instance.GetItem(boostItems[0].libItem);
            switch (item.id)
            {
                case BoostLibrary.ID_WHIP:
                    return "item_04_256x256";
                case BoostLibrary.ID_IN_GAME_ADDITIONAL_TURNS:
                    return "item_07_256x256";
                case BoostLibrary.ID_GENERATE_COIN:
                    return "item_09_256x256";
                case BoostLibrary.ID_GENERATE_CLEW:
                    return "item_08_256x256";
                case BoostLibrary.ID_GENERATE_COLOR_BOMB:
                    return "item_03_256x256";
                case BoostLibrary.ID_PRESTART_ADD_TIME_BOOST:
                    return "item_06_256x256";
                case BoostLibrary.ID_FREEZE_TIME:
                    return "item_10_256x256";
            }
        }
        return string.Empty;
    }

    private void SetTitle(int day)
    {
        // The day number is appended straight after the localized prefix, and it is kept for
        // SetToday to check.
        title.text = LocaleManager.instance.GetItem("window-daily-bonus-day") + day;
        this.day = day;
    }

    private void SetSprite(string sprite)
    {
        icon.spriteName = sprite;
    }

    private void SetCount(int count)
    {
        countTitle.text = "x" + count;
    }

    private void SetToday()
    {
        title.text = string.Empty;
        dayTitle.text = LocaleManager.instance.GetItem("window-daily-bonus-today");
        // Day 5 keeps its own background; every other day switches to the highlight sprite at
        // height 180.
        if (day != 5)
        {
            background.spriteName = "daily_03";
            background.height = 180;
        }
    }

    private void SetTomorrow()
    {
        title.text = string.Empty;
        dayTitle.text = LocaleManager.instance.GetItem("window-daily-bonus-tomorrow");
    }
}
