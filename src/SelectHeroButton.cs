/*
 * On click, shows the profile for the hero at summonIndex in the linked panel; GlowImage exposes
 * the serialized glow sprite.
 */
using UnityEngine;

public class SelectHeroButton : MonoBehaviour
{
	public int summonIndex;
	public UserProfilePanel userProfilePanel;
	[SerializeField]
	private UISprite glow;

    public UISprite GlowImage
    {
        get { return glow; }
        set { glow = value; }
    }
	
	public void Start()
    {
    }

    public void OnClick()
    {
		userProfilePanel.SetupUserProfile(summonIndex);
	}
}
