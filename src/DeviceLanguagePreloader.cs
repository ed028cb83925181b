using UnityEngine;
using SmartLocalization;

public class DeviceLanguagePreloader : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // Runs once, on Start, and switches SmartLocalization to the device culture, or to the
        // default language when the device's is not supported.
        SmartCultureInfo deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();

        LanguageManager.Instance.ChangeLanguage(deviceCulture != null ? deviceCulture.languageCode : LanguageManager.Instance.defaultLanguage);
	}
}
