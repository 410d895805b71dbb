using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the client of a versus match (added to GameCore by UnitManager.SetupPVP): applies the host's
/// data-sync records to the same units here. The host's side is this side's other one, so positions
/// are mirrored; a unit whose SyncPosition is off (this client's own hero) keeps its place. Hp comes
/// from the host, and a unit whose hp drops to zero dies.
/// </summary>
public class DataSyncManagerClient : MonoBehaviour
{
	private UnitManager unitManager;
	private EnvManager envManager;

	void Awake()
	{
		unitManager = GetComponent<UnitManager>();
		envManager = GetComponent<EnvManager>();
		Manager.PhotonNetworkManager.CustomEventHandler += HandleDataSync;
	}

	public void HandleDataSync(byte eventCode, Hashtable evData)
	{
		if (!Manager.RequestManager.CheckCustomRequestCode(CustomRequest.DataSync, evData))
		{
			return;
		}
		foreach (object[] record in (object[])evData[(int)ParamKeyDataSync.GameData])
		{
			UnitOwner hostOwner = (UnitOwner)(int)record[0];
			Dictionary<string, Character> units = hostOwner == UnitOwner.Player ? unitManager.UnitCounter.EnemySpawnList : unitManager.UnitCounter.PlayerSpawnList;
			Character unit;
			if (!units.TryGetValue((string)record[1], out unit))
			{
				continue;
			}
			if (unit.SyncPosition)
			{
				unit.transform.position = envManager.ConvertPositionToOtherSide(hostOwner, (Vector3)record[2]);
			}
			bool wasDead = unit.IsDead;
			unit.Hp = (float)record[3];
			if (!wasDead && unit.IsDead)
			{
				unit.SendDeathEvent();
			}
		}
	}
}
