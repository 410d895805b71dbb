using UnityEngine;

/// <summary>
/// The rows of a tab (UpgradeButton) take no touches while their tab is not current: RefreshButton
/// puts them on layer 2, and refreshing them here gives them their panel's layer back first.
/// </summary>
public class UITabHost : MonoBehaviour
{
	public UITab[] tabs = new UITab[0];

	private UITab currentTab;

	public UITab CurrentTab
	{
		get { return currentTab; }
	}

	/// <summary>
	/// The first tab is current from the start, before the tabs' rows are built.
	/// </summary>
	void Awake()
	{
		currentTab = tabs[0];
		foreach (UITab tab in tabs)
		{
			tab.Panel.enabled = tab == currentTab;
		}
	}

	public void Select(UITab tab)
	{
		currentTab = tab;
		foreach (UITab t in tabs)
		{
			t.Panel.enabled = t == currentTab;
			RefreshRows(t);
		}
	}

	/// <summary>
	/// Shows the current balance, prices and locks on the rows of the current tab.
	/// </summary>
	public void RefreshCurrentTab()
	{
		RefreshRows(currentTab);
	}

	void RefreshRows(UITab tab)
	{
		foreach (UpgradeButton row in tab.Panel.GetComponentsInChildren<UpgradeButton>())
		{
			row.gameObject.layer = tab.Panel.gameObject.layer;
			row.RefreshButton();
		}
	}
}
