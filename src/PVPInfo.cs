/*
 * Fills a PVP profile card from the user profile manager, using the player's own profile when
 * isPlayer is set and the enemy's otherwise. RefreshInfo sets the hero icon, name and record, and
 * the army, skill and item icons looked up in their configs. If the object is active, it then
 * starts a coroutine that downloads the profile picture. An enemy card refreshes once in Awake and
 * is then deactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ExitGames.Client.Photon;

public class PVPInfo : MonoBehaviour {
	[SerializeField] bool isPlayer;
	[SerializeField] UILabel playerName;
	[SerializeField] UITexture profilePicture;
	[SerializeField] UILabel statusLabel;
	[SerializeField] UILabel winRecord;
	[SerializeField] UILabel winLabel;
	[SerializeField] UILabel loseRecord;
	[SerializeField] UILabel loseLabel;
	[SerializeField] UISprite heroIcon;
	[SerializeField] UISprite[] armyList;
	[SerializeField] UISprite[] skillList;
	[SerializeField] UISprite[] itemList;
	/// <summary>
	/// Indexed by hero number minus one, so hero numbers 1 to 3 are expected.
	/// </summary>
	private readonly string[] KEY_IMAGE_HERO = {"hp_short_hero1_on","hp_short_hero2_on","hp_short_hero3_on"};
	Material mMat;
    Texture2D mTex;
	
	public void Awake () {
		this.RefreshInfo();
		if( !this.isPlayer ){
			this.gameObject.SetActiveRecursively( false );
		}
	}
	
	public void RefreshInfo(){
		PVPProfile profile = isPlayer ? Manager.UserProfileManager.PvpProfile : Manager.UserProfileManager.EnemyProfile;
		if( this.heroIcon != null){
			// The hero number is the text after the first four characters of HeroKey; a remainder
			// of "2" picks index 1, the second sprite.
			int heroNo = int.Parse( profile.HeroKey.Substring(4) );
			this.heroIcon.spriteName = KEY_IMAGE_HERO[ heroNo - 1 ];
		}
		
		if( playerName != null ){
			// Only ASCII letters, digits and spaces pass, and an empty name matches too; any other
			// name is hidden rather than drawn.
			bool isSupportName = Regex.IsMatch(profile.PlayerName, @"^[a-zA-Z0-9 ]*$");
			if( isSupportName ){
				this.playerName.text = profile.PlayerName;
				this.playerName.enabled = true;
			}else{
				Debug.Log("hide unsupport name "+profile.PlayerName);
				this.playerName.enabled = false;
			}
		}
		
		Localization loc = Localization.instance;
		if( winRecord != null ){
			// Win and loss counts come from the user profile manager for both cards, not from the
			// shown profile.
			winRecord.text = Manager.UserProfileManager.PVPRecordWin.ToString();
			winLabel.text = loc.Get( "txt_Win" );
		
			loseRecord.text = Manager.UserProfileManager.PVPRecordLose.ToString();
			loseLabel.text = loc.Get( "txt_Lose" );
		}
		
		//render army
		for( int i = 2; i < profile.SelectedSummonArmy.Count; i ++ ){
			if( profile.SelectedSummonArmy[i] != "Lock" ){
				Definition def = Manager.ArmyUnitConfig.GetDefinitionByInternalKey( profile.SelectedSummonArmy[i] );
				this.armyList[ i-2 ].enabled = true;
				this.armyList[ i-2 ].spriteName = (string)def.AttributeMap["icon"];
			}else{
				this.armyList[ i-2 ].enabled = false;
			}
		}
		
		//render skill
		for( int i = 0; i < 4 ; i++ ){
			if( i < profile.SelectedSP.Count ){
				Definition def = Manager.SpConfig.GetDefinitionByInternalKey( profile.SelectedSP[i] );
				this.skillList[ i ].enabled = true;
				this.skillList[ i ].spriteName = (string)def.AttributeMap["icon"];
			}else{
				this.skillList[ i ].enabled = false;
			}
		}
		
		//render item
		List<string> itemList = profile.SelectedItem;
		for( int i = 0; i < 4; i ++ ){
			if( i < itemList.Count ){
				Definition def = Manager.ItemConfig.GetDefinitionByInternalKey( itemList[i] );
				this.itemList[i].enabled = true;
				this.itemList[i].spriteName = (string)def.AttributeMap["icon"];
			}else{
				this.itemList[i].enabled = false;
			}
		}
		
		// StartCoroutine needs an active object, so an inactive card skips the download.
		if( this.gameObject.active && this.profilePicture != null && profile.PlayerPic != null && profile.PlayerPic != string.Empty){
			Debug.Log("PVPinfo Load texture "+ profile.PlayerPic);
			StartCoroutine(this.LoadTexture( profile.PlayerPic ));
		}
	}
	
	private IEnumerator LoadTexture (string playerPic) {
        WWW www = new WWW(playerPic);
        yield return www;
        
        // A refresh replaces the picture of the last one.
        if (this.mTex != null)
            Destroy(this.mTex);
        this.mTex = www.texture;
        if (mTex != null) {
            // With no material, a new unlit one is made; a material other than mMat is copied, so
            // later loads reuse mMat instead of copying again.
            if (this.profilePicture.material == null) {
                // The panel makes its own material once, so the shared atlas material is never
                // changed.
                this.mMat = new Material(Shader.Find("Unlit/Transparent Colored"));
            }else if (this.profilePicture.material != this.mMat){
            	this.mMat = new Material(this.profilePicture.material);
            }
                
             this.profilePicture.material = mMat;
            this.mMat.mainTexture = this.mTex;
            
           	this.profilePicture.MakePixelPerfect(); 
        }
        
        www.Dispose();
    }
}
