/*
 * Records markers whose id matches markerId as their rigidbodies enter the tracked trigger, and
 * the Summon coroutine spawns one unit per summon key for this unit's owner, each also added to
 * the progress bar's stage enemy count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SummoningSpell : Action {
	[UnityEngine.SerializeField]
	private PhysicsEventDispatcher markerTracker;
	[UnityEngine.SerializeField]
	private int markerId;
	[UnityEngine.SerializeField]
	private List<string> summonKeys;

	private UnitManager unitManager;
	private UnitOwner unitOwner;
	private List<Marker> markers;

	public int MarkerId {
		get {
			return markerId;
		}
		set {
			markerId = value;
		}
	}

	public bool ReachedMarker {
		get {
			return markers.Count > 0;
		}
	}

	public void AddSummonKey(string summonKey) {
		summonKeys.Add(summonKey);
	}

	void Awake ()  {
		var gameCore = GameObject.Find("GameCore");
		if(gameCore != null ) {
			unitManager = gameCore.GetComponent<UnitManager>();
		}

		markers = new List<Marker>();
		unitOwner = GetComponent<Unit>().UnitOwner;
	}

	void OnEnable() {
		markerTracker.TriggerEnterHandler += HandleMarkerTrackerEnter;
	}

	void OnDisable() {
		markerTracker.TriggerEnterHandler -= HandleMarkerTrackerEnter;
	}

	void HandleMarkerTrackerEnter(Collider other) {
		Marker marker = other.attachedRigidbody.GetComponent<Marker>();
		// Contains keeps a marker that enters again from being listed twice; ReachedMarker turns
		// true on the first match.
		if( marker != null && marker.Id == markerId && !markers.Contains(marker) ) {
			markers.Add(marker);
		}
	}

	IEnumerator Summon() {
		var summonPosition = transform.parent.position;
		if( unitManager != null ) {
			foreach( var summonKey in summonKeys ) {
				// The wait comes before each spawn, so three keys spawn at about 0.3, 0.6 and 0.9
				// seconds.
				yield return new WaitForSeconds(0.3f);
				unitManager.UnitSpawn(summonKey, summonPosition, unitOwner);
				unitManager.ProgressBar.AddStageEnemies(1);
			}
		}
	}
}
