/*
 * Binds a slider to one mixer group's exposed volume parameter, named after the group plus
 * "Volume". The slider works in linear gain and the mixer in decibels, so values are converted
 * both ways: slider changes set the mixer, and enabling reads the mixer back into the slider.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
[ExecuteAlways]
public class AudioVolumeInput : MonoBehaviour
{
    [SerializeField] private UnityEngine.Audio.AudioMixerGroup _audioMixerGroup;
    private Slider _slider;
    private string AudioMixerFieldName => $"{_audioMixerGroup.name}Volume";

    private void Awake()
    {
        _slider = GetComponent<Slider>();

        // A gain of zero would give minus infinity in Log10, so the slider stops at 0.0001, which
        // is 20 × -4 = -80 dB.
        _slider.minValue = 0.0001f;
        // 0 dB converts to a gain of 1, the slider's full-volume position.
        _slider.value = DecibelToGain(0f);
    }

    private void OnEnable()
    {
        _slider.onValueChanged.AddListener(OnValueChanged);

        float volume;
        _audioMixerGroup.audioMixer.GetFloat(AudioMixerFieldName, out volume);
        // Shows the volume the mixer keeps, e.g. when the menu opens again.
        _slider.value = DecibelToGain(volume);
    }

    private void OnDisable()
    {
        _slider.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void OnValueChanged(float value)
    {
        _audioMixerGroup.audioMixer.SetFloat(AudioMixerFieldName, GainToDecibel(value));
    }

    private float DecibelToGain(float decibel)
    {
        return Mathf.Pow(10, decibel / 20);
    }

    private float GainToDecibel(float gain)
    {
        return 20 * Mathf.Log10(gain);
    }
}
