/*
 * Plays named one-shot sound effects from a clip list loaded from Resources, and plays music
 * through an AudioSource on the main camera. Awake reads the effect and music volumes from
 * PlayerPrefs, and the setters write them back. Start builds a cooldown list parallel to the
 * manifest's sounds, Update counts it down, and PlaySound checks and sets it, so sounds can only
 * be played after Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    // Static

    public static SoundManager instance;

    // Cached References

    [Header("Music")]
    public AudioClip menuMusic;
    public AudioClip gameMusic;
    private AudioSource musicPlayer;

    private SoundManifest soundManifest;
    /// <summary>
    /// Each entry matches the manifest sound at the same index; a positive value blocks that sound
    /// for that many seconds.
    /// </summary>
    private List<float> cooldowns;

    // Configs

    [Header("Configs")]
    public float effectVolume = 1f;
    public float musicVolume = 1f;
    /// <summary>
    /// Music plays at musicVolume times this value, e.g. 1 × 0.4 = 0.4.
    /// </summary>
    public float uiVolumeMult = 0.4f;

    public string effectVolumeKey = "effect_volume";
    public string musicVolumeKey = "music_volume";

    // Unity Events

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // A main camera with an AudioSource must exist when Awake runs.
        musicPlayer = Camera.main.GetComponent<AudioSource>();

        // Initialize our volumes

        effectVolume = PlayerPrefs.GetFloat(effectVolumeKey, -1f);

        // The -1 default marks a key that was never saved, so the setter stores 1 as the first
        // value.
        if (effectVolume < 0f)
        {
            SetEffectVolume(1f);
        }

        musicVolume = PlayerPrefs.GetFloat(musicVolumeKey, -1f);

        if (musicVolume < 0f)
        {
            SetMusicVolume(1f);
        }

        // A saved volume is applied to the music player too.
        musicPlayer.volume = musicVolume * uiVolumeMult;
    }

    private void Start()
    {
        soundManifest = Resources.Load<SoundManifest>("Manifests/SoundManifest");
        cooldowns = new List<float>();

        for (int i = 0; i < soundManifest.sounds.Count; i++)
        {
            cooldowns.Add(0f);
        }
    }

    private void Update()
    {
        for (int i = 0; i < cooldowns.Count; i++)
        {
            // Unscaled time keeps cooldowns running even when Time.timeScale is zero.
            cooldowns[i] = Mathf.Max(cooldowns[i] - Time.unscaledDeltaTime, 0f);
        }

        // A music volume of zero or less stops playback on the next frame, even after a play call.
        if (musicVolume <= 0f && musicPlayer.isPlaying)
        {
            StopMusic();
        }
    }

    // Sounds

    public void SetEffectVolume(float volume)
    {
        effectVolume = Mathf.Max(volume, 0f);
        PlayerPrefs.SetFloat(effectVolumeKey, volume);
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = Mathf.Max(volume, 0f);
        musicPlayer.volume = musicVolume * uiVolumeMult;
        PlayerPrefs.SetFloat(musicVolumeKey, volume);
    }

    public float GetUIVolume()
    {
        return effectVolume * uiVolumeMult;
    }

    public int GetSoundIndex(string name)
    {
        // Gives the index of the first clip with that name, or -1 when none matches.
        return soundManifest.sounds.IndexOf(soundManifest.sounds.Find(clip => clip.name == name));
    }

    public bool isCooling(string name)
    {
        int index = GetSoundIndex(name);
        if (index >= 0 && index < cooldowns.Count) {
            return cooldowns[index] > 0f;
        }
        return false;
    }

    public void PlaySound(string name, Vector3 position, float volume = -1f, float cooldown = 0f)
    {
        // A negative volume means "use effectVolume", so it is skipped while effects are muted; an
        // explicit zero volume is skipped too.
        if (name == string.Empty || (volume < 0f && effectVolume <= 0f) || volume == 0f || isCooling(name)) {
            return;
        }

        // Every clip with a matching name plays, but only the first one's slot takes the cooldown.
        for (int i = 0; i < soundManifest.sounds.Count; i++)
        {
            if (soundManifest.sounds[i].name == name)
            {
                AudioSource.PlayClipAtPoint(soundManifest.sounds[i], position, volume < 0f ? effectVolume : volume);
            }
        }

        if (cooldown > 0f) {
            int index = GetSoundIndex(name);
            if (index >= 0 && index < cooldowns.Count) {
                cooldowns[index] = cooldown;
            }
        }
    }

    // Music

    public void PlayMenuMusic()
    {
        musicPlayer.clip = menuMusic;
        musicPlayer.Play();
    }
    
    public void PlayGameMusic()
    {
        musicPlayer.clip = gameMusic;
        musicPlayer.Play();
    }

    public void StopMusic()
    {
        musicPlayer.Stop();
    }
}
