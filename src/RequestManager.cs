/*
 * Sends client requests to the other players as Photon custom events. Each method adds its
 * CustomRequest code to the caller's table under ParamKeyBasic.EventCode and raises the table with
 * EventCode.CustomEvent. All requests therefore share one event code and differ only by that
 * entry.
 */
using System.Collections;
using UnityEngine;

public class RequestManager : NetworkManager {
  private HutongGames.PlayMaker.Actions.SummonControl summonControl;
  private UnitManager unitManager;


  /// <summary>
  /// General form of the methods below, for any CustomRequest code.
  /// </summary>
  public void SendCustomRequest( CustomRequest customRequest, Hashtable evData ) {
    Debug.Log( "Send" + customRequest );
    // Hashtable.Add throws if the table already has an EventCode entry. A table can therefore be
    // sent only once and must not carry a code of its own.
    evData.Add( ParamKeyBasic.EventCode, customRequest );
    // The byte cast means the event code must fit in 0 to 255, the range of Photon event codes.
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestPVPAlert( Hashtable evData ) {
    Debug.Log( "SendRequestPVPAlert" );
    // The PVP alert goes out as the SendRejectPVP request.
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SendRejectPVP );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }
  
  public void SendRequestClientReady( Hashtable evData ) {
    Debug.Log( "SendRequestClientReady" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SendReady );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestStartSetup( Hashtable evData ) {
    Debug.Log( "SendRequestStartSetup" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SendStartSetup );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestStartGame( Hashtable evData ) {
    Debug.Log( "SendRequestStartGame" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SendStartGame );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  /// <summary>
  /// Demo version for data synchornize.
  /// Only the character movement need to sync.
  /// </summary>
  /// <param name="evData"></param>
  public void SendRequestDataSync( Hashtable evData ) {
    // Raised without a log line, like hero moves, unlike the other requests.
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.DataSync );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestHeroMove( Hashtable evData ) {
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.HeroMove );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestSummon( Hashtable evData ) {
    Debug.Log( "SendRequestSummon" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SummonUnit );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestSpecialAttack( Hashtable evData ) {
    Debug.Log( "SendRequestSpecialAttack" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.SpecialAttack );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestUseItem( Hashtable evData ) {
    Debug.Log( "SendRequestUseItem" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.UseItem );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestUpgradeMP( Hashtable evData ) {
    Debug.Log( "SendRequestUpgradeMP" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.UpgradeMP );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestPVPProfile( Hashtable evData ) {
    Debug.Log( "SendRequestPVPProfile" );
    // The table is expected to hold the profile itself; PVPProfile provides the serializer pair
    // for it.
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.PVPProfile );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendStartGameReady( Hashtable evData ) {
    Debug.Log( "SendRequestStartGame" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.StartGameReady );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestGameEnd( Hashtable evData ) {
    Debug.Log( "SendRequestGameEnd" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.GameEnd );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendRequestRetryResult( Hashtable evData ) {
    Debug.Log( "SendRequestRetryResult" );
    evData.Add( ParamKeyBasic.EventCode, CustomRequest.Retry );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }
}
