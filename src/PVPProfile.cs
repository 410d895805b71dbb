/*
 * Holds the loadout a player sends to a PVP opponent: hero, summon army and their levels, special
 * attacks and their levels, item picks and cooldown slots. The immediate constructor fills it from
 * the selected user profile and the configs. With random set, it builds an opponent whose levels
 * all equal the average of the local player's levels. Without immediate it sets only appID and
 * leaves the rest to the property setters or the deserializer. SerializePvpFile and
 * DeserializePvpFile convert it to UTF-8 JSON and back.
 */
using System.Text.Json;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;


[Serializable]
public class PVPProfile {
  private string appID = "1.0";

  private string playerName;
  private string playerPic;
  private string heroKey;
  private List<string> selectedSummonArmy;
  private Dictionary<string, int> selectedSummonArmyLevel;
  private List<string> selectedSP;
  private Dictionary<string, int> selectedSPLevel;
  private List<string> selectedItem;

  private MPData mpData;
  private List<float> coolDownTimer;

  private float summonInterval;

  public PVPProfile() {
  }

  public PVPProfile( bool immediate ) : this( immediate, false ) {
  }


  public PVPProfile( bool immediate, bool random ) {
    appID = "1.0";
    if( !immediate )
      return;

    Definition gameDef = Manager.GameConfig.GetDefinitionByInternalKey( "game" );
    // The invariant culture makes a value such as 2.5 parse the same in any locale. A missing
    // attribute makes float.Parse throw.
    summonInterval = float.Parse( (string)gameDef.AttributeMap[ "summonCoolDownTime" ], CultureInfo.InvariantCulture );

    
    UserProfile userProfile = Manager.UserProfileManager.GetSelectedProfile();

    if ( random ) {
      // hero level
      string[] herosKey = new string[] { "Hero1", "Hero2", "Hero3" };
      // Random.Range with int bounds leaves out the upper bound, so one of the three keys is
      // picked.
      heroKey = herosKey[UnityEngine.Random.Range( 0, 3 )]; 

      // Levels are read for the local player's selected hero, not for the random hero.
      string heroForLevel = Manager.UserProfileManager.GetSelectedHero();
      playerName = "Player";
      playerPic = string.Empty;

      selectedSummonArmy = userProfile.SelectedSummonArmy;
      List<int> levelChecking = new List<int>();
      // The hero and portal entries must exist, since int.Parse throws on null. Army units with no
      // entry are skipped.
      levelChecking.Add( int.Parse( Manager.UserProfileManager.GetKeyPairConfig( heroForLevel + "_" + heroForLevel ) ) ); // hero
      levelChecking.Add( int.Parse( Manager.UserProfileManager.GetKeyPairConfig( heroForLevel + "_PortalA" ) ) ); // portal
      foreach( string army in selectedSummonArmy ) {
        string unitLevel = Manager.UserProfileManager.GetKeyPairConfig( heroForLevel + "_" + army );
        if( unitLevel != null )
          levelChecking.Add( int.Parse( unitLevel ) );
      }

      int randomLevel = 0;
      foreach( int i in levelChecking )
        randomLevel += i;
      // The integer average rounds down, e.g. levels 3, 4 and 4 give 11 / 3 = 3.
      randomLevel /= levelChecking.Count;

      // The list is copied before slots 2 to 5 are overwritten, so the player's own list is
      // unchanged. The list needs at least six entries.
      selectedSummonArmy = new List<string>( selectedSummonArmy );
      selectedSummonArmy[2] = "Trump";
      selectedSummonArmy[3] = "Belz";
      selectedSummonArmy[4] = "Nocturneas";
      selectedSummonArmy[5] = "Flamba";

      selectedSummonArmyLevel = new Dictionary<string, int>();
      // Every entry gets the average level. Lock slots get none, and a key that is already present
      // makes Add throw.
      selectedSummonArmyLevel.Add( heroKey, randomLevel );
      selectedSummonArmyLevel.Add( "PortalA", randomLevel );
      foreach( string k in selectedSummonArmy ) {
        if( !k.Equals( "Lock" ) )
          selectedSummonArmyLevel.Add( k, randomLevel );
      }


      //SP
      selectedSP = new List<string>();
      List<Definition> spList = Manager.SpConfig.GetHeroSPList( heroKey );
      for( int j = 0 ; j < spList.Count ; j++ ) {
        selectedSP.Add( spList[j].Key );
      }
      // Each pass removes a random SP with a one-in-two chance, and stops otherwise. For example,
      // all SPs stay with probability one half.
      while( selectedSP.Count > 0  && UnityEngine.Random.Range( 0, 2 ) > 0) {
        selectedSP.RemoveAt( (UnityEngine.Random.Range( 0, selectedSP.Count )) );
      }
      selectedSPLevel = new Dictionary<string, int>();
      foreach( string k in selectedSP )
        selectedSPLevel.Add(k,randomLevel);

    } else {

      // Hero

      heroKey = Manager.UserProfileManager.GetSelectedHero();
      playerName = Manager.NetworkEventManager.PlayerName;
      playerPic = Manager.NetworkEventManager.PlayerPic;

      selectedSummonArmy = userProfile.SelectedSummonArmy;
      selectedSummonArmyLevel = new Dictionary<string, int>();

      // Level entries are looked up by hero key, an underscore and a unit key. The hero's own
      // level uses the hero key on both sides.
      string levelConfig = Manager.UserProfileManager.GetKeyPairConfig( heroKey + "_" + heroKey );
      selectedSummonArmyLevel.Add( heroKey, int.Parse( levelConfig ) );
      List<Definition> envUnitList = Manager.EnvUnitConfig.EnvUnitList.ToList();
      // Each environment unit needs an entry, since int.Parse throws on null.
      for( int i = 0 ; i < envUnitList.Count ; i++ ) {
        levelConfig = Manager.UserProfileManager.GetKeyPairConfig( heroKey + "_" + envUnitList[i].Key );
        selectedSummonArmyLevel.Add( envUnitList[i].Key, int.Parse( levelConfig ) );
      }



      levelConfig = Manager.UserProfileManager.GetKeyPairConfig( heroKey + "_PortalA" );
      selectedSummonArmyLevel.Add( "PortalA", int.Parse( levelConfig ) );


      // Army units with an entry take its level. Those without one get -1 unless the key is
      // already there. Add throws for a key that has an entry and is already present.
      foreach( string armyKey in selectedSummonArmy ) {
        levelConfig = Manager.UserProfileManager.GetKeyPairConfig( heroKey + "_" + armyKey );
        if( levelConfig != null ) {
          selectedSummonArmyLevel.Add( armyKey, int.Parse( levelConfig ) );
        } else if( !selectedSummonArmyLevel.ContainsKey( armyKey ) ) {
          selectedSummonArmyLevel.Add( armyKey, -1 );
        }
      }

      // SP
      selectedSP = userProfile.SelectedSP;
      selectedSPLevel = new Dictionary<string, int>();
      foreach( string spKey in selectedSP ) {
        ObjectLevelDefinition lvlDef = userProfile.SPLevel[spKey];
        // LevelNum is held as a string and parsed to int here.
        selectedSPLevel.Add( spKey, int.Parse( lvlDef.LevelNum ) );
      }

    }


    // group B <list slot index 1> item skills
    coolDownTimer = new List<float>();
    coolDownTimer.Add( 0 ); // second limit mp
    coolDownTimer.Add( 0 ); // third limit mp
    coolDownTimer.Add( 0 ); // 1st summon
    coolDownTimer.Add( 0 ); // 2nd summon
    coolDownTimer.Add( 0 ); // 3rd summon
    coolDownTimer.Add( 0 ); // 4th summon
    selectedItem = new List<string>();

    // Items come from slot group 1 at positions 4 to 7. A shorter list gives fewer items, e.g. six
    // entries yield the items at 4 and 5.
    List<string> slotItem = userProfile.SlotItemKey[1];


    for( int i = 0 ; i < 4 ; i++ ) {

      if( i + 4 < slotItem.Count ) {
        selectedItem.Add( slotItem[i + 4] );
      }
    }



    mpData = new MPData();
  }

  public string PlayerName {
    get {
      return playerName;
    }
    set {
      playerName = value;
    }
  }

  public string PlayerPic {
    get {
      return playerPic;
    }
    set {
      playerPic = value;
    }
  }

  public string HeroKey {
    get {
      return heroKey;
    }
    set {
      heroKey = value;
    }
  }

  public List<string> SelectedSummonArmy {
    get {
      return selectedSummonArmy;
    }
    set {
      selectedSummonArmy = value;
    }
  }

  public Dictionary<string, int> SelectedSummonArmyLevel {
    get {
      return selectedSummonArmyLevel;
    }
    set {
      selectedSummonArmyLevel = value;
    }
  }

  public List<string> SelectedSP {
    get {
      return selectedSP;
    }
    set {
      selectedSP = value;
    }
  }

  public Dictionary<string, int> SelectedSPLevel {
    get {
      return selectedSPLevel;
    }
    set {
      selectedSPLevel = value;
    }
  }

  public MPData MpData {
    get {
      return mpData;
    }
    set {
      mpData = value;
    }
  }

  public List<float> CoolDownTimer {
    get {
      return coolDownTimer;
    }
    set {
      coolDownTimer = value;
    }
  }

  public float SummonInterval {
    get {
      return summonInterval;
    }
    set {
      summonInterval = value;
    }
  }

  public List<string> SelectedItem {
    get {
      return selectedItem;
    }
    set {
      selectedItem = value;
    }
  }

    // The Photon serializer pair that CustomTypes registers: the whole profile, as JSON of its properties.
    public static byte[] SerializePvpFile(object pvpProfileObject) {
      // The cast throws if the object is not a PVPProfile.
      return JsonSerializer.SerializeToUtf8Bytes( ( PVPProfile )pvpProfileObject, JSON_OPTIONS );
    }

    public static object DeserializePvpFile(byte[] data) {
      return JsonSerializer.Deserialize<PVPProfile>( data, JSON_OPTIONS );
    }

    private static readonly JsonSerializerOptions JSON_OPTIONS = new JsonSerializerOptions { IncludeFields = true };
}
