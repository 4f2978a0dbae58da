/*
 * Plays clip 0 once when enabled, then keeps playing random clips from the list without repeating
 * the clip just played, unless the list holds a single clip. The object is kept across scene
 * loads, but with an empty list nothing plays and it is not kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MusicController : MonoSingleton<MusicController>
{

    [SerializeField] private AudioClip[] _clips;
    private AudioSource _audioSource;
    private int _currentlyPlaying = 0;

    void OnEnable()
    {
        _audioSource = GetComponent<AudioSource>();
        if (_clips.Length == 0)
        {
            Debug.LogWarning("No clips registered in Music Controller");
            return;
        }
        StartCoroutine("FirstSongThenContinueCoroutine");
        DontDestroyOnLoad(gameObject);
    }

    IEnumerator FirstSongThenContinueCoroutine()
    {
        PlayClip(0);


        // Waits for the clip to finish playing before the loop takes over.
        yield return new WaitUntil(() => !_audioSource.isPlaying);


        // Yielding the inner coroutine runs its endless loop as part of this one.
        yield return MusicLoopCoroutine();
    }

    IEnumerator MusicLoopCoroutine()
    {
        while (true)
        {
            PlayRandomClip();

            yield return new WaitUntil(() => !_audioSource.isPlaying);
        }
    }

    private void PlayRandomClip()
    {
        int i = _currentlyPlaying;
        // Redraws until the index differs from the current clip; with a single clip the condition
        // fails at once and that clip plays again.
        for (; i == _currentlyPlaying && _clips.Length != 1; i = Random.Range(0, _clips.Length)) { }

        PlayClip(i);
    }

    private void PlayClip(int index)
    {
        _currentlyPlaying = index;
        _audioSource.clip = _clips[index];
        _audioSource.Play();
    }
}
