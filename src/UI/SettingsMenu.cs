/*
 * Keeps the music and sound sliders, the audio mixer and the saved preferences in step. Start
 * shows the saved values, defaulting to 1, without firing change events, so the mixer is not set
 * there. The update methods push the slider value to the mixer in decibels and save the raw value.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace UI
{
    public class SettingsMenu : MonoBehaviour
    {
        [field: SerializeField]
        public AudioMixer AudioMixer { get; set; }

        [field: SerializeField]
        public Slider MusicSlider { get; set; }

        [field: SerializeField]
        public Slider SoundsSlider { get; set; }

        public void Start()
        {
            float musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1);
            float soundsVolume = PlayerPrefs.GetFloat("SoundsVolume", 1);

            MusicSlider.SetValueWithoutNotify(musicVolume);
            SoundsSlider.SetValueWithoutNotify(soundsVolume);
        }

        public void UpdateMusicVolume()
        {
            var volume = MusicSlider.value;

            AudioMixer.SetFloat("MusicVolume", NormalizeVolume(volume));
            PlayerPrefs.SetFloat("MusicVolume", volume);
        }

        public void UpdateSoundsVolume()
        {
            var volume = SoundsSlider.value;

            AudioMixer.SetFloat("SoundsVolume", NormalizeVolume(volume));
            PlayerPrefs.SetFloat("SoundsVolume", volume);
        }

        static float NormalizeVolume(float volume)
        {
            // 0 maps to -80 dB; any other value is mapped linearly onto -20 to 0 dB, so 0.5 gives
            // -10, and Mathf.Lerp clamps inputs outside 0 to 1.
            return volume is 0 ? -80 : Mathf.Lerp(-20, 0, volume);
        }
    }
}
