using UnityEngine;

/// <summary>
/// Steps the UISprite on its object through its frames, forwards or back and forth, once or looping.
/// </summary>
public class UISpriteAnimationAdvanced : MonoBehaviour
{
	public enum AnimationMode
	{
		Forward,
		PingPong,
	}

	public AnimationMode mode = AnimationMode.Forward;
	public bool loop = true;
	public int framesPerSecond = 10;
	/// <summary>
	/// The frames' sprite names in order, e.g. "tap01", "tap02".
	/// </summary>
	public string[] frames = new string[0];

	private UISprite sprite;
	private int step;			// position in one pass: Forward 0..n-1, PingPong 0..2n-3
	private float elapsed;
	private float lastReal;

	void OnEnable()
	{
		sprite = GetComponent<UISprite>();
		step = 0;
		elapsed = 0f;
		// Real time, as the interface's tweens, so the pointer still moves while the game is paused.
		lastReal = Time.realtimeSinceStartup;
		ShowFrame();
	}

	void Update()
	{
		float now = Time.realtimeSinceStartup;
		elapsed += now - lastReal;
		lastReal = now;

		int pass = mode == AnimationMode.PingPong ? 2 * frames.Length - 2 : frames.Length;
		float frameTime = 1f / framesPerSecond;
		while (elapsed >= frameTime)
		{
			elapsed -= frameTime;
			step++;
			if (step >= pass)
			{
				if (!loop)
				{
					// Forward stops on its last frame, PingPong back on its first.
					step = mode == AnimationMode.PingPong ? 0 : frames.Length - 1;
					ShowFrame();
					enabled = false;
					return;
				}
				step = 0;
			}
		}
		ShowFrame();
	}

	void ShowFrame()
	{
		sprite.spriteName = frames[step < frames.Length ? step : 2 * frames.Length - 2 - step];
	}
}
