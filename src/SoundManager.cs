/*
 * Plays named clips from Resources as children of this object and scales every tracked source, and
 * the music, by a shared volume saved in PlayerPrefs. A volume change divides out the old factor
 * and multiplies in the new one, so each source keeps its own base volume. Update destroys sources
 * that have finished playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour 
{
    public List<AudioSource> sounds;
    public static float soundVolume = 1;
    public AudioSource music;

    void Start () 
    {
        sounds = new List<AudioSource>();

        EventDispatcher.Add(EventName.SoundVolume, SoundVolume);
        EventDispatcher.Add(EventName.SoundPlay, SoundPlay);
        EventDispatcher.Add(EventName.SoundStop, SoundStop);

        soundVolume = PlayerPrefs.GetFloat("soundVolume", 1);
        music.volume *= soundVolume;
        // The handler divides out and reapplies the same factor, so the music stays at its base
        // volume times soundVolume; the handler also starts the music.
        EventDispatcher.SendEvent(EventName.SoundVolume, soundVolume);
    }

    void SoundVolume(object[] args) 
    {
        foreach (AudioSource s in sounds)
            s.volume /= soundVolume;
        music.volume /= soundVolume;

        soundVolume = (float)args[0];
        // The floor keeps the next division nonzero. For example, base 0.8 at volume 0.5 plays at
        // 0.4, and switching to 1 gives 0.4/0.5·1 = 0.8. A requested 0 becomes 0.001 and sets
        // SynthMain.mute.
        if (soundVolume < 0.001f) soundVolume = 0.001f;

        SynthMain.mute = soundVolume < 0.01f;

        foreach (AudioSource s in sounds)
            s.volume *= soundVolume;
        music.volume *= soundVolume;
        if (!music.isPlaying) music.Play();

        PlayerPrefs.SetFloat("soundVolume", soundVolume);
        PlayerPrefs.Save();
    }

    void SoundPlay(object[] args) 
    {
        string soundName = (string)args[0];
        float delay = 0;
        if (args.Length > 1) 
            delay = (float)args[1];

        DebugLog.Write(DebugLogType.Sound, soundName + " " + delay);

        AudioSource prefab = Resources.Load<AudioSource>("Sounds/" + soundName);
        if (prefab != null) 
        {
            AudioSource source = Caltevex.Lib.AddObject<AudioSource>(prefab, transform);
            source.name = soundName;
            sounds.Add(source);
            source.volume *= soundVolume;
            source.PlayDelayed(delay);
        }
    }

    void SoundStop(object[] args) 
    {
        string soundName = (string)args[0];

        // Only the first playing child with that name is stopped.
        foreach (Transform t in transform)
        {
            if (t.name == soundName && t.GetComponent<AudioSource>().isPlaying) 
            {
                t.GetComponent<AudioSource>().Stop();
                break;
            }
        }
    }

    void Update () 
    {
        foreach (AudioSource s in sounds) {
            if (!s.isPlaying) {
                // At most one finished source is removed per frame, and the method returns at once
                // because the list cannot change during the foreach.
                sounds.Remove(s);
                Destroy(s.gameObject);
                return;
            }
        }
    }
}
