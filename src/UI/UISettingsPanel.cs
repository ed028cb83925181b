/*
 * A settings panel that attaches itself to the canvas tagged MainCanvas and pauses the game by
 * setting the time scale to zero while it is enabled. Start links the sliders to the volumes held
 * by the audio manager and to the engine's quality level, so a change on either side updates the
 * other. Changing the difficulty raises DifficultyChange, and changing the quality raises
 * QualityChange. Close saves if a save is loaded and then destroys the panel.
 */
using UnityEngine;
using UniRx;
using UI;
using UnityEngine.UI;
using LandeLor;

namespace UI
{
    public class UISettingsPanel : MonoBehaviour
    {
        public GameObject difficultySlider;
        private IntReactiveProperty difficultyValue;
        public GameObject musicSlider;
        private FloatReactiveProperty musicVolume;
        public GameObject soundSlider;
        private FloatReactiveProperty soundVolume;
        public GameObject qualitySlider;
        private IntReactiveProperty qualityLevel;
        public GameObject sensitivitySlider;
        private FloatReactiveProperty sensitivityLevel;

        private float prevTimeScale;

        // Use this for initialization
        void Awake()
        {
            // Without a MainCanvas the panel is destroyed immediately, and Awake returns before it
            // touches its RectTransform.
            GameObject canvasObject = GameObject.FindGameObjectWithTag("MainCanvas");
            if (canvasObject == null)
            {
                DestroyImmediate(gameObject);
                return;
            }
            transform.SetParent(canvasObject.transform);
            // Zero offsets make the rect match its anchors exactly within the new parent.
            GetComponent<RectTransform>().offsetMin = Vector2.zero;
            GetComponent<RectTransform>().offsetMax = Vector2.zero;
            // SetParent keeps world position and scale by default, so the local scale is reset to
            // one afterwards.
            GetComponent<RectTransform>().localScale = Vector3.one;
        }

        // Use this for initialization
        void Start()
        {
            if (difficultySlider)
            {
                difficultySlider.GetComponent<Slider>().wholeNumbers = true;
                // With whole numbers on, difficulty moves in steps of one up to 4; the listener
                // receives the value but only raises a DifficultyChange event.
                difficultySlider.GetComponent<Slider>().maxValue = 4;
                difficultySlider.GetComponent<Slider>().OnValueChangedAsObservable().Subscribe(x => DifficultyValueReactiveListener((int)x));
            }

            soundVolume = Manager<AudioManager>.Instance.audioVolume;
            musicVolume = Manager<AudioManager>.Instance.musicVolume;
            if (soundVolume != null)
                soundVolume.Subscribe(soundVolumeReactiveListener).AddTo(this);
            // Both directions feed the same listener: the property pushes values into the slider,
            // and slider changes push values into the audio manager. Setting a slider to the value
            // it already has raises no change event, so the loop settles.
            soundSlider.GetComponent<Slider>().OnValueChangedAsObservable().Subscribe(soundVolumeReactiveListener);

            if (musicVolume != null)
                musicVolume.Subscribe(musicVolumeReactiveListener).AddTo(this);
            musicSlider.GetComponent<Slider>().OnValueChangedAsObservable().Subscribe(musicVolumeReactiveListener);

            qualityLevel = new IntReactiveProperty(QualitySettings.GetQualityLevel());
            if (qualitySlider != null)
            {
                qualitySlider.GetComponent<Slider>().wholeNumbers = true;
                // The last quality index is the maximum; with six quality names the slider spans
                // indices up to 5.
                qualitySlider.GetComponent<Slider>().maxValue = QualitySettings.names.Length - 1;

                // Subscribing emits the current level at once, which moves the slider to it; the
                // range is set first, so the level is not clamped.
                qualityLevel.Subscribe(x => QualityLevelReactiveListener(x));
                qualitySlider.GetComponent<Slider>().OnValueChangedAsObservable().Subscribe(x => QualityLevelReactiveListener((int)x));

                // The property already holds this level, so the assignment emits nothing new.
                qualityLevel.Value = QualitySettings.GetQualityLevel();
            }
        }

        void Update()
        {
        }

        void OnEnable()
        {
            // The scale in effect on enable is restored on disable; Close destroys the object,
            // which disables it first.
            prevTimeScale = Time.timeScale;
            Time.timeScale = 0;
        }

        void OnDisable()
        {
            Time.timeScale = prevTimeScale;
        }

        void DifficultyValueReactiveListener(int value)
        {
            EventManager.TriggerEvent("DifficultyChange");
        }

        void soundVolumeReactiveListener(float value)
        {
            Manager<AudioManager>.Instance.ChangeSoundVolume(value);
            soundSlider.GetComponent<Slider>().value = value;
        }

        void musicVolumeReactiveListener(float value)
        {
            Manager<AudioManager>.Instance.ChangeMusicVolume(value);
            musicSlider.GetComponent<Slider>().value = value;
        }

        void QualityLevelReactiveListener(int value)
        {
            qualitySlider.GetComponent<Slider>().value = value;
            // The check skips a repeat set when the slider's echo or the first emission reports
            // the level that is already active, so QualityChange fires only on real changes.
            if (value != QualitySettings.GetQualityLevel())
            {
                QualitySettings.SetQualityLevel(value);
                EventManager.TriggerEvent("QualityChange");
            }
        }

        void SensitivityReactiveListener(float value)
        {
            sensitivitySlider.GetComponent<Slider>().value = value;
        }

        public void Close()
        {
            // The chosen volumes are kept, but never written over a save that is not loaded yet.
            if (SaveGameManager.IsLoaded)
                SaveGameManager.Save();
            Destroy(gameObject);
        }
    }
}
