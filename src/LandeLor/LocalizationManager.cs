/*
 * Wraps the SmartLocalization LanguageManager for runtime language choice. Separately, it loads
 * the language named by editorLanguageCode into a static handler that GetText reads.
 */
using SmartLocalization;

using System.Linq;
using UnityEngine;
using LandeLor;
using UnityEngine.Events;

namespace LandeLor {
	[CreateAssetMenu(menuName = "LandeLor/Managers/LocalizationManager")]
	public class LocalizationManager : Manager<LocalizationManager> {

		public LanguageManager LanguageManager { get { return LanguageManager.Instance; } }

		public string editorLanguageCode;
	
		static LanguageDataHandler languageDataHandler;

		void OnEnable() { }
		
		static LocalizationManager GetInstance() {
			var i = Resources.FindObjectsOfTypeAll<LocalizationManager>().FirstOrDefault();
			if (!i) { i = Resources.Load("LocalizationManager") as LocalizationManager; }
			return i;
		}
		
		/// <summary>
		/// Runs only in play mode. It picks the device language if that is supported, falls back to
		/// the default otherwise, and keeps LanguageManager alive across scenes.
		/// </summary>
		protected override void Init() {
			if (Application.isPlaying) {
				SetDeviceDefaultLanguage();
				LanguageManager.SetDontDestroyOnLoad();
			}
		}

		public static void ReloadLanguage() {
			TextAsset languageAsset = Resources.Load(SmartLocalization.LanguageRuntimeData.LanguageFilePath(Instance.editorLanguageCode)) as TextAsset;

			if (languageAsset == null) {
				Debug.LogError("Failed to load language: " + Instance.editorLanguageCode);
				return;
			}

			languageDataHandler = new LanguageDataHandler();
			languageDataHandler.Load(languageAsset.text);
		}

		

		/// <summary>
		/// Loads the language lazily on the first call. Returns null when the asset for
		/// editorLanguageCode cannot be loaded, and retries on each later call.
		/// </summary>
		public static string GetText(string key) {

			if (languageDataHandler == null) { ReloadLanguage(); }

			if (languageDataHandler != null) {
				return languageDataHandler.GetTextValue(key);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Moves to the next supported language and wraps at the end: with en, sv and de supported
		/// and de loaded, en comes next. If the loaded language is not in the list, the default
		/// language is chosen.
		/// </summary>
		public void CycleLanguages() {
			var nextCode = LanguageManager.defaultLanguage;
			var langs = LanguageManager.GetSupportedLanguages();
			for(int i = 0; i < langs.Count; i++) {
				if(langs[i].languageCode == LanguageManager.CurrentlyLoadedCulture.languageCode) {
					nextCode = i == langs.Count-1 ? langs[0].languageCode : langs[i+1].languageCode;
					break;
				}
            }
			LanguageManager.ChangeLanguage(nextCode);
        }

		public void SetDeviceDefaultLanguage() {
			var deviceLanguage = LanguageManager.GetDeviceCultureIfSupported();
			LanguageManager.ChangeLanguage(deviceLanguage != null ? deviceLanguage.languageCode : LanguageManager.defaultLanguage);
		}


	}
}
