/*
 * A click selects this tab through the nearest UITabHost found upward.
 */
using UnityEngine;

public class UITab : MonoBehaviour
{
	[SerializeField]
	private UIPanel panel;

	public UIPanel Panel
	{
		get { return panel; }
	}

	void OnClick()
	{
		NGUITools.FindInParents<UITabHost>(gameObject).Select(this);
	}
}
