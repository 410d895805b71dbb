using UnityEngine;

/// <summary>
/// A reset clock stands at zero until PauseTimer starts it; PauseTimer then pauses and resumes it.
/// With a TimeLimit above zero the clock stops at the limit, and IsTimeUp tells that it is there.
/// </summary>
public class GameTimer : MonoBehaviour
{
	private float ellapsedTime;
	private float timeLimit;
	private bool running;

	public float TimeLimit
	{
		get { return timeLimit; }
		set { timeLimit = value; }
	}

	public float EllapsedTime
	{
		get { return ellapsedTime; }
		set { ellapsedTime = value; }
	}

	/// <summary>
	/// The elapsed time as "m:ss", e.g. 85 seconds gives "1:25".
	/// </summary>
	public string FormatTime
	{
		get
		{
			int minute = (int)ellapsedTime / 60;
			return minute.ToString("0") + ":" + ((int)ellapsedTime - 60 * minute).ToString("00");
		}
	}

	void Update()
	{
		if (running)
		{
			ellapsedTime += Time.deltaTime;
			if (IsTimeUp())
			{
				ellapsedTime = timeLimit;
			}
		}
	}

	public void ResetTimer()
	{
		ellapsedTime = 0;
		running = false;
	}

	public void PauseTimer()
	{
		running = !running;
	}

	public void StopTimer()
	{
		running = false;
	}

	public bool IsTimeUp()
	{
		return timeLimit > 0 && ellapsedTime >= timeLimit;
	}

	public float GetTimeBaseOnSecond()
	{
		return ellapsedTime;
	}
}
