using UnityEngine;

namespace SmartLocalization
{
/// <summary>
/// This delegate will be used for notification events
/// when the language is changed.
/// </summary>
public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);
}
