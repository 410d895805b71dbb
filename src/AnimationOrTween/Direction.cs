/*
 * Three play directions whose values are the signs -1, 0 and +1.
 */
using UnityEngine;

namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle	= 0,
		Forward	= 1,
	}
}
