/*
 * Fills the ending message with the selected hero's localized name and shows only the hero sprite
 * that matches that hero's key.
 */
using UnityEngine;

public class EndingPanel : MonoBehaviour {
  [SerializeField]
  private UILabel endingMessage;

  [SerializeField]
  private GameObject[] heroSprite;

  public void Start () {
    Localization loc = Localization.instance;
    string heroUnitKey = Manager.UserProfileManager.GetSelectedHero();
    Definition heroUnitDef = Manager.ArmyUnitConfig.GetDefinitionByInternalKey( heroUnitKey );
    
    string heroNameKey = heroUnitDef.GetAttributeValue( "name" );
    endingMessage.text = string.Format(loc.Get( "txt_EndMessage" ), loc.Get(heroNameKey));


    // The index is the number after the first four characters of the key, minus one, e.g. Hero2
    // gives 1. An index outside the array hides every sprite, and a key with no number there makes
    // int.Parse throw.
    int heroIndex = int.Parse( heroUnitKey.Substring( 4 ) ) - 1;
    for(int i = 0; i < heroSprite.Length; i++) {
      if( i == heroIndex ) {
        heroSprite[heroIndex].gameObject.renderer.enabled = true;
      } else {
        heroSprite[i].gameObject.renderer.enabled = false;
      }

    }
  }

}
