using UnityEngine;

public class UIPanelGroup : MonoBehaviour
{
	/// <summary>
	/// Registers under its object's name, the name PanelManager.ShowPanel and ClosePanel take.
	/// </summary>
	void Awake()
	{
		Manager.PanelManager.AddPanel(name, this);
	}

	public void Show()
	{
		gameObject.SetActiveRecursively(true);
	}

	public void Hide()
	{
		gameObject.SetActiveRecursively(false);
	}
}
