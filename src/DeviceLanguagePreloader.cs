using UnityEngine;
using SmartLocalization;

public class DeviceLanguagePreloader : MonoBehaviour
{

	// Use this for initialization
	void Start ()
    {
        // Runs once, on Start, and switches SmartLocalization to the device culture.
        SmartCultureInfo deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();

        LanguageManager.Instance.ChangeLanguage(deviceCulture.languageCode);
	}
}
