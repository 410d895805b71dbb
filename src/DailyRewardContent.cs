/*
 * Fills one day cell of a daily reward calendar from a gift definition: it writes the localized
 * day label, shows the cookie and gem amounts only when present and non-zero, greys the sprites
 * when the day is not highlighted and toggles the glow. When either reward is hidden, it moves the
 * shown cookie pair, or else the gem pair, to the cell centre.
 */
using UnityEngine;

public class DailyRewardContent : MonoBehaviour 
{
	#region Constants
	public const string KEY_IMAGE_AWARD = "daily_bar_5";
	public const string KEY_IMAGE_AWARD_HIGHLIGHT = "daily_bar_5_glow";
	
	private const float DRAW_REWARD_Y = -60.0f;
	private const float DRAW_REWARD_COOKIE = -10.0f;
	private const float DRAW_REWARD_GEMS = -120.0f;
	#endregion
	#region Private Variables
	[SerializeField]
	private UISprite awardImage;
	[SerializeField]
	private UISprite awardGlowImage;
	[SerializeField]
	private UISprite cookiesImage;
	[SerializeField]
	private UISprite gemsImage;
	[SerializeField]
	private UILabel awardGems;	// gem amount label
	[SerializeField]
	private UILabel awardCookies;	// cookie amount label
	[SerializeField]
	private UILabel awardDay;	// day label

	#endregion
	#region MonoBehaviour functions

	#endregion
	#region Utility
	/// <summary>
	/// Initialize the item.
	/// </summary>
	/// <param name="giftDef">Item definition.</param>
	/// <param name="highLight">Whether this day is highlighted.</param>
	public void SetupContent( Definition giftDef, bool highLight ) 
	{
		// Set when either reward is hidden; if both are hidden, the gem pair is still moved.
		bool isOnlyOneItem = false;
		
		Localization loc = Localization.instance;
		
		// The definition's Key fills the format slot of the localized day text.
		awardDay.text = string.Format(loc.Get("txt_Day"), giftDef.Key);
				
		
		if( cookiesImage != null && awardCookies != null )
		{
			// A missing key or "0" hides the reward, and a non-numeric value makes int.Parse
			// throw. Example: Cookies "0" and Gems "5" hide the cookies, so the gem sprite moves
			// to zero and its label to (45, -28.5).
			if( giftDef.AttributeMap.ContainsKey("Cookies") && int.Parse( giftDef.GetAttributeValue("Cookies") ) != 0 ) 
			{
				cookiesImage.enabled = true;
				awardCookies.enabled = true;
				awardCookies.text = "X " + (string)giftDef.AttributeMap["Cookies"];
			}
			else
			{
				isOnlyOneItem = true;
				cookiesImage.enabled = false;
				awardCookies.enabled = false;
			}
			
			if( !highLight )
			{
				// Halving RGB with full alpha greys the sprite.
				awardImage.color = new Color(0.5f, 0.5f, 0.5f, 1);	
				cookiesImage.color = new Color(0.5f, 0.5f, 0.5f, 1);	
			}
		}
		
		if( gemsImage != null && awardGems != null )
		{
			if( giftDef.AttributeMap.ContainsKey("Gems") && int.Parse( giftDef.GetAttributeValue("Gems") ) != 0 ) 
			{
				gemsImage.enabled = true;
				awardGems.enabled = true;
				awardGems.text = "X " + (string)giftDef.AttributeMap["Gems"];
			}
			else
			{
				isOnlyOneItem = true;
				gemsImage.enabled = false;
				awardGems.enabled = false;
			}
			
			if( !highLight )
			{
				awardImage.color = new Color(0.5f, 0.5f, 0.5f, 1);	
				gemsImage.color = new Color(0.5f, 0.5f, 0.5f, 1);
			}
		}
		
		awardGlowImage.enabled = highLight;
		
		if( isOnlyOneItem )
		{
			if( cookiesImage != null && cookiesImage.enabled )
			{
				cookiesImage.cachedTransform.localPosition = Vector3.zero;
				awardCookies.cachedTransform.localPosition = new Vector3(45, -28.5f, 0);
			}
			else if(gemsImage != null)
			{
				gemsImage.cachedTransform.localPosition = Vector3.zero;
				awardGems.cachedTransform.localPosition = new Vector3(45, -28.5f, 0);
			}
		}
	}
	#endregion
}
