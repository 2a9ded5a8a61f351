/*
 * Plays looping music and non-looping sounds through two AudioSources, choosing clips by array
 * index; Start applies saved volumes and starts the music.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource MusicSource;
    public AudioSource SoundSource;
    public AudioClip[] Musics;
    public AudioClip[] Sounds;

    void Start()
    {
        // Any nonzero saved music setting gives a fixed 0.4 volume; zero mutes the music.
        MusicSource.volume = PlayerPrefs.GetFloat("music", 1f) != 0 ? 0.4f : 0f;
        SoundSource.volume = PlayerPrefs.GetFloat("sfx", 1f);
        MusicSource.Play();
    }

    public void PlaySound(int index)
    {
        SoundSource.clip = Sounds[index];
        SoundSource.loop = false;
        SoundSource.Play();
    }

    public void PlayMusic(int index)
    {
        MusicSource.clip = Musics[index];
        MusicSource.loop = true;
        MusicSource.Play();
    }
}
