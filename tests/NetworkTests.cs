// Tests of the game's network side: the request and response code checks, and two game clients
// meeting on the Photon stand-in.
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using Xunit;

public class NetworkTests
{
	// Services the clients; like NetworkEventManager, a client that gets disconnected connects again.
	private static void Pump(params PhotonNetworkManager[] clients)
	{
		for (int i = 0; i < 100; i++)
		{
			foreach (PhotonNetworkManager client in clients)
			{
				client.Service();
			}
		}
	}

	[Fact]
	public void HandlersPickTheirMessagesByTheCodeAsItArrives()
	{
		Layout.Manager();
		// As the wire delivers them: the EventCode key and a request code as int, a response code as byte.
		Hashtable request = new Hashtable { { -20, 105 } };
		Hashtable response = new Hashtable { { -20, (byte)155 } };

		Assert.True(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SummonUnit, request));
		Assert.False(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SpecialAttack, request));
		Assert.False(Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SummonUnit, request));
		Assert.True(Manager.ResponseManager.CheckCustomResponseCode(CustomResponse.SummonUnit, response));
		Assert.False(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SummonUnit, response));
		Assert.False(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.SummonUnit, new Hashtable()));
	}

	[Fact]
	public void TwoClientsMeetInARoomAndOnesEventReachesTheOther()
	{
		Layout.Manager();
		PhotonNetworkManager host = Manager.PhotonNetworkManager;
		PhotonNetworkManager client = new PhotonNetworkManager();
		Hashtable received = null;
		client.CustomEventHandler += (code, data) => received = data;
		foreach (PhotonNetworkManager pn in new PhotonNetworkManager[] { host, client })
		{
			pn.EventHandler += (p, e, data) => { if (e == PhotonNetworkEvent.Disconnected) p.ConnectToMaster("app", "1.0", "Player"); };
			pn.ConnectToMaster("app", "1.0", "Player");
		}
		Pump(host, client);
		host.CreateRoom("room", true, true, 2, new Hashtable(), new string[0]);
		Pump(host, client);
		client.JoinRoom("room");
		Pump(host, client);
		Assert.Equal(ClientState.Joined, client.State);
		Assert.True(host.IsHost());
		Assert.False(client.IsHost());

		// The game's own sender raises the event on the main client; the other client gets a copy.
		Manager.RequestManager.SendRequestDataSync(new Hashtable { { ParamKeyDataSync.GameData, new Vector3(1, 2, 3) } });
		Pump(host, client);
		Assert.True(Manager.RequestManager.CheckCustomRequestCode(CustomRequest.DataSync, received));
		Assert.Equal(new Vector3(1, 2, 3), received[(int)ParamKeyDataSync.GameData]);
	}
}
