/*
 * Removes its own GameObject on the first Update after it becomes active.
 */
using UnityEngine;

public class TouchBlocker : MonoBehaviour {
	
	

	void Update () {
		Destroy(gameObject);
	}
}
