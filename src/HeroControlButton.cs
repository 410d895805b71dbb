/*
 * Turns presses on a left or right button into hero movement: pressing sets that direction,
 * releasing sets None, and Move is called after each change.
 */
using UnityEngine;
using HutongGames.PlayMaker.Actions;

public class HeroControlButton : MonoBehaviour
{
	public bool isLeftButton = true;

	private HeroControl heroControl;
	private bool isReady;

	public bool disableControl = false;

	void Start()
	{
	}

	public HeroControl HeroController
	{
		get { return heroControl; }
		set
		{
			heroControl = value;
			if (heroControl != null)
			{
				isReady = true;
			}
		}
	}

	void OnPress(bool isPressed)
	{

		// Input is ignored while disableControl is set, or until the HeroController setter has
		// received a non-null value.
		if (!isReady || disableControl)
		{
			return;
		}

		if (isPressed)
		{
			if (isLeftButton)
			{
				heroControl.HeroMoveDirection = Character.Direction.Left;
			}
			else
			{
				heroControl.HeroMoveDirection = Character.Direction.Right;
			}
		}
		else
		{
			heroControl.HeroMoveDirection = Character.Direction.None;
		}

		heroControl.Move();
	}
}
