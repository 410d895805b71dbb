/*
 * Keeps its object only on the Amazon store, destroying it in Start elsewhere, and logs the
 * GameCircle service callbacks it receives.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCircleController : MonoBehaviour
{
	private static Dictionary<string, int> errorCodes;
	
	private void Start()
	{
		if(Manager.CurrentStore == System.Enum.GetName(typeof(Manager.Store), Manager.Store.Amazon)){
			Debug.Log("Initializing GameCircle");
		}else{
			GameObject.Destroy(gameObject);
		}
	}

	private void ServiceReadyHandler()
	{
		Debug.Log("ServiceReadyHandler receive");
	}

    private void ServiceNotReadyHandler(string param)
	{
		Debug.Log("GameCircleController ServiceNotReadyHandler receive " + param);
		// The five authorization, binding and opt-in codes destroy the controller; any other code
		// is only logged.
		switch(param)
		{
			case "CANNOT_AUTHORIZE":
			case "CANNOT_BIND":
			case "NOT_AUTHENTICATED":
			case "NOT_AUTHORIZED":
			case "SERVICE_NOT_OPTED_IN": 
	            GameObject.Destroy(gameObject);
				break;
			default: break;
		}
	}

	private void SyncFailHandler(string err)
	{
		Debug.Log("SyncFailHandler receive " + err);
	}

	private void NewGameDataHandler()
	{
		Debug.Log("NewGameDataHandler receive");
	}
}
