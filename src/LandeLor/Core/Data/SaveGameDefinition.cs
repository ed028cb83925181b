/*
 * Stores save data as four typed key-value lists that Unity can serialize, and mirrors each list
 * in a dictionary for lookups by key. SaveGameSlot is the asset that holds one such data block and
 * a generated identifier. Its OnEnable rebuilds the dictionaries, which are not serialized and
 * must exist before any getter, setter or HasKey call. Setters either write through the dictionary
 * to the same pair object the list holds, or append a new pair to both, so list and dictionary
 * stay in step and changes reach the serialized data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor.Core.Data
{
    [CreateAssetMenu(menuName = "Game/Data/SaveGameData")]
    public class SaveGameSlot : ScriptableObject
    {
        /// <summary>
        /// Hidden from the Inspector but still serialized, so the identifier persists with the
        /// asset once it is assigned.
        /// </summary>
        [HideInInspector] [SerializeField] string guid;
        public SaveGameDataSerializable data;

        public string GUID { get { return guid; } }

        private void OnEnable()
        {
            // A GUID is generated only when none exists yet, so an asset keeps its identifier
            // across loads; the stored value is an underscore followed by the GUID text.
            if (string.IsNullOrEmpty(guid))
            {
                guid = "_" + Guid.NewGuid().ToString();  
            }

            // The lookup dictionaries are rebuilt here because only the lists survive
            // serialization; without this step every accessor on data would hit a null dictionary.
            data.RebuildDictionaries();
        }


    }

	[Serializable]
    public class SaveGameDataSerializable
    {
        public float version;
        public List<StringKeyDataPair> stringData = new List<StringKeyDataPair>();
        public List<IntKeyDataPair> intData = new List<IntKeyDataPair>();
        public List<FloatKeyDataPair> floatData = new List<FloatKeyDataPair>();
        public List<BoolKeyDataPair> boolData = new List<BoolKeyDataPair>();

        /// <summary>
        /// Runtime indexes over the lists above, keyed by each pair's key; they reference the same
        /// pair objects as the lists rather than copies.
        /// </summary>
        Dictionary<string, StringKeyDataPair>	stringDictionary;
        Dictionary<string, IntKeyDataPair>		intDictionary;
        Dictionary<string, FloatKeyDataPair>	floatDictionary;
        Dictionary<string, BoolKeyDataPair>		boolDictionary;

        /// <summary>
        /// Checks all four types, so a key stored under any type counts; the same key may also
        /// exist separately in several type lists.
        /// </summary>
        internal bool HasKey(string key)
        {
            return stringDictionary.ContainsKey(key) ||
                    intDictionary.ContainsKey(key) ||
                    floatDictionary.ContainsKey(key) ||
                    boolDictionary.ContainsKey(key);
        }

        /// <summary>
        /// Builds fresh dictionaries from the current list contents. Dictionary.Add throws on a
        /// duplicate or null key, so each list must keep its keys unique and non-null.
        /// </summary>
        public void RebuildDictionaries()
        {
            stringDictionary	= new Dictionary<string, StringKeyDataPair>();
            for( int i=0; i<stringData.Count; ++i )
            {
                stringDictionary.Add( stringData[i].key, stringData[i] );
            }
            intDictionary		= new Dictionary<string, IntKeyDataPair>();
            for( int i=0; i<intData.Count; ++i )
            {
                intDictionary.Add( intData[i].key, intData[i] );
            }
            floatDictionary		= new Dictionary<string, FloatKeyDataPair>();
            for( int i=0; i<floatData.Count; ++i )
            {
                floatDictionary.Add( floatData[i].key, floatData[i] );
            }
            boolDictionary		= new Dictionary<string, BoolKeyDataPair>();
            for( int i=0; i<boolData.Count; ++i )
            {
                boolDictionary.Add( boolData[i].key, boolData[i] );
            }
        }

        /// <summary>
        /// An existing key is updated in place on the shared pair object, which also changes the
        /// serialized list entry. A new key gets a pair appended to stringData and registered in
        /// the dictionary under the same reference.
        /// </summary>
        public void SetString(string key, string value)
        {
            if( stringDictionary.ContainsKey( key ) )
            {
                stringDictionary[key].value = value;
            }
            else
            {
                stringData.Add( new StringKeyDataPair() );
                stringData[ stringData.Count-1 ].key	= key;
                stringData[ stringData.Count-1 ].value	= value;
                stringDictionary.Add( key, stringData[ stringData.Count-1 ] );
            }
        }

        /// <summary>
        /// A missing key yields an empty string; the overload below lets the caller choose the
        /// fallback.
        /// </summary>
        public string GetString(string key)
        {
            if( stringDictionary.ContainsKey( key ) )
            {
                return stringDictionary[key].value;
            }
            return string.Empty;
        }

        public string GetString(string key, string defaultValue)
        {
            if (stringDictionary.ContainsKey(key))
            {
                return stringDictionary[key].value;
            }
            return defaultValue;
        }

        public void SetInt(string key, int value)
        {
            if( intDictionary.ContainsKey( key ) )
            {
                intDictionary[key].value = value;
            }
            else
            {
                intData.Add( new IntKeyDataPair() );
                intData[ intData.Count-1 ].key		= key;
                intData[ intData.Count-1 ].value	= value;
                intDictionary.Add( key, intData[ intData.Count-1 ] );
            }
        }

        /// <summary>
        /// Returns 0 for a missing key, so this overload cannot tell an absent key from a stored 0.
        /// </summary>
        public int GetInt(string key)
        {
            if( intDictionary.ContainsKey( key ) )
            {
                return intDictionary[key].value;
            }
            return 0;
        }
        
        public int GetInt(string key, int defaultValue)
        {
            if( intDictionary.ContainsKey( key ) )
            {
                return intDictionary[key].value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Uses the same update-or-append pattern as SetString, which keeps floatData and
        /// floatDictionary in step.
        /// </summary>
        public void SetFloat(string key, float value)
        {
            if( floatDictionary.ContainsKey( key ) )
            {
                floatDictionary[key].value = value;
            }
            else
            {
                floatData.Add( new FloatKeyDataPair() );
                floatData[ floatData.Count-1 ].key		= key;
                floatData[ floatData.Count-1 ].value	= value;
                floatDictionary.Add( key, floatData[ floatData.Count-1 ] );
            }
        }

        public float GetFloat(string key)
        {
            if( floatDictionary.ContainsKey( key ) )
            {
                return floatDictionary[key].value;
            }
            return 0.0f;
        }

        public float GetFloat(string key, float defaultValue)
        {
            if( floatDictionary.ContainsKey( key ) )
            {
                return floatDictionary[key].value;
            }
            return defaultValue;
        }

        public void SetBool(string key, bool value)
        {
            if( boolDictionary.ContainsKey( key ) )
            {
                boolDictionary[key].value = value;
            }
            else
            {
                boolData.Add( new BoolKeyDataPair() );
                boolData[ boolData.Count-1 ].key	= key;
                boolData[ boolData.Count-1 ].value	= value;
                boolDictionary.Add( key, boolData[ boolData.Count-1 ] );
            }
        }

        /// <summary>
        /// A missing key reads as false.
        /// </summary>
        public bool GetBool(string key)
        {
            if( boolDictionary.ContainsKey( key ) )
            {
                return boolDictionary[key].value;
            }
            return false;
        }
        
        public bool GetBool(string key, bool defaultValue)
        {
            if( boolDictionary.ContainsKey( key ) )
            {
                return boolDictionary[key].value;
            }
            return defaultValue;
        }
    }

    /// <summary>
    /// Base for one saved entry; key starts as null and value starts at the type's default until a
    /// setter fills them in.
    /// </summary>
    [Serializable]
	public class SerializableKeyDataPair<T>
	{
		public string	key = null;
		public T		value = default(T);
	}

    /// <summary>
    /// Each list in SaveGameDataSerializable uses one of these non-generic subclasses as its
    /// element type.
    /// </summary>
    [Serializable]
    public class StringKeyDataPair : SerializableKeyDataPair<string>
    {
        
    }

    [Serializable]
    public class FloatKeyDataPair : SerializableKeyDataPair<float>
    {
        
    }

    [Serializable]
    public class IntKeyDataPair : SerializableKeyDataPair<int>
    {
        
    }

    [Serializable]
    public class BoolKeyDataPair : SerializableKeyDataPair<bool>
    {
        
    }

}
