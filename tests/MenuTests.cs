/*
 * Drives the menu and scene-flow scripts over the stub's scene list: each test sets the build
 * order from Level.BuildScenes, adds the script under test to a new object, and then runs time
 * forward to see when a scene load, an animation state or a saved value shows up. Scene names are
 * read through SceneManager.GetActiveScene, and progress is saved through the static PlayerPrefs,
 * which the base constructor clears before every test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 15 to 23 of shared/jobs.md: the menus, scene loads and the scripts around them.
/// </summary>
public class MenuTests : EngineTest
{
    public MenuTests()
    {
        // LoadScene takes each build index from this list, and sceneCountInBuildSettings and
        // GetScenePathByBuildIndex read from it too.
        EngineLoop.BuildScenes = Level.BuildScenes;
    }

    [Fact]
    public void GoToWorldSavesTheWorldUndoesPauseAndMuteAndOpensLoadAfterTheExitAnimation()
    {
        SceneManager.LoadScene("MainMenu");
        GameObject menu = Level.Make("Menu", "Untagged", 0f, 0f);
        SceneController scenes = menu.AddComponent<SceneController>();
        scenes.menuAnimator = menu.AddComponent<MenuAnimator>();
        scenes.menuAnimator.animator = menu.AddComponent<Animator>();
        menu.SetActive(true);
        // Time, audio pause and volume are set to their stopped values first, so GoToWorld can be
        // seen to undo all three.
        Time.timeScale = 0f;
        AudioListener.pause = true;
        AudioListener.volume = 0f;

        scenes.GoToWorld(2);
        Assert.Equal((1f, false, 1f), (Time.timeScale, AudioListener.pause, AudioListener.volume));
        Assert.Equal("Exit", scenes.menuAnimator.animator.State);
        // The scene is still MainMenu after 54 steps and is Load after 66, so the load waits for
        // the Exit animation and comes between 0.9 and 1.1 s.
        Run(0.9f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Run(0.2f);
        Assert.Equal("Load", SceneManager.GetActiveScene().name);
        // World 2 should be saved and also passed to Load as the pending scene.
        Assert.Equal("2", SceneController.PendingSceneToLoad);
        Assert.Equal(2, PlayerPrefs.GetInt("CurrentWorld"));
    }

    [Fact]
    public void NextSceneFollowsTheBuildOrderAndMainMenuComesAfterTheLast()
    {
        SceneManager.LoadScene("1");
        Assert.Equal("2", NextScene());
        Assert.Equal("MainMenu", NextScene());
    }

    private static string NextScene()
    {
        new GameObject("Menu").AddComponent<SceneController>().GoToNextScene();
        // The scene must stay unchanged for 84 steps and then change within 12 more, which puts
        // the delay between 1.4 and 1.6 s.
        Run(1.4f);
        string before = SceneManager.GetActiveScene().name;
        Run(0.2f);
        Assert.NotEqual(before, SceneManager.GetActiveScene().name);
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void LoadOpensThePendingSceneElseTheSavedWorld()
    {
        PlayerPrefs.SetInt("CurrentWorld", 2);
        SceneController.PendingSceneToLoad = "1";
        // A pending scene ("1") should win over the saved world (2).
        Assert.Equal("1", OpenLoadScene());

        // Launch with nothing pending should open Load after up to 96 steps, and Load should then
        // fall back to the saved world 2.
        new GameObject("Menu").AddComponent<SceneController>().Launch();
        Run(1.6f);
        Assert.Equal("Load", SceneManager.GetActiveScene().name);
        Assert.Equal("2", OpenLoadScene());
    }

    private static string OpenLoadScene()
    {
        new GameObject("Load").AddComponent<LoadSceneController>();
        // The new object is active, so the stub sends Awake at once, and the scene should have
        // changed 66 steps later.
        Run(1.1f);
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void WorldButtonsOpenUpToTheHighestUnlockedWorld()
    {
        GameObject menu = Level.Make("Worlds", "Untagged", 0f, 0f);
        Button[] buttons = { menu.AddComponent<Button>(), menu.AddComponent<Button>(), menu.AddComponent<Button>() };
        WorldMenu worlds = menu.AddComponent<WorldMenu>();
        worlds.worldButtons = buttons;
        menu.SetActive(true);
        Run(0.1f);
        Assert.True(PlayerPrefs.HasKey("MaxUnlockedWorld"));
        // With no save, the menu should write MaxUnlockedWorld and open only the first button;
        // setting it to 2 and refreshing should open two.
        Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.interactable));

        PlayerPrefs.SetInt("MaxUnlockedWorld", 2);
        worlds.UpdateWorldButtons();
        Assert.Equal(new[] { true, true, false }, buttons.Select(b => b.interactable));
    }

    [Fact]
    public void SettingsFillAndApplySavedValuesSetTheMixerInDecibelsAndSaveToDisk()
    {
        // The save file is deleted first, so its absence after the changes below shows that they
        // are not written to disk until Save is called.
        File.Delete(PlayerPrefs.FilePath);
        PlayerPrefs.SetFloat("MusicVolume", 0.1f);
        Screen.fullScreen = false;
        GameObject menu = Level.Make("Settings", "Untagged", 0f, 0f);
        SettingsMenu settings = menu.AddComponent<SettingsMenu>();
        settings.musicSlider = menu.AddComponent<Slider>();
        settings.sfxSlider = menu.AddComponent<Slider>();
        settings.fullscreenToggle = menu.AddComponent<Toggle>();
        settings.mixer = new AudioMixer();
        menu.SetActive(true);
        Run(0.1f);
        // Music comes from the save (0.1) and SFX falls back to 1 with no saved key. Fullscreen
        // should come out on, even though the screen was set windowed.
        Assert.Equal((0.1f, 1f, true), (settings.musicSlider.value, settings.sfxSlider.value, settings.fullscreenToggle.isOn));
        Assert.True(Screen.fullScreen);
        settings.mixer.GetFloat("MusicVolume", out float music);
        // The mixer gets 20 times log10 of the slider value: 0.1 gives -20 dB.
        Assert.Equal(-20f, music, 3);

        settings.sfxSlider.value = 0.5f;
        settings.fullscreenToggle.isOn = false;
        settings.mixer.GetFloat("SFXVolume", out float sfx);
        // 0.5 gives 20 times log10(0.5), about -6.0206 dB, and the value is saved to prefs without
        // being written to disk.
        Assert.Equal(-6.0206f, sfx, 3);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.False(Screen.fullScreen);
        Assert.False(File.Exists(PlayerPrefs.FilePath));

        settings.Save();
        Assert.Contains("SFXVolume", File.ReadAllText(PlayerPrefs.FilePath));
    }

    [Fact]
    public void SplashPlaysItsAnimationThenTheJingleThenOpensMainMenu()
    {
        SceneManager.LoadScene("Splash");
        GameObject go = Level.Make("Splash", "Untagged", 0f, 0f);
        SplashSceneController splash = go.AddComponent<SplashSceneController>();
        splash.animator = go.AddComponent<Animator>();
        splash.jingle = new AudioClip();
        go.SetActive(true);
        Run(0.1f);
        Assert.Equal("Splash", splash.animator.State);
        Assert.Empty(go.GetComponent<AudioSource>().Played);

        // The jingle should start between 6 and 15 steps, that is between 0.1 and 0.25 s. MainMenu
        // should open between 117 and 123 steps, that is between 1.95 and 2.05 s.
        Run(0.15f);
        Assert.Same(splash.jingle, Assert.Single(go.GetComponent<AudioSource>().Played).clip);
        Run(1.7f);
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Run(0.1f);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TutorialStepsOnEachSpaceThenHidesAndStops()
    {
        GameObject panel = new GameObject("Tutorial");
        Animator animator = panel.AddComponent<Animator>();
        panel.SetActive(false);
        GameObject go = Level.Make("TutorialManager", "Untagged", 0f, 0f);
        TutorialManager tutorial = go.AddComponent<TutorialManager>();
        tutorial.tutorialObject = panel;
        go.SetActive(true);
        Run(0.1f);
        Assert.True(panel.activeSelf);

        List<string> steps = new List<string> { animator.State };
        for (int i = 0; i < 2; i++)
        {
            Tap(KeyCode.Space);
            steps.Add(animator.State);
        }

        // The first state plus one state per Space gives three, which must match animationStates
        // exactly, so a third Space runs past the end and should hide the panel and disable the
        // manager.
        Assert.Equal(tutorial.animationStates, steps);
        Tap(KeyCode.Space);
        Assert.False(panel.activeSelf);
        Assert.False(tutorial.enabled);
    }

    [Fact]
    public void OneBackgroundSurvivesLoadsScrollsWrappingAndShowsOnlyInAllowedScenes()
    {
        ScrollingBG background = Background();
        Material material = background.GetComponent<Renderer>().material;
        Run(1f);
        Assert.Equal(0.5f, material.mainTextureOffset.x, 3);
        Run(1.2f);
        // At 0.5 a second, 60 steps give 0.5, and 132 steps give 1.1, which wraps to 0.1.
        Assert.Equal(0.1f, material.mainTextureOffset.x, 3);

        SceneManager.LoadScene("1");
        // Scene 1 is not in allowedScenes, so the background hides. Back in MainMenu it shows
        // again with its offset reset to 0.
        Assert.False(background.gameObject.activeSelf);
        SceneManager.LoadScene("MainMenu");
        Assert.True(background.gameObject.activeSelf);
        Assert.Equal(0f, material.mainTextureOffset.x);

        ScrollingBG copy = Background();
        Run(0.1f);
        // A second background should destroy itself and leave the first one alive.
        Assert.True(copy == null);
        Assert.True(background != null);
    }

    private static ScrollingBG Background()
    {
        GameObject go = Level.Make("Background", "Untagged", 0f, 0f);
        ScrollingBG background = go.AddComponent<ScrollingBG>();
        Level.SetSerialized(background, "bgRenderer", go.AddComponent<Renderer>());
        background.speed = 0.5f;
        background.allowedScenes = new[] { "MainMenu" };
        go.SetActive(true);
        return background;
    }

    [Fact]
    public void QuitGameQuitsTheApplication()
    {
        // QuitRequested is static, so it is cleared first and only this call can set it.
        Application.QuitRequested = false;
        new GameObject("Quit").AddComponent<QuitScript>().QuitGame();
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void SurveyOpensTheSurveyAddress()
    {
        new GameObject("Survey").AddComponent<SurveyRedirect>().SurveyRedirectFunction();
        Assert.Equal("https://survey.example/feedback", Application.OpenedURL);
    }
}
