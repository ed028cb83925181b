/*
 * Checks that the game takes its text language from the device language at start, and that cycling
 * languages updates labels, keyed strings and character and combo texts. It also checks that a
 * device language without a translation leaves English loaded and logs no error. Each test sets
 * the language first and then starts the game through StartOn.
 */
using Example;
using LandeLor;
using SmartLocalization;
using SmartLocalizationExtension;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests : GameTest
{
    /// <summary>
    /// The player loop is reset and the device language is set before Host.Start, so the first
    /// culture the game loads follows that language.
    /// </summary>
    void StartOn(SystemLanguage language)
    {
        PlayerLoop.Reset();
        Application.systemLanguage = language;
        Host.Start(saveFolder);
    }

    static string Label { get { return GameObject.Find("PlayLabel").GetComponent<Text>().text; } }

    [Fact]
    public void DeviceLanguageIsPickedAndCyclingSwitchesEveryText()
    {
        StartOn(SystemLanguage.German);
        Assert.Equal("de", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("Spielen", Label);

        Manager<LocalizationManager>.Instance.CycleLanguages();
        // These strings are cast to text only after later cycles, and they then give the current
        // language's text, as the later "Musik" check shows.
        var named = JsonUtility.FromJson<LocalizedString>("{\"defaultString\":\"x\",\"localizationKey\":\"SETTINGS_MUSIC\"}");
        var unknown = JsonUtility.FromJson<LocalizedString>("{\"defaultString\":\"Fallback\",\"localizationKey\":\"NO_SUCH_KEY\"}");
        Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("Play", Label);
        Assert.Equal("Music", (string)named);
        // A key missing from the language file yields the string's defaultString.
        Assert.Equal("Fallback", (string)unknown);
        Assert.Equal("Sound", "SETTINGS_SOUND".Localize());

        // With two languages, a second cycle returns to German.
        Manager<LocalizationManager>.Instance.CycleLanguages();
        Assert.Equal("Musik", (string)named);
    }

    [Fact]
    public void AnUnsupportedDeviceLanguageKeepsTheDefault()
    {
        StartOn(SystemLanguage.French);
        // Debug.errors stays empty, so the unsupported language is skipped without error.
        Assert.Empty(Debug.errors);
        Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("Play", Label);
    }

    // The first character's texts and the combo captions name their keys, which both languages hold.
    [Fact]
    public void CharacterAndComboTextsAreKeyed()
    {
        StartOn(SystemLanguage.German);
        foreach (var c in new[] { "press PlayButton", "frames 60", "press CharacterButton" }) Host.Run(c);
        Assert.Equal("Held", GameObject.Find("CharacterName").GetComponent<Text>().text);
        Assert.Equal("Fähigkeit: Held", MyGameSettings.Instance.gameCharacter.SkillName);
        Assert.Equal(new[] { "Gut!", "Super!" }, System.Array.ConvertAll(Match3Framework.Config.Instance.match3Data.comboNames, n => (string)n));
        Manager<LocalizationManager>.Instance.CycleLanguages();
        // After one cycle the same character and combo objects read in English.
        Assert.Equal(new[] { "Max", "Good!" }, new[] { MyGameSettings.Instance.gameCharacter.CharacterName, (string)Match3Framework.Config.Instance.match3Data.comboNames[0] });
    }
}
