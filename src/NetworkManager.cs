using System.Collections;
using UnityEngine;

/// <summary>
/// Base of RequestManager and ResponseManager. Every custom-event handler receives every event 100
/// and picks its own with these checks. A received table carries the EventCode key as an int and the
/// code as the enum's number: an int for a CustomRequest, a byte for a CustomResponse.
/// </summary>
public class NetworkManager : MonoBehaviour {

  public bool CheckCustomRequestCode( CustomRequest customRequest, Hashtable evData ) {
    return Equals( evData[(int)ParamKeyBasic.EventCode], (int)customRequest );
  }

  public bool CheckCustomResponseCode( CustomResponse customResponse, Hashtable evData ) {
    return Equals( evData[(int)ParamKeyBasic.EventCode], (byte)customResponse );
  }
}
