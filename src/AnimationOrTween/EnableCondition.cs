/*
 * Two choices: do nothing, or enable and then play.
 */
using UnityEngine;

namespace AnimationOrTween {
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay,
	}
}
