/*
 * Maps keys to localized strings from a serialized array. It builds a lookup and a key list lazily
 * and rebuilds each when it no longer matches the array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalizationExtension
{
	[CreateAssetMenu(menuName = "LandeLor/SmartLocalization/LocalizedTextCollection")]
	public class LocalizedTextCollection : ScriptableObject
	{
		[SerializeField]
		private LocalizedStringKeyPair[] collection;

		private Dictionary<string, LocalizedString> dict;

		private List<string> keys;
		
		public string GetLocalizedString(string key)
		{
			// Rebuilt only when missing or when its size differs from the array length; keys must
			// be unique, since Dictionary.Add throws on a repeat.
			if (dict == null || dict.Count != collection.Length)
			{
				dict = new Dictionary<string, LocalizedString>();
				for (int i = 0; i < collection.Length; i++)
				{
					dict.Add(collection[i].key, collection[i].localizedString);
				}
			}

			if (dict.ContainsKey(key))
			{
				// The LocalizedString converts to its current Value.
				return dict[key];
			}
			return " - key [" + key + "] not found - ";
		}

		public List<string> Keys
		{
			get
			{
				// The first-key comparison means a reorder that puts a different key at the front
				// refreshes the list even when the count is unchanged.
				if (keys == null || keys.Count != collection.Length || (keys.Count != 0 && collection.Length != 0 && keys[0] != collection[0].key))
				{
					keys = new List<string>();
					for (int i = 0; i < collection.Length; i++)
					{
						keys.Add(collection[i].key);
					}
				}
				return keys;
			}
		}
	}
	[System.Serializable]
	public class LocalizedStringKeyPair
	{
		public LocalizedString localizedString;
		public string key;
	}
}
