// Stand-in for Smart Localization 2's LanguageManager: the cultures listed in Resources
// "AvailableCultures", each language's texts in Resources "Language.<code>" (resx XML).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager s_Instance;

        public ChangeLanguageEventHandler OnChangeLanguage;
        public string defaultLanguage = "en";

        List<SmartCultureInfo> m_Cultures;
        LanguageDataHandler m_Data;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static bool HasInstance { get { return s_Instance != null; } }

        public static LanguageManager Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                // Made while a scene is built, its Awake waits for the scene's objects: load now.
                s_Instance.Setup();
                return s_Instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            DontDestroyOnLoad(Instance.gameObject);
        }

        void Awake()
        {
            Setup();
        }

        void Setup()
        {
            if (m_Cultures != null) return;
            s_Instance = this;
            var list = Resources.Load(LanguageRuntimeData.AvailableCulturesFilePath()) as TextAsset;
            if (list != null)
                m_Cultures = XDocument.Parse(list.text).Descendants("SmartCultureInfo")
                    .Select(c => new SmartCultureInfo((string)c.Element("languageCode"), (string)c.Element("englishName"))).ToList();
            ChangeLanguage(defaultLanguage);
        }

        void OnDestroy()
        {
            if (s_Instance == this) s_Instance = null;
        }

        // Null when no culture list was found.
        public List<SmartCultureInfo> GetSupportedLanguages() { return m_Cultures; }

        // The supported culture whose English name is the device's language, else null.
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            return m_Cultures?.FirstOrDefault(c => c.englishName == Application.systemLanguage.ToString());
        }

        public void ChangeLanguage(string languageCode)
        {
            var culture = m_Cultures?.FirstOrDefault(c => c.languageCode == languageCode);
            var asset = Resources.Load(LanguageRuntimeData.LanguageFilePath(languageCode)) as TextAsset;
            if (culture == null || asset == null) { Debug.LogError("LanguageManager: language not supported: " + languageCode); return; }
            var data = new LanguageDataHandler();
            if (!data.Load(asset.text)) return;
            m_Data = data;
            CurrentlyLoadedCulture = culture;
            OnChangeLanguage?.Invoke(this);
        }

        // Null for a key the loaded language lacks.
        public string GetTextValue(string key) { return m_Data?.GetTextValue(key); }

        public List<string> GetAllKeys() { return m_Data == null ? new List<string>() : m_Data.Keys.ToList(); }
    }
}
