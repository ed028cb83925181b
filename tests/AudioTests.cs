/*
 * Checks the sound and music volumes chosen on the settings panel, both across a restart on the
 * same save and in the sounds a SoundType plays, all driven through the host's commands.
 */
using System.Linq;
using Example;
using LandeLor;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
    // Volumes chosen on the settings panel are saved when it closes, once the save is loaded; on
    // the title, before the load, the panel writes nothing over the save.
    [Fact]
    public void PanelVolumesAreSavedAndScaleThePlayedSounds()
    {
        Run("press PlayButton", "press SettingsButton", "slide SoundSlider 0.5", "slide MusicSlider 0.25", "press CloseSettingsButton");

        // The restart keeps the save folder, so the 0.9 slid on the title must not replace the
        // saved 0.5.
        Restart();
        Run("press SettingsButton", "slide SoundSlider 0.9", "press CloseSettingsButton", "press PlayButton");
        Assert.Equal(0.5f, Manager<AudioManager>.Instance.audioVolume.Value);
        Assert.Equal(0.25f, Manager<AudioManager>.Instance.musicVolume.Value);

        var sound = ScriptableObject.CreateInstance<SoundType>();
        sound.clips = new[] { new AudioClip { name = "Click" } };
        // Equal minimum and maximum pin the randomly drawn volume and pitch, so the expected
        // values are exact.
        sound.volume = new RangedFloat { minValue = 0.8f, maxValue = 0.8f };
        sound.pitch = new RangedFloat { minValue = 1.2f, maxValue = 1.2f };
        sound.Play();
        sound.PlayAt(new Vector3(1, 2, 0));
        var played = Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying && s.clip && s.clip.name == "Click").ToList();
        Assert.Equal(2, played.Count);
        // 0.4 is the sound's 0.8 scaled by the saved sound volume of 0.5.
        Assert.All(played, s => { Assert.Equal(0.4f, s.volume, 3); Assert.Equal(1.2f, s.pitch, 3); });
        // The PlayAt source is fully spatial and placed at the given point.
        Assert.Contains(played, s => s.spatialBlend == 1f && s.transform.position == new Vector3(1, 2, 0));
        // The only looping source plays at the saved music volume.
        Assert.Equal(0.25f, Object.FindObjectsOfType<AudioSource>().Single(s => s.loop).volume);
    }
}
