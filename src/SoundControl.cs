/*
 * Per-scene sound settings that register with the shared audio manager and play clips from two
 * arrays filled in the inspector. Start reloads the volume and can log every AudioListener in the
 * scene. It starts the background music when enabled and then sets itself as
 * Manager.Audio.SoundControl. Effect requests pass an enum value or an index that is checked
 * against the array length, and playback exceptions are caught and logged rather than passed on.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{
	public enum CommonSFX
	{
		PopupClose,
		AlertSound,
		Button01,
		Button02,
	}

	public enum LobbySFX
	{
		Ready,
	}

	public enum UpgradeSFX
	{
		PurchaseSuccess,
		UnlockItem,
	}

	public enum InGameSFX
	{
		Victory,
		Fail,
		Summon,
		PickCoin,
		PickMP,
		PickGem,
		PickItem,
		Heal,
		MPLevelUp,

		Error,
	}

	/// <summary>
	/// Indexed by the CommonSFX value, so the array order must match the enum order.
	/// </summary>
	[SerializeField] private AudioClip[] CommonSFXList;
	[SerializeField] private AudioClip[] SFXList;

	[SerializeField] private AudioClip bgmSound;

	public AudioClip BgmSound{
		get{return bgmSound;}
		set{bgmSound = value;}
	}

	[SerializeField] private bool checkAudioListener;
	[SerializeField] private bool automaticalPlayBGM;

	#region Call in other script

	public void Start()
	{
		Manager.Audio.ReloadSoundVolume();
		if(checkAudioListener)
		{
			Debug.Log("--- Check audio listener in " + Manager.SceneManager.CurrentScene);
			foreach(AudioListener l in FindObjectsOfType(typeof(AudioListener)) as AudioListener[])
			{
				Debug.Log(l.name);
			}
		}
		if(bgmSound != null && automaticalPlayBGM)
		{
			Manager.Audio.PlayBackgroundMusic(bgmSound);
		}

		Manager.Audio.SoundControl = this;
	}

	public void OnEnable()
	{
	// With both conditions met, music is also requested on every enable, so it is requested twice
	// when the object first appears, since OnEnable runs before Start.
	if(bgmSound != null && automaticalPlayBGM)
		{
			Manager.Audio.PlayBackgroundMusic(bgmSound);
		}
	}

	public void OnDisable()
	{
	}

	public void PlayBGMWithVolume(float volume)
	{
		Manager.Audio.PlayBackgroundMusic(bgmSound, volume);
	}

	public void PlayCommonSFX(CommonSFX sfx)
	{
		if (CommonSFXList.Length > (int)sfx)
			PlaySFX(CommonSFXList[(int)sfx], false);
	}

	public void PlayCommonSFX(CommonSFX sfx, float volume)
	{
		if (CommonSFXList.Length > (int)sfx)
			PlaySFX(CommonSFXList[(int)sfx], false, volume);
	}

	public void PlaySFX(int sfx)
	{
		PlaySFX(sfx, false);
	}

	public void PlaySFX(int sfx, bool loop)
	{
		// An index at or past the array length is ignored with no sound and no log, e.g. index 3
		// with a three-clip list.
		if (SFXList.Length > sfx)
			PlaySFX(SFXList[sfx], loop);
	}

	public void PlaySFX(int sfx, float volume)
	{
		if (SFXList.Length > sfx)
			PlaySFX(SFXList[sfx], false, volume);
	}

	private void PlaySFX(AudioClip clip, bool loop)
	{
		try
		{
			Manager.Audio.Play(clip, loop);
		}
		catch(System.Exception e)
		{
			// The clip itself is logged, so a null clip does not throw again from the catch.
			Debug.Log("** EXCEPTION " + e.Message + "\n" + Manager.SceneManager.CurrentScene+" Fail to play SFX : "+clip);
		}
	}
	
	private void PlaySFX(AudioClip clip, bool loop, float volume)
	{
		try
		{
			Manager.Audio.Play(clip, loop,  Vector3.zero, volume);
		}
		catch(System.Exception e)
		{
			Debug.Log("** EXCEPTION " + e.Message + "\n" + Manager.SceneManager.CurrentScene+" Fail to play SFX : "+clip);
		}
	}
	
	#endregion
}
