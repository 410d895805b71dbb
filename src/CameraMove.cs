/*
 * Makes the camera follow a target along x. On Start it snaps to the player's summoned hero. Each
 * physics step it eases toward the target's x minus an offset, and EnvManager then keeps it inside
 * the map. OnGUI2 offers a PVP switch between the two heroes.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {
	private GameObject targetObject;
	
	// Arrangement
	[SerializeField]
	private float	CAM_WIDTH = 3.5f;
	
	[SerializeField]
	private float	CAM_SPEED = 4;
	
	[SerializeField]
	private float	CAM_START_CHASE_DIST = 1;
	
	[SerializeField]
	private float	CAM_X_DIFF = -2;
	
	private UnitManager unitManager;
	private EnvManager envManager;

	// Use this for initialization
	public void Start () {
		GameObject gameCore = GameObject.Find ("GameCore");
		unitManager = gameCore.GetComponent<UnitManager>();
		targetObject = unitManager.SummonedHero.gameObject;

		float newPos = targetObject.transform.position.x;
		Vector3 camPos = transform.position;
		// Subtracting CAM_X_DIFF of -2 puts the camera 2 units to the right of the target.
		camPos.x = newPos - CAM_X_DIFF;
		transform.position = camPos;
		
		envManager = gameCore.GetComponent<EnvManager>();

	}
	
	public void ChangeTarget(GameObject newTarget) {
		targetObject = newTarget;
	}
		
	public void FixedUpdate () {
		if (targetObject != null) {
			Vector3 camPos = transform.position;
			// The fraction is smoothDeltaTime × CAM_SPEED, e.g. 0.02 × 4 = 0.08 of the remaining
			// gap per step. Mathf.Lerp caps it at 1.
			camPos.x = Mathf.Lerp(transform.position.x, targetObject.transform.position.x - CAM_X_DIFF, Time.smoothDeltaTime * CAM_SPEED);
			transform.position = camPos;
				
			// Half the camera width is passed as the margin on each side.
			envManager.BoundInMap(gameObject, CAM_WIDTH / 2, CAM_WIDTH / 2);
		}
	}
	
	public void OnGUI2() {
		
		if (Manager.UserProfileManager.GetSelectedProfile().GameMode == GamePlayMode.PVP && GUI.Button(new Rect(Screen.width - 100, 60, 100, 40), "Chase other hero")) {
			if (targetObject == unitManager.SummonedHero.gameObject) {
				targetObject = unitManager.SummonedEnemyHero.gameObject;
			} else {
				targetObject = unitManager.SummonedHero.gameObject;
			}
		}
	}
}
