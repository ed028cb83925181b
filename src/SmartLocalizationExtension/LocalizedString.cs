/*
 * Gives the current language's text for its key when the language manager has that key, and falls
 * back to the serialized default otherwise.
 */
using System.Linq;
using SmartLocalization;
using UnityEngine;

namespace SmartLocalizationExtension
{
	[System.Serializable]
	public class LocalizedString
	{
		[SerializeField]
		private string defaultString;

		[SerializeField]
		private string localizationKey;

		public string Value
		{
			get
			{
				if (SmartLocalization.LanguageManager.Instance.GetAllKeys().Contains(localizationKey))
				{
					return LanguageManager.Instance.GetTextValue(localizationKey); 
				}
				return defaultString;
			}
		}

		public static implicit operator string(LocalizedString localizedString)
		{
			return localizedString.Value;
		}
	}
}
