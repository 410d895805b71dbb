using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the host of a versus match (on GameCore, enabled by UnitManager.SetupPVP): streams the state of
/// every unit to the client through the data-sync request, and a unit's last state when it dies.
/// GameData holds one record per unit: { owner on the host's side (int), SummonName, position, hp }.
/// </summary>
public class DataSyncManager : MonoBehaviour
{
	/// <summary>Seconds between two syncs of all units.</summary>
	public float syncInterval = 0.2f;

	private UnitManager unitManager;
	private float nextSync;

	void Awake()
	{
		unitManager = GetComponent<UnitManager>();
	}

	void Update()
	{
		nextSync -= Time.deltaTime;
		if (nextSync > 0)
		{
			return;
		}
		nextSync = syncInterval;
		List<object> records = new List<object>();
		foreach (Character unit in unitManager.UnitCounter.PlayerSpawnList.Values)
		{
			records.Add(Record(UnitOwner.Player, unit));
		}
		foreach (Character unit in unitManager.UnitCounter.EnemySpawnList.Values)
		{
			records.Add(Record(UnitOwner.Enemy, unit));
		}
		Send(records.ToArray());
	}

	/// <summary>Sends one unit's state at once; UnitManager calls it when the unit dies.</summary>
	public void SyncSingleUnit(UnitOwner owner, Character unit)
	{
		Send(new object[] { Record(owner, unit) });
	}

	private static object[] Record(UnitOwner owner, Character unit)
	{
		return new object[] { (int)owner, unit.SummonName, unit.transform.position, unit.Hp };
	}

	private static void Send(object[] records)
	{
		Hashtable evData = new Hashtable();
		evData.Add(ParamKeyDataSync.GameData, records);
		Manager.RequestManager.SendRequestDataSync(evData);
	}
}
