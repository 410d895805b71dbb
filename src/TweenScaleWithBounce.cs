using UnityEngine;

/// <summary>
/// The popups' tween: scales its object in from nothing with a bounce past full size, or out again
/// along the same curve when reversed.
/// </summary>
public class TweenScaleWithBounce : UITweener
{
	private const float OVERSHOOT = 1.70158f;	// about 10 % past full size at the top of the bounce

	/// <summary>
	/// False plays the scale-in, true the scale-out.
	/// </summary>
	public bool reverseTween;

	protected override void OnUpdate(float f)
	{
		float t = (reverseTween ? 1f - f : f) - 1f;
		cachedTransform.localScale = Vector3.one * (t * t * ((OVERSHOOT + 1f) * t + OVERSHOOT) + 1f);
	}
}
