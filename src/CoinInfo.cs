using UnityEngine;

/// <summary>
/// Shows the selected profile's gems and coins, rewriting both labels every frame.
/// </summary>
public class CoinInfo : MonoBehaviour {
	public UILabel GemText;
	public UILabel CoinText;
	private UserProfile userProfile;
	
	// Use this for initialization
	public void Start () {
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
	}
	
	// Update is called once per frame
	public void Update () {
		// Read again each frame: a switch of hero shows that hero's coins.
		userProfile = Manager.UserProfileManager.GetSelectedProfile();
		if(userProfile != null) {
			GemText.text = userProfile.Gems.ToString();
			CoinText.text = userProfile.Coins.ToString();
		}
	}
}
