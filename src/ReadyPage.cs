/*
 * Runs the pre-match ready screen: Show switches its sprites and info panels on or off and lights
 * the player's hero sprite and, when the enemy is known, the enemy's. When the enemy is not known
 * it shows a black silhouette with waiting text and starts a 60-second iTween countdown.
 * UpdateCountDown stops that countdown once this client hosts or the host is in the lobby. If the
 * countdown runs out, CompleteCountDown switches the match to fake PVP with a generated enemy and
 * calls ShowLobby(false) on the lobby. OnGUI2 draws both profiles as red debug labels.
 */
using UnityEngine;

public class ReadyPage : MonoBehaviour {
	
	#region Editor
	/// <summary>
	/// Receives ShowLobby(false) when the countdown completes.
	/// </summary>
	[SerializeField] private Lobby lobby;	
	[SerializeField] private LobbyBackButton backButton;

	[SerializeField] private GameObject readyBg;
	/// <summary>
	/// Indexed by hero number minus one; enemyCharList must be at least as long as this array,
	/// because Show walks both with the same index.
	/// </summary>
	[SerializeField] private tk2dSprite[] playerCharList;
	[SerializeField] private tk2dSprite[] enemyCharList;
	
	[SerializeField] private PVPInfo playerInfo;
	[SerializeField] private PVPInfo enemyInfo;

	[SerializeField] private UISprite waitingBG;
	[SerializeField] private UILabel waitingText;

	[SerializeField] private UILabel countDownMessage;

	[SerializeField] private tk2dSprite vsThunderSprite;	
	[SerializeField] private tk2dSprite vsSprite;
	[SerializeField] private tk2dStaticSpriteBatcher fireBG;	

	[SerializeField] private TweenAlpha waitingTextTweenAlpha;
	[SerializeField] private tk2dAnimatedSprite[] fireSprite;
	#endregion Editor
	
	#region Property
	public PVPInfo EnemyInfo {
        get {return enemyInfo;} 
        set {enemyInfo = value;}
    }

	public PVPInfo PlayerInfo {
        get {return playerInfo;} 
        set {playerInfo = value;}
    }
	#endregion Property
	
	#region Variables
	/// <summary>
	/// Countdown length in seconds and the first value displayed.
	/// </summary>
	private const float COUNT_DOWN_LIMIT = 60;
	/// <summary>
	/// Value from the previous Show call, used to start the countdown only on a hidden-to-shown
	/// change.
	/// </summary>
	private bool visible;
	#endregion Variables
	
	 /// <summary>
    /// Show the Ready Page.
    /// </summary>
    /// <param name="isVisible">
    /// A <see cref="System.Boolean"/>
    /// </param>
    public void Show(bool isVisible) {
		// readyBg is the only reference checked for null; the others must be assigned in the
		// inspector.
		if (readyBg != null) {
			readyBg.renderer.enabled = isVisible;
			readyBg.collider.enabled = isVisible;
		}
		
		// Every hero sprite is hidden first, so only the ones chosen below end up visible.
		for (int i = 0; i < playerCharList.Length; i++) {
			playerCharList[i].gameObject.renderer.enabled = false;
			enemyCharList[i].gameObject.renderer.enabled = false;
		}
		for (int j = 0; j < fireSprite.Length; j++) {
			fireSprite[j].gameObject.active = isVisible;
		}
		
		vsThunderSprite.gameObject.renderer.enabled = isVisible;
		vsSprite.gameObject.renderer.enabled = isVisible;
		fireBG.gameObject.active = isVisible;
		
		playerInfo.gameObject.SetActiveRecursively(isVisible);
		enemyInfo.gameObject.SetActiveRecursively(isVisible);
		
		if (isVisible) {
			PVPProfile profile = Manager.UserProfileManager.PvpProfile;
			// The characters after the first four are parsed as a 1-based number, so a key ending
			// in "3" selects index 2; a non-numeric suffix throws FormatException.
			int heroIndex = int.Parse(profile.HeroKey.Substring(4)) - 1;
			playerCharList[heroIndex].gameObject.renderer.enabled = true;
			
			// The enemy counts as known in fake PVP mode, when this client is host, or when the
			// host is in the lobby.
			if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.FakePVP 
				|| Manager.PhotonNetworkManager.IsHost() || Manager.NetworkEventManager.HostInLobby) {
				PVPProfile enemy = Manager.UserProfileManager.EnemyProfile;
				heroIndex = int.Parse(enemy.HeroKey.Substring(4)) - 1;
				
				enemyCharList[heroIndex].gameObject.renderer.enabled = true;
				enemyCharList[heroIndex].color = Color.white;
				enemyInfo.gameObject.SetActiveRecursively(true);
				enemyInfo.RefreshInfo();
				waitingBG.enabled = false;
				waitingText.enabled = false;
				countDownMessage.enabled = false;
			} else {
				// heroIndex still holds the player's index here, so the placeholder silhouette
				// mirrors the player's hero.
				enemyCharList[heroIndex].gameObject.renderer.enabled = true;
		        enemyCharList[heroIndex].color = Color.black;
				enemyInfo.gameObject.SetActiveRecursively(false);
				waitingBG.enabled = true;
				waitingText.enabled = true;
			}
			
			// The sound and the countdown start only on a hidden-to-shown change, so repeated
			// Show(true) calls do not stack extra tweens. The countdown shows only while waiting;
			// with the enemy known its label stays hidden and its first update stops it.
			if (visible != isVisible) {
				Manager.Audio.SoundControl.PlaySFX((int)SoundControl.LobbySFX.Ready);
				countDownMessage.enabled = waitingText.enabled;
				countDownMessage.text = COUNT_DOWN_LIMIT.ToString("0.");
				// The value runs linearly from 60 to 0 over 60 seconds; UpdateCountDown receives
				// each value and CompleteCountDown is called on this GameObject at the end.
				iTween.ValueTo(gameObject, iTween.Hash("from", COUNT_DOWN_LIMIT, "to", 0, "time", COUNT_DOWN_LIMIT,
														"easetype", iTween.EaseType.linear, 
														"onupdate", "UpdateCountDown", "oncomplete", "CompleteCountDown"));
			}
		} else {
			waitingBG.enabled = false;
			waitingText.enabled = false;
			
			countDownMessage.enabled = false;
			countDownMessage.enabled = false;
		}
		
		// Stored last, so the check above compares against the previous call.
		visible = isVisible;
    }
	
	/// <summary>
	/// The "0." format rounds to a whole number, so 42.6 shows "43". Destroying this GameObject's
	/// iTween component ends the countdown, so CompleteCountDown is not called.
	/// </summary>
	private void UpdateCountDown(float value) {
		countDownMessage.text = value.ToString("0.");
		if (!countDownMessage.enabled || Manager.PhotonNetworkManager.IsHost() || Manager.NetworkEventManager.HostInLobby) {
			countDownMessage.enabled = false;
			Destroy(GetComponent("iTween"));
		}
	}
	
	/// <summary>
	/// Timeout path: replaces the enemy with new PVPProfile(true, true) and sets the selected
	/// profile's mode to FakePVP before calling ShowLobby(false).
	/// </summary>
	public void CompleteCountDown() {
		Manager.UserProfileManager.EnemyProfile = new PVPProfile(true, true);
		Manager.UserProfileManager.GetSelectedProfile().GameMode = GamePlayMode.FakePVP;
		lobby.ShowLobby(false);
	}
	
	/// <summary>
	/// The player column is centred on the screen and the enemy column sits 280 pixels to its
	/// right, with rows 30 pixels apart. Each selected army or SP entry is printed with its level,
	/// which is looked up under the same key in the matching level dictionary.
	/// </summary>
	public void OnGUI2() {
		if (visible) {
			GUI.color = Color.red;
			Vector2 basePos = new Vector2(Screen.width / 2, 100);
			float posY = basePos.y;
			
			PVPProfile profile = Manager.UserProfileManager.PvpProfile;
			GUI.Label(new Rect(basePos.x - 140, basePos.y - 40, 100, 50), "PlayerName: " + profile.PlayerName);
			posY += 30;
			GUI.Label(new Rect(basePos.x - 140, posY - 40, 100, 50), "HeroKey: " + profile.HeroKey);
			posY += 30;
			GUI.Label(new Rect(basePos.x - 140, posY - 40, 100, 50), "Mpdata: " + profile.MpData);
			posY += 30;
			for (int i = 0; i < profile.SelectedSummonArmy.Count; i++) {
				GUI.Label(new Rect(basePos.x - 140, posY, 100, 30), profile.SelectedSummonArmy[i] + "(" + profile.SelectedSummonArmyLevel[profile.SelectedSummonArmy[i]] + ")");
				posY += 30;
			}
			for (int i = 0; i < profile.SelectedSP.Count; i++) {
				GUI.Label(new Rect(basePos.x - 140, posY, 100, 30), profile.SelectedSP[i] + "(" + profile.SelectedSPLevel[profile.SelectedSP[i]] + ")");
				posY += 30;
			}
			
			basePos = new Vector2(Screen.width / 2 + 280, 100);
			posY = basePos.y;
			
			PVPProfile enemy = Manager.UserProfileManager.EnemyProfile;
			GUI.Label(new Rect(basePos.x - 140, basePos.y - 40, 100, 50), "PlayerName: " + enemy.PlayerName);
			posY += 30;
			GUI.Label(new Rect(basePos.x - 140, posY - 40, 100, 50), "HeroKey: " + enemy.HeroKey);
			posY += 30;
			GUI.Label(new Rect(basePos.x - 140, posY - 40, 100, 50), "Mpdata: " + enemy.MpData);
			posY += 30;
			for (int i = 0; i < enemy.SelectedSummonArmy.Count; i++) {
				GUI.Label(new Rect(basePos.x - 140, posY, 100, 30), enemy.SelectedSummonArmy[i] + "(" + enemy.SelectedSummonArmyLevel[enemy.SelectedSummonArmy[i]] + ")");
				posY += 30;
			}
			for (int i = 0; i < enemy.SelectedSP.Count; i++) {
				GUI.Label(new Rect(basePos.x - 140, posY, 100, 30), enemy.SelectedSP[i] + "(" + enemy.SelectedSPLevel[enemy.SelectedSP[i]] + ")");
				posY += 30;
			}
		}
	}
}
