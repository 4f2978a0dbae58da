/*
 * Persistent full-screen fade. FadeOut ramps a black image from clear to opaque and FadeIn ramps
 * it back, each over _duration seconds. Afterwards the canvas is hidden and the optional callback
 * runs. LevelManager loads the next scene from FadeOut's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SceneTransitionController : MonoSingleton<SceneTransitionController>
{
    [SerializeField] private float _duration = 2;
    [SerializeField] private Canvas _canvas;
    [SerializeField] private Image _image;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void FadeOut(Action complete)
    {
        _canvas.gameObject.SetActive(true);
        StartCoroutine(Fade(0, 1, complete));
    }

    public void FadeIn(Action complete)
    {
        _canvas.gameObject.SetActive(true);
        StartCoroutine(Fade(1, 0, complete));
    }

    private IEnumerator Fade(float fromAlpha, float toAlpha, Action complete)
    {
        float timeCompleted = 0;
        while (timeCompleted < _duration)
        {
            // The blend factor is elapsed time over duration, e.g. 1 s into a 2 s fade gives alpha
            // 0.5.
            _image.color = Color.Lerp(new Color(0, 0, 0, fromAlpha), new Color(0, 0, 0, toAlpha),
                timeCompleted / _duration);

            timeCompleted += Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        // The canvas is hidden after either direction, so after a fade-out the overlay stays off
        // until the next fade turns it on.
        _canvas.gameObject.SetActive(false);
        complete?.Invoke();
    }
}
