/*
 * Keeps a named registry of UI panel groups and a stack of the names currently shown, so panels
 * can be opened on top of each other and closed in reverse order. ShowPanel pushes a panel, moves
 * it toward negative local z by a fixed step per stack depth, and moves a shared screen-plane
 * clone just past it. CloseLastPanel pops the top panel, then re-shows the one beneath or hides
 * the plane when the stack is empty. The same plane clone carries a TweenAlpha that FadeIn and
 * FadeOut drive for full-screen fades. Awake must run before any other method, because it creates
 * both collections and the plane clone.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelManager : MonoBehaviour {
    #region Static Field
    /// <summary>
    /// Local z spacing between stacked panels: with three panels shown, the newest sits at z = -15
    /// and the one below it at -10.
    /// </summary>
    private const int panelDiff = 5;
	#endregion

	#region Variables	
	/// <summary>
	/// Name-to-panel registry; ShowPanel and ClosePanel index it directly, so an unregistered name
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<string, UIPanelGroup> panelGroup;
	/// <summary>
	/// Names in show order, with the last entry on top; showing the same name twice puts it on the
	/// stack twice.
	/// </summary>
	private List<string> panelSequence;
	#endregion
	
	#region Editor
	public GameObject screenPlane;
	private GameObject screenPlaneClone;
	private TweenAlpha tweenAlpha;
	
    [SerializeField] private bool checkResolution = false;
	#endregion
	
	#region Property
	public GameObject ScreenPlaneClone {
		get { return screenPlaneClone; }
		set { screenPlaneClone = value; }
	}
	#endregion
	
	#region Runtime Variable
	private bool showPlane = false;
	private Vector2 size = new Vector2(1280f, 720f);
	#endregion

	#region Method
	public void Awake() {
		panelGroup = new Dictionary<string, UIPanelGroup>();
		panelSequence = new List<string>();
		
		// Only the clone is moved and toggled, and the referenced prefab is never changed; copying
		// the name drops Unity's "(Clone)" suffix.
		screenPlaneClone = (GameObject) Instantiate(screenPlane);
		screenPlaneClone.name = screenPlane.name;
		tweenAlpha = screenPlaneClone.GetComponentInChildren<TweenAlpha>();
		
		// Runs now because the collections and clone already exist, so the plane starts hidden at
		// the origin.
		ResetPanelManager();
		DontDestroyOnLoad(screenPlaneClone);
	}

	/// <summary>
	/// A duplicate name replaces the stored group, and the sequence is left as it is.
	/// </summary>
	public void AddPanel(string name, UIPanelGroup panelGroup) {
		if (!this.panelGroup.ContainsKey(name)) {
			this.panelGroup.Add(name, panelGroup);
		} else {
            this.panelGroup[name] = panelGroup;
        }
	}
	
	public void ShowPanel(string name) {
		panelGroup[name].Show();
		panelSequence.Add(name);
		
		Vector3 localPos = panelGroup[name].transform.localPosition;
		// Depth comes from stack size after the push: the first panel gets z = -5, the second -10.
		localPos.z = -panelDiff * panelSequence.Count;
		panelGroup[name].transform.localPosition = localPos;
		
        Vector3 pos = screenPlaneClone.transform.position;
        // The plane is given a world z 0.5 past the top panel, which is less than the 5-unit step,
        // so it lies between the top panel and the next one when they share an unscaled parent.
        pos.z = panelGroup[name].transform.position.z + 0.5f;
        screenPlaneClone.transform.position = pos;
		screenPlaneClone.active = true;
	}
	
	/// <summary>
	/// Only hides the panel; the sequence and plane are unchanged, so CloseLastPanel still counts
	/// this panel.
	/// </summary>
	public void ClosePanel(string name) {		
		panelGroup[name].Hide();
	}

	/// <summary>
	/// On an empty stack this only hides the plane.
	/// </summary>
	public void CloseLastPanel() {
		if (panelSequence.Count > 0) {
			panelGroup[panelSequence[panelSequence.Count - 1]].Hide();
			panelSequence.RemoveAt(panelSequence.Count - 1);
		}
		if (panelSequence.Count > 0) {
			Vector3 pos = panelGroup[panelSequence[panelSequence.Count - 1]].transform.localPosition;
			// The newly exposed panel is moved back to the local z ShowPanel gave it for the
			// remaining stack depth before being shown again.
			pos.z = -panelDiff * panelSequence.Count;
			panelGroup[panelSequence[panelSequence.Count - 1]].transform.localPosition = pos;
			panelGroup[panelSequence[panelSequence.Count - 1]].Show();
			
			pos = screenPlaneClone.transform.position;
			pos.z = panelGroup[panelSequence[panelSequence.Count - 1]].transform.position.z + 0.5f;
			screenPlaneClone.transform.position = pos;
			screenPlaneClone.active = true;
		} else {
			screenPlaneClone.active = false;
		}
	}
	
	/// <summary>
	/// Hides and recentres the plane and empties the sequence, but does not hide any panel groups.
	/// </summary>
	public void ResetPanelManager() {
		if (screenPlaneClone != null) {
			if (panelSequence != null) {
				panelSequence.Clear();
			}
			screenPlaneClone.transform.position = Vector3.zero;
			screenPlaneClone.active = false;
		}
	}
	
	/// <summary>
	/// Ignored while a fade is already running; otherwise it fades the plane from alpha 1 to 0 and
	/// then calls the method named by function on receiver.
	/// </summary>
	public void FadeOut(GameObject receiver, string function) {
        if (tweenAlpha && !tweenAlpha.enabled) {
			UnityEngine.Debug.Log("screenPlane FadeOut");
            screenPlaneClone.SetActiveRecursively(true);
            tweenAlpha.from = 1.0f;
            tweenAlpha.to = 0.0f;
            tweenAlpha.eventReceiver = receiver;
            tweenAlpha.callWhenFinished = function;
            tweenAlpha.Reset();
            tweenAlpha.enabled = true;
		}
    }
	
	public void FadeIn(GameObject receiver, string function) {
        if (tweenAlpha && !tweenAlpha.enabled) {
            screenPlaneClone.SetActiveRecursively(true);
            tweenAlpha.from = 0.0f;
            tweenAlpha.to = 1.0f;
            tweenAlpha.eventReceiver = receiver;
            tweenAlpha.callWhenFinished = function;
            tweenAlpha.Reset();
            tweenAlpha.enabled = true;
		}
	}
	
	public void OnGui2() {
		// The full-screen button clears showPlane only if it was set; the size buttons are drawn
		// only while showPlane is false.
		if (GUI.Button (new Rect(0, 0, size.x, size.y), "") && showPlane) {
			showPlane = false;
		}
		
		if (!showPlane) {
			if (GUI.Button(new Rect(0, 0, 200, 80), "1024x768")) {
				size = new Vector2(1024, 768);
			}
			if (GUI.Button(new Rect(0, 0, 200, 80), "1280x720")) {
				size = new Vector2(1280, 720);
			}
		}
	}
	#endregion
}
