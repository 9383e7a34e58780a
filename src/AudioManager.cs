// AudioManager: sound effects, music loops by resource path and the background music, through AudioSources.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {
    private static AudioManager instance;
    private AudioSource effectSource;
    private AudioSource bgSource;
    private float bgVolume = 1f;
    /// <summary>
    /// One source per music path, so StopMusicByPath stops what that path started.
    /// </summary>
    private Dictionary<string, AudioSource> musics = new Dictionary<string, AudioSource>();

    /// <summary>
    /// Created on first use, kept across scenes.
    /// </summary>
    public static AudioManager Instance {
        get {
            if (!instance) {
                GameObject go = new GameObject("AudioManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<AudioManager>();
            }
            return instance;
        }
    }

    public float bgMusicVolume {
        get { return bgVolume; }
        set {
            bgVolume = value;
            if (bgSource) bgSource.volume = value;
        }
    }

    /// <summary>
    /// Plays a clip from Resources once, after delay seconds when delay is positive.
    /// </summary>
    public void PlaySoundEffect(string path, float volume = 1f, float delay = 0f) {
        if (delay > 0f) {
            StartCoroutine(PlaySoundLater(path, volume, delay));
            return;
        }
        if (!effectSource) effectSource = gameObject.AddComponent<AudioSource>();
        effectSource.PlayOneShot(Resources.Load<AudioClip>(path), volume);
    }

    private IEnumerator PlaySoundLater(string path, float volume, float delay) {
        yield return new WaitForSeconds(delay);
        PlaySoundEffect(path, volume);
    }

    /// <summary>
    /// Plays a clip from Resources on that path's own source (restarting it); stopOthers first
    /// stops the other music.
    /// </summary>
    public void PlayMusic(string path, float volume = 1f, bool loop = true, bool stopOthers = false) {
        AudioSource source;
        if (stopOthers) {
            foreach (AudioSource other in musics.Values) other.Stop();
        }
        if (!musics.TryGetValue(path, out source) || !source) {
            source = gameObject.AddComponent<AudioSource>();
            musics[path] = source;
        }
        source.clip = Resources.Load<AudioClip>(path);
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path) {
        AudioSource source;
        if (musics.TryGetValue(path, out source) && source) {
            source.Stop();
        }
    }

    public void PlayBgMusic(AudioClip clip, bool loop) {
        if (!bgSource) bgSource = gameObject.AddComponent<AudioSource>();
        bgSource.clip = clip;
        bgSource.loop = loop;
        bgSource.volume = bgVolume;
        bgSource.Play();
    }
}
