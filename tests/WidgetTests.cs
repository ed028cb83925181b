/*
 * Tests UI widgets either by pressing scene buttons through the host or by building throwaway
 * objects with Build, then stepping frames and checking time scale, audio sources, heard events
 * and which objects are active. The settings, pause and blackout tests check the shared
 * Time.timeScale, audio volumes and quality level. The tooltip test sets Time.timeScale to 0.5 and
 * resets it to 1 itself before moving on to the sequencer and the fading text.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using LandeLor;
using UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : GameTest
{
    // An inactive object gets its components and fields first, as a scene file would hold them.
    static GameObject Build(string name, System.Action<GameObject> setup, GameObject parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        // worldPositionStays false keeps the new RectTransform's local values under the parent.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Unity does not wake components added to an inactive object, so setup can fill their
        // fields before the SetActive(true) below runs their start-up code.
        go.SetActive(false);
        setup(go);
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void SettingsPanelPausesWhileOpenAndItsSlidersSetVolumesQualityAndDifficulty()
    {
        Hear("QualityChange", "DifficultyChange");
        Host.Run("press SettingsButton");
        // Opening the panel pauses the game by dropping the time scale to 0.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1f, GameObject.Find("SoundSlider").GetComponent<Slider>().value);
        Assert.Equal(1f, Manager<AudioManager>.Instance.audioVolume.Value);

        // Opening the panel may already raise events; clearing leaves only the sliders' own.
        heard.Clear();
        Host.Run("slide SoundSlider 0.3");
        Host.Run("slide MusicSlider 0.6");
        Host.Run("slide QualitySlider 0");
        Host.Run("slide DifficultySlider 3");
        Assert.Equal(0.3f, Manager<AudioManager>.Instance.audioVolume.Value);
        Assert.Equal(0.6f, Manager<AudioManager>.Instance.musicVolume.Value);
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        // Only the quality and difficulty sliders raise events, in that order; the volume sliders
        // raise none.
        Assert.Equal(new[] { "QualityChange", "DifficultyChange" }, heard);

        Host.Run("press CloseSettingsButton");
        Assert.Equal(1f, Time.timeScale);
        // Closing destroys the instantiated panel clone as well as restoring the time scale.
        Assert.Null(GameObject.Find("UI_SettingsPanel(Clone)"));
    }

    // A panel whose quality slider still has the default range 0..1 shows the level and keeps it.
    [Fact]
    public void SettingsPanelKeepsAQualityLevelAboveItsSlidersDefaultRange()
    {
        // Each slider is built as a child of the still-inactive panel, so it exists before the
        // panel starts.
        GameObject Slider(GameObject panel, string name) { return Build(name, s => s.AddComponent<Slider>(), panel); }
        UISettingsPanel settings = null;
        Build("Panel", go =>
        {
            settings = go.AddComponent<UISettingsPanel>();
            settings.soundSlider = Slider(go, "Sound");
            settings.musicSlider = Slider(go, "Music");
            settings.qualitySlider = Slider(go, "Quality");
        });
        // One frame lets the panel read the current quality level into its slider; the test
        // expects level 2 both in QualitySettings and as the slider value.
        Host.Frames(1);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(2f, settings.qualitySlider.GetComponent<Slider>().value);
    }

    [Fact]
    public void PauseButtonPausesTheLevelWithItsClickSoundAndResumeUnpauses()
    {
        Host.Run("level level_1");
        Host.Run("press PauseButton");
        Assert.Equal(0f, Time.timeScale);
        // Single also checks that exactly one playing source has the click clip.
        var click = Object.FindObjectsOfType<AudioSource>().Single(s => s.isPlaying && s.clip && s.clip.name == "ButtonClick");
        // Ranges rather than exact values are asserted for the click's volume and pitch.
        Assert.InRange(click.volume, 0.8f, 1f);
        Assert.InRange(click.pitch, 0.95f, 1.05f);

        Host.Run("press ResumeButton");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ButtonExtenderPlaysItsClickAndRaisesItsEventWithArgumentsAndAnyKeyRaisesItsEvent()
    {
        var args = new List<object>();
        EventManager.StartListening("Buy", (a, b) => { args.Add(a); args.Add(b); });
        Hear("AnyKey");
        Build("BuyButton", go =>
        {
            go.AddComponent<Button>();
            var extender = go.AddComponent<ButtonExtender>();
            extender.onClickAudio = new AudioClip { name = "Tick" };
            extender.onClickEvents = new[] { new UI.ButtonEvent { eventName = "Buy", args = new[] {
                new EventArgument { value = "3", type = UI.ValueType.Int }, new EventArgument { value = "0.5", type = UI.ValueType.Float } } } };
        });
        Build("AnyKeyDispatcher", go => go.AddComponent<UIAnyKeyDispatcher>().dispatchedEvent = new UI.ButtonEvent { eventName = "AnyKey", args = new EventArgument[0] });

        Host.Press("BuyButton");
        // Each string argument arrives converted by its type: "3" as the int 3, "0.5" as the float
        // 0.5f.
        Assert.Equal(new object[] { 3, 0.5f }, args);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip && s.clip.name == "Tick");
        // The button press did not raise the any-key event.
        Assert.Empty(heard);
        Host.Key(KeyCode.Space);
        Assert.Equal(new[] { "AnyKey" }, heard);
    }

    [Fact]
    public void TooltipSequencerAndFadingTextFollowTheirEventsAndTimes()
    {
        var canvas = GameObject.Find("MainCanvas");
        var tip = Build("Tip", go =>
        {
            var tooltip = go.AddComponent<UITooltip>();
            tooltip.content = new GameObject("TipContent");
            tooltip.content.transform.SetParent(go.transform);
            tooltip.eventToEnable = "ShowTip";
            tooltip.eventToDisable = "HideTip";
            tooltip.bPauseGame = true;
            tooltip.autohideTime = 0.2f;
        }, canvas).GetComponent<UITooltip>();
        var items = new[] { "First", "Second", "Third" }.Select(n => new GameObject(n)).ToArray();
        Build("Sequencer", go =>
        {
            var sequencer = go.AddComponent<UISequencer>();
            sequencer.bStartOnEvent = true;
            sequencer.startEvent = "Reveal";
            sequencer.sequence = items.Select((item, i) => new SequenceElement { item = item, delay = 0.2f, bHidePrevious = i == 2 }).ToList();
        }, canvas);
        var fading = Build("Fading", go => { go.AddComponent<UIFadingText>().visibleTime = 0.2f; go.GetComponent<UIFadingText>().fadeOutTime = 0.3f; }, canvas)
            .GetComponent<UIFadingText>();
        Host.Frames(1);

        Assert.False(tip.content.activeSelf);
        // A time scale other than 1 shows that hiding restores the earlier value rather than 1.
        Time.timeScale = 0.5f;
        EventManager.TriggerEvent("ShowTip");
        Assert.True(tip.content.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        EventManager.TriggerEvent("HideTip");
        Assert.False(tip.content.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        // Shown again, it hides itself after its time while the game is paused.
        EventManager.TriggerEvent("ShowTip");
        // With the time scale at 0 the tooltip still hides after its 0.2 s, so its timer does not
        // stop while the game is paused.
        Host.Frames(15);
        Assert.False(tip.content.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        Time.timeScale = 1f;

        Assert.All(items, i => Assert.False(i.activeSelf));
        EventManager.TriggerEvent("Reveal");
        var shown = new List<string>();
        for (int f = 0; f < 40; f++) { Host.Frames(1); shown.Add(string.Concat(items.Select(i => i.activeSelf ? "1" : "0"))); }
        // Reading each frame as a bit string: "100" is First shown, "110" adds Second after its
        // delay, "101" shows Third and hides Second because only Third has bHidePrevious.
        Assert.Equal(new[] { "100", "110", "101" }, shown.Distinct());

        fading.SetText("Well done");
        Assert.Equal("Well done", fading.GetComponent<Text>().text);
        // For its 0.2 s visible time the text keeps full alpha; then a 0.3 s fade runs to 0.
        Host.Frames(10);
        Assert.Equal(1f, fading.GetComponent<CanvasGroup>().alpha);
        Host.Frames(10);
        Assert.InRange(fading.GetComponent<CanvasGroup>().alpha, 0.05f, 0.95f);
        Host.Frames(20);
        Assert.Equal(0f, fading.GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void BlackoutFadesToBlackAndBackCallingBackWhenBlack()
    {
        var blackout = Resources.Load<Transition_Blackout>("Transitions/Transition_Blackout");
        var fades = new List<float>();
        float atCallback = -1f;
        blackout.blackoutStatus.Subscribe(fades.Add);
        // The callback records the fade status at the moment it is called.
        blackout.Begin(() => atCallback = blackout.blackoutStatus.Value);
        Assert.NotNull(GameObject.Find("UI_Blackout(Clone)"));
        Host.Frames(40);

        Assert.InRange(atCallback, 0.9f, 1f);
        // The callback's sample lies within two samples of the fade's maximum.
        Assert.InRange(fades.IndexOf(atCallback) - fades.IndexOf(fades.Max()), -2, 2);
        // The fade ends at 0, checked to one decimal place.
        Assert.Equal(0f, fades.Last(), 1);
        Assert.Null(GameObject.Find("UI_Blackout(Clone)"));
    }
}
