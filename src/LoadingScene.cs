using UnityEngine;

/// <summary>
/// Bridge scene whose only job is to load the next scene on Start.
/// </summary>
public class LoadingScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Manager.SceneManager.LoadNextScene();
	}
}
