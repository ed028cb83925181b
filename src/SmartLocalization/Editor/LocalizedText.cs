using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SmartLocalization.Editor
{
    /// <summary>
    /// Utility class for localizing text objects. Automatically finds key at start and sets correct value based on key found.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        /// <summary>
        /// Base key for the text object
        /// </summary>
        public string localizedKey = "INSERT_KEY_HERE";

        private Text textObject;

        /// <summary>
        /// Automatically find the text object and base key, and then localize the object
        /// </summary>
        private void Start()
        {
            textObject = GetComponent<Text>();

            LanguageManager languageManager = LanguageManager.Instance;
            // Subscribe before the first call so the label is set now and again on every later
            // language change.
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            // Checking HasInstance first means a destroy never goes through Instance when no
            // manager exists.
            if (LanguageManager.HasInstance)
            {
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnChangeLanguage(LanguageManager languageManager)
        {
            textObject.text = LanguageManager.Instance.GetTextValue(localizedKey);
        }
    }
}
