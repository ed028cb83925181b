using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UI;

namespace Example
{
    // The settings button that opens the settings panel (title, map, level) and the level's pause
    // button with its pause panel; Unity would wire these buttons in the inspector.
    public static partial class Scenes
    {
        static void Widgets(GameObject canvas, bool bPause)
        {
            // The settings panel moves itself under the canvas tagged MainCanvas.
            canvas.tag = "MainCanvas";
            Child(canvas, "SettingsButton").AddComponent<Button>().onClick.AddListener(() =>
            {
                var panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/UI_SettingsPanel"));
                panel.transform.Find("CloseSettingsButton").GetComponent<Button>().onClick.AddListener(panel.GetComponent<UISettingsPanel>().Close);
            });
            if (!bPause) return;
            var pause = Child(canvas, "PausePanel");
            pause.SetActive(false);
            pause.AddComponent<UIPauseUnpause>().bPauseOnEnable = true;
            Child(canvas, "PauseButton").AddComponent<Button>().onClick.AddListener(() => pause.SetActive(true));
            Child(pause, "ResumeButton").AddComponent<Button>().onClick.AddListener(() => pause.SetActive(false));
        }
    }

    public static partial class Host
    {
        // `slide NAME VALUE`: drag the slider on the active GameObject of that name to VALUE.
        static partial void WidgetCommand(string[] a, ref bool handled)
        {
            if (a[0] != "slide") return;
            handled = true;
            var go = GameObject.Find(a[1]);
            var slider = go == null ? null : go.GetComponent<Slider>();
            if (slider == null) { Out.WriteLine("no slider " + a[1]); return; }
            slider.value = float.Parse(a[2], CultureInfo.InvariantCulture);
            Out.WriteLine(a[1] + " = " + slider.value);
        }

        static partial void ShowWidgets()
        {
            var audio = LandeLor.Manager<LandeLor.AudioManager>.Instance;
            Out.WriteLine(string.Format(CultureInfo.InvariantCulture, "time scale {0}, quality {1}, sound {2}, music {3}",
                Time.timeScale, QualitySettings.names[QualitySettings.GetQualityLevel()], audio.audioVolume.Value, audio.musicVolume.Value));
        }
    }
}
