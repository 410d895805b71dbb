// The host's part that the tests share: the Manager object as the example lays out its prefab, on a fresh engine
// and game server.
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

public static class Layout
{
	/// <summary>
	/// The Manager prefab and the start's scenes as the example lays them out, on a fresh engine and game server.
	/// </summary>
	public static void Start()
	{
		Host.Reset();
		GameServer.Reset();
		global::Manager.PhotonNetworkManager = new PhotonNetworkManager();
		Program.LayOutStart();
	}

	/// <summary>
	/// The Manager prefab instantiated in a scene other than InitScene, so Manager.Awake starts nothing.
	/// </summary>
	public static void Manager()
	{
		Start();
		Host.BeginLayout();
		Object.Instantiate(Resources.Load("Prefabs/Core/Manager")).name = "Manager";
		Host.EndLayout();
	}
}
