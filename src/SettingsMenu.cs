/*
 * Loads the saved music, effects and fullscreen settings into the UI and the audio mixer on start.
 * After that it keeps the mixer, the screen and PlayerPrefs in step as the controls change, but
 * values are written to disk only by Save.
 */
using UnityEngine;
using UnityEngine.UI; 
using UnityEngine.Audio; 

public class SettingsMenu : MonoBehaviour
{
    [Header("UI")]
    public Slider musicSlider;
    public Slider sfxSlider;
    public Toggle fullscreenToggle;

    [Header("Audio")]
    public AudioMixer mixer;

    void Start()
    {
        // Runs before the listeners are added, so setting the control values here does not call
        // the setters through them; the setters are called directly afterwards.
        LoadSettings();

        musicSlider.onValueChanged.AddListener(SetMusicVolume);
        sfxSlider.onValueChanged.AddListener(SetSFXVolume);
        fullscreenToggle.onValueChanged.AddListener(SetFullscreen);
    }

    public void SetMusicVolume(float value)
    {
        // Turns the linear slider value into decibels: 1 gives 0 dB, 0.5 about -6 dB, and 0.1
        // gives -20 dB.
        mixer.SetFloat("MusicVolume", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("MusicVolume", value);
    }

    public void SetSFXVolume(float value)
    {
        mixer.SetFloat("SFXVolume", Mathf.Log10(value) * 20);
        PlayerPrefs.SetFloat("SFXVolume", value);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
        PlayerPrefs.SetInt("Fullscreen", isFullscreen ? 1 : 0);
    }

    void LoadSettings()
    {
        float music = PlayerPrefs.GetFloat("MusicVolume", 1f);
        float sfx = PlayerPrefs.GetFloat("SFXVolume", 1f);
        int fullscreen = PlayerPrefs.GetInt("Fullscreen", 1);

        musicSlider.value = music;
        sfxSlider.value = sfx;
        fullscreenToggle.isOn = fullscreen == 1;

        SetMusicVolume(music);
        SetSFXVolume(sfx);
        SetFullscreen(fullscreen == 1);
    }

    public void Save()
    {
        PlayerPrefs.Save(); 
    }
}
