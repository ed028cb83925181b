using UnityEngine;

public static class StringExtensions
{
    /// <summary>
    /// Returns localized value for this key. That kew must exist in language file in Localization / Resources folder.
    /// </summary>
    public static string Localize(this string key)
    {
        // Goes through the shared LanguageManager, so the active language decides the result.
        return SmartLocalization.LanguageManager.Instance.GetTextValue(key);
    }
}
