/*
 * Plays background music on one shared AudioSource and plays sound effects on short-lived objects.
 * The music source is static and is made by the first PlayBackgroundMusic call on an object kept
 * across scene loads, so every AudioManager in every scene drives the same source.
 * ResumeBackgroundMusic and StopBackgroundMusic do nothing until that source exists. Overloads
 * without a volume use the cached music and effect levels, which hold the defaults until Start or
 * ReloadSoundVolume copies them from the user profile.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {

	private SoundControl soundControl;
    private static AudioSource backgroundMusic;
	
	public const float DEFAULT_SFX_VOL = 1f;
    public const float DEFAULT_BGM_VOL = 0.25f;
	
	private float currentBGMVolume = DEFAULT_BGM_VOL;
	private float currentSFXVolume = DEFAULT_SFX_VOL;
	
	public SoundControl SoundControl{
		get{ return soundControl; }
		set{ soundControl = value; }
	}
	
    public void ResumeBackgroundMusic()
    {
        if (backgroundMusic != null)
        {
            backgroundMusic.Play();
        }
    }
	
	public void StopBackgroundMusic()
    {
        if (backgroundMusic != null)
        {
            backgroundMusic.Stop();
        }
    }

	void Start()
	{
		ReloadSoundVolume();
	}
	
	public void ReloadSoundVolume()
	{
		// Later Play calls pick up the new levels; effects already playing keep the volume they
		// started with.
		currentBGMVolume = Manager.UserProfileManager.BackgroundMusicVolume;
		currentSFXVolume = Manager.UserProfileManager.SoundEffectVolume;
	}
	
	public AudioSource PlayBackgroundMusic(AudioClip clip)
	{
		return PlayBackgroundMusic(clip, currentBGMVolume);
	}

    public AudioSource PlayBackgroundMusic(AudioClip clip, bool loop)
    {
        return PlayBackgroundMusic(clip, currentBGMVolume, loop);
    }
	
    public AudioSource PlayBackgroundMusic(AudioClip clip, float volume)
    {
		// Pitch 1 and looping are the defaults here.
		return PlayBackgroundMusic(clip, volume, 1f, true);
    }

    public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, bool loop)
    {
        return PlayBackgroundMusic(clip, volume, 1f, loop);
    }

    public AudioSource PlayBackgroundMusic(AudioClip clip, float volume, float pitch, bool loop)
    {
        if (backgroundMusic == null)
        {
            GameObject music = new GameObject("Background Music");
            DontDestroyOnLoad(music);
            backgroundMusic = music.AddComponent<AudioSource>();
            backgroundMusic.loop = loop;
        }

        // Settings are applied again only when the clip or the volume differs, so a call that
        // changes only loop or pitch, with the same clip and volume, leaves the old loop and pitch
        // in place.
        if (backgroundMusic.clip != clip || backgroundMusic.volume != volume)
        {
            backgroundMusic.clip = clip;
            backgroundMusic.loop = loop;
            backgroundMusic.volume = volume;
            backgroundMusic.pitch = pitch;
        }

        // A source that is already playing is not restarted, so asking again for the current clip
        // lets it carry on.
        if (!backgroundMusic.isPlaying)
        {
            backgroundMusic.enabled = true;
            backgroundMusic.Play();
        }

        return backgroundMusic;
    }

	public AudioSource Play(AudioClip clip)
	{
		return Play(clip, false);
	}
	
    public AudioSource Play(AudioClip clip, bool loop)
    {
        // Vector3.zero places the effect at the world origin.
        return Play(clip, loop, Vector3.zero);
    }
	
    public AudioSource Play(AudioClip clip, bool loop, Vector3 position)
    {
        return Play(clip, loop, position, currentSFXVolume);
    }

    public AudioSource Play(AudioClip clip, bool loop, Vector3 position, float volume)
    {
        return Play(clip, loop, position, volume, 1f);
    }

    /// <summary>
    /// Makes a new object for each sound. Non-looping ones are destroyed once the clip has played at its pitch.
    /// Looping ones live until the caller destroys them. A null clip throws on clip.name.
    /// </summary>
    public AudioSource Play(AudioClip clip, bool loop, Vector3 position, float volume, float pitch)
    {
        GameObject aGameObject = new GameObject("Audio: " + clip.name);
        aGameObject.transform.position = position;
        AudioSource source = aGameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.Play();

        // For example, a 2 second clip at pitch 0.5 is destroyed after 4 seconds, and a negative
        // pitch uses its absolute value.
        if (loop)
        {
            source.loop = loop;
        }else
        {
            // The clip plays for its length over the pitch, so a slowed sound is heard to its end.
            GameObject.Destroy(aGameObject, clip.length / Mathf.Abs(pitch));
        }

        return source;
    }
 }
