/*
 * Plays the music and sound effects through one shared AudioSource and drives a mute button. Awake
 * starts a coroutine that plays the intro clip once and then switches the same source to the
 * looping track, and it wires the mute button. Effects use PlayOneShot, so they layer over the
 * music without replacing the source's clip.
 */
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioManager : Singleton<AudioManager>
{
    public AudioClip Intro;
    public AudioClip Loop;
    public AudioSource Source;

    public Button MuteButton;
    public Image MuteButtonImage;
    public Sprite SoundOff;
    public Sprite SoundOn;

    public AudioClip ButtonPress;
    public AudioClip[] Move;
    public AudioClip[] Church;
    public AudioClip[] Eat;
    public AudioClip DeathEaten;
    public AudioClip DeathFaith;

    protected override void Awake()
    {
        base.Awake();

        Timing.RunCoroutine(MusicHandle());

        MuteButton.onClick.AddListener(ToggleHandle);
    }

    public void PlayDeath(bool eaten)
    {
        Source.PlayOneShot(eaten ? DeathEaten : DeathFaith);
    }

    public void PlayButtonPress()
    {
        Source.PlayOneShot(ButtonPress);
    }

    public void PlayChurch()
    {
        // Random.Range with int bounds excludes the maximum, so any Church clip can be picked and
        // none past the end.
        Source.PlayOneShot(Church[Random.Range(0, Church.Length)]);
    }

    public void PlayMove(int level)
    {
        // Level is 1-based: level 1 plays Move[0], and 0 or anything above Move.Length indexes
        // outside the array.
        Source.PlayOneShot(Move[level - 1]);
    }

    public void PlayEat(int level)
    {
        Source.PlayOneShot(Eat[level - 1]);
    }

    private void ToggleHandle()
    {
        // Muting goes through the global AudioListener.volume, so it silences music and effects
        // alike; any volume other than exactly 0 counts as unmuted.
        if (AudioListener.volume == 0)
        {
            AudioListener.volume = 1f;
            MuteButtonImage.sprite = SoundOn;
        }
        else
        {
            AudioListener.volume = 0f;
            MuteButtonImage.sprite = SoundOff;
        }
    }

    private IEnumerator<float> MusicHandle()
    {
        Source.clip = Intro;
        Source.loop = false;
        Source.Play();

        // Waits for the intro's length in seconds, so the loop starts right where the intro ends.
        yield return Timing.WaitForSeconds(Intro.length);

        Source.clip = Loop;
        Source.loop = true;
        Source.Play();
    }
}
