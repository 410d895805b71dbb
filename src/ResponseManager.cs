/*
 * Sends replies the same way RequestManager sends requests. Each method writes a CustomResponse
 * code into the caller's table under ParamKeyBasic.EventCode and raises it as the shared custom
 * Photon event. Requests and responses share one event code and one key, and only the enum type of
 * the code differs.
 */
using UnityEngine;
using System.Collections;

public class ResponseManager : NetworkManager {

  /// <summary>
  /// General form of the methods below, for any CustomResponse code.
  /// </summary>
  public void SendCustomResponse( CustomResponse customResponse, Hashtable evData ) {
    Debug.Log( "Send" + customResponse );
    // Add throws if the table already has an EventCode entry. A received request table therefore
    // cannot be sent back unchanged as a response.
    evData.Add( ParamKeyBasic.EventCode, customResponse );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseClientReady( Hashtable evData ) {
    Debug.Log( "SendResponseClientReady" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.ClientReady );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseStartSetup( Hashtable evData ) {
    Debug.Log( "SendResponseStartSetup" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.StartSetup );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseStartGame( Hashtable evData ) {
    Debug.Log( "SendResponseStartGame" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.StartGame );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseHeroMove( Hashtable evData ) {
    // The timestamp, in seconds since startup, lets hero move replies be lined up in the log.
    Debug.Log( Time.realtimeSinceStartup + " SendResponseHeroMove" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.HeroMove );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }


  public void SendResponseSpecialAttack( Hashtable evData ) {
    Debug.Log( "SendResponseSpecialAttack" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.SpecialAttack );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseSummon( Hashtable evData ) {
    Debug.Log( "SendResponseSummon" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.SummonUnit );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseUseItem( Hashtable evData ) {
    Debug.Log( "SendResponseUseItem" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.UseItem );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponseUpgradeMP( Hashtable evData ) {
    Debug.Log( "SendResponseUpgradeMP" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.UpgradeMP );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  public void SendResponsePVPProfile( Hashtable evData ) {
    Debug.Log( "SendResponsePVPProfile" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.PVPProfile );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  /// <summary>
  /// Sends the StartGameReady code, which matches the request side's SendStartGameReady.
  /// </summary>
  public void SendResponseGameReady( Hashtable evData ) {
    Debug.Log( "SendResponseGameReady" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.StartGameReady );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }

  /// <summary>
  /// Replies with the Retry code, which matches CustomRequest.Retry sent by SendRequestRetryResult.
  /// </summary>
  public void SendResponseRetry( Hashtable evData ) {
    Debug.Log( "SendResponseRetry" );
    evData.Add( ParamKeyBasic.EventCode, CustomResponse.Retry );
    Manager.PhotonNetworkManager.RaiseEvent( (byte)EventCode.CustomEvent, evData );
  }
}
