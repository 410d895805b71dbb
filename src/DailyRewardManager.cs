using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The gifts come in runs: a run starts on the day its first gift is awarded (FirstAwardDayTime) and
/// its day N falls N - 1 calendar days later, so a day the player misses is lost. Once the run has
/// gone past its last gift day, the next award starts a new run at day 1. LastAwardDay keeps the
/// visit day (DayVisited) of the last award, so one gift is given per day.
/// </summary>
public class DailyRewardManager : MonoBehaviour
{
	/// <summary>
	/// Today's gift day, 1 to the number of gift days.
	/// </summary>
	public int AwardGift
	{
		get
		{
			int day = (DateTime.Today - Manager.UserProfileManager.FirstAwardDayTime).Days + 1;
			return day > GiftDays ? 1 : day;
		}
	}

	/// <summary>
	/// True while today's gift has not been awarded.
	/// </summary>
	public bool HasDailyReward()
	{
		UserProfileManager profiles = Manager.UserProfileManager;
		return profiles.LastAwardDay < profiles.DayVisited;
	}

	/// <summary>
	/// Awards today's gift and shows the calendar with that day lit.
	/// </summary>
	public void ShowDailyRewardPopup()
	{
		Award();

		Localization loc = Localization.instance;
		Hashtable attributes = new Hashtable();
		attributes.Add("Title", loc.Get("txt_DailyRewardTitle"));
		attributes.Add("Message", loc.Get("txt_DailyRewardMsg"));
		attributes.Add("CloseButtonVisible", "True");

		Definition popupDef = new Definition(((int)PopupType.DailyReward).ToString());
		popupDef.AttributeMap = attributes;
		Manager.PopupManager.ShowPopup(null, popupDef);
	}

	/// <summary>
	/// Records the award and credits the day's Cookies (coins) and Gems; a negative price credits.
	/// </summary>
	void Award()
	{
		UserProfileManager profiles = Manager.UserProfileManager;
		int day = AwardGift;
		if (day == 1)
		{
			profiles.FirstAwardDayTime = DateTime.Today;
		}
		profiles.LastAwardDay = profiles.DayVisited;

		Definition gift = Manager.GiftConfig.GetDefinitionByInternalKey(day.ToString());
		Manager.UpgradeManager.Purchase(BuyUnit.Coins, -int.Parse(gift.GetAttributeValue("Cookies")));
		Manager.UpgradeManager.Purchase(BuyUnit.Gems, -int.Parse(gift.GetAttributeValue("Gems")));
	}

	/// <summary>
	/// The gift days are GiftConfiguration's definitions "1", "2", ... in a row.
	/// </summary>
	int GiftDays
	{
		get
		{
			int days = 0;
			while (Manager.GiftConfig.GetDefinitionByInternalKey((days + 1).ToString()) != null)
			{
				days++;
			}
			return days;
		}
	}
}
