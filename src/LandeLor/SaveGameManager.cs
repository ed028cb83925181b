/*
 * Holds the game's current save slot and gives static typed get and set access to its key-value
 * data, forwarding each call to the slot's data object. Save and Load do not touch storage
 * themselves: they wrap SaveAsync or LoadAsync and the caller's callback in a SaveDataOperation
 * and add it to a static SaveDataOperationBuffer, whose continuation Execute calls once the
 * routine reports back. Before saving, SaveGame_GatherData lets listeners write their state into
 * the slot; after a valid load or a reset, SaveGame_SpreadData and SaveGame_SpreadData_Complete
 * let them read it back.
 */
using System;
using UnityEngine;
using System.Linq;
using LandeLor.Core.Data;

namespace LandeLor
{
    [CreateAssetMenu(menuName = "LandeLor/Managers/SaveGameManager")]
    public class SaveGameManager : Manager<SaveGameManager>
    {
        public bool bEnabled = false;
        /// <summary>
        /// currentVersion is written into the data on every save, and a loaded file whose version
        /// is below ignoreVersionsBelow is discarded for defaults, e.g. with ignoreVersionsBelow 2
        /// a file saved at 1.5 is rejected while 2 or 2.5 is accepted.
        /// </summary>
        [Header("SaveGame Version")]
        [SerializeField]
        float currentVersion;
        [SerializeField]
        float ignoreVersionsBelow;
        [Header("Default SaveGame")]
        [SerializeField]
        SaveGameSlot defaultSaveGameSlot;

        /// <summary>
        /// The slot in use; Init falls back to defaultSaveGameSlot when none is set, and
        /// SetSaveGameSlot can replace it at any time.
        /// </summary>
        SaveGameSlot saveGameSlot;
        // Set once a load has put the saved data, or the defaults, into the slot.
        [NonSerialized] bool bLoaded;

        // A slot taken away (the editor's test play) holds no loaded save.
        public static bool IsLoaded { get { return Instance.bLoaded && Instance.saveGameSlot != null; } }

        /// <summary>
        /// Static so the static Save and Load can reach it; OnEnable creates a new one each time
        /// this asset is enabled.
        /// </summary>
        static SaveDataOperationBuffer operationBuffer;

        static SaveGameManager GetInstance()
        {
            // Prefers an instance already in memory and only loads the asset named SaveGameManager
            // from Resources when none is found.
            return Resources.FindObjectsOfTypeAll<SaveGameManager>().FirstOrDefault() ?? Resources.Load("SaveGameManager") as SaveGameManager;
        }

        void OnEnable()
        {
            operationBuffer = new SaveDataOperationBuffer();
        }

        protected override void Init()
        {
            if (saveGameSlot == null)
            {
                saveGameSlot = defaultSaveGameSlot;
                if(saveGameSlot == null)
                {
                    Debug.LogError(SaveGameManager.Instance + " You need to assign a defaultSaveGameSlot!");
                }
            }
        }

        /// <summary>
        /// Logs an error whenever the slot is missing, so each Save, Load or SetDefaults attempted
        /// without a slot leaves a log entry.
        /// </summary>
        static bool SaveGameSlotExists {
            get {
                if (Instance.saveGameSlot == null)
                {
                    Debug.LogError(SaveGameManager.Instance + " You need to assign a SaveGameSlot!");
                }
                return Instance.saveGameSlot != null; 
            } 
        }
        /// <summary>
        /// Unlike Save, Load and SetDefaults, these accessors do not go through SaveGameSlotExists;
        /// they require a slot to be set.
        /// </summary>
        public static bool HasKey(string key) { return Instance.saveGameSlot.data.HasKey(key); }

        public static void SetString(string key, string value) { Instance.saveGameSlot.data.SetString(key, value); }
        public static string GetString(string key) { return Instance.saveGameSlot.data.GetString(key); }
        public static string GetString(string key, string defaultValue) { return Instance.saveGameSlot.data.GetString(key, defaultValue); }

        public static void SetInt(string key, int value) { Instance.saveGameSlot.data.SetInt(key, value); } 
        public static int GetInt(string key) { return Instance.saveGameSlot.data.GetInt(key); } 
        public static int GetInt(string key, int defaultValue) { return Instance.saveGameSlot.data.GetInt(key, defaultValue); }

        public static void SetFloat(string key, float value) { Instance.saveGameSlot.data.SetFloat(key, value); }
        public static float GetFloat(string key) { return Instance.saveGameSlot.data.GetFloat(key); }
        public static float GetFloat(string key, float defaultValue) { return Instance.saveGameSlot.data.GetFloat(key, defaultValue); }

        public static void SetBool(string key, bool value) { Instance.saveGameSlot.data.SetBool(key, value); }
        public static bool GetBool(string key) { return Instance.saveGameSlot.data.GetBool(key); }
        public static bool GetBool(string key, bool defaultValue) { return Instance.saveGameSlot.data.GetBool(key, defaultValue); }

        //Be very careful when using this since if you save afterwards it will override the previously saved slot without warning.
        public static void SetSaveGameSlot(SaveGameSlot saveGameSlot)
        {
            Instance.saveGameSlot = saveGameSlot;
        }

        /// <summary>
        /// The callback receives the outcome when the queued operation completes, not when Save
        /// returns.
        /// </summary>
        public static void Save(Action<bool> callback = null)
        {
            operationBuffer.AddOperation(new SaveDataOperation(SaveAsync, callback));
        }

        public static void Load(Action<bool> callback = null)
        {
            operationBuffer.AddOperation(new SaveDataOperation(LoadAsync, callback));
        }

        static void SaveAsync(Action<bool> callback = null)
        {
            if(!SaveGameSlotExists)
            {
                callback?.Invoke(false);
                return;
            }
            
            // Listeners copy their state into the slot before the version is stamped and the data
            // is written.
            EventManager.TriggerEvent("SaveGame_GatherData");
            Instance.saveGameSlot.data.version = Instance.currentVersion;

            // Stores the data as zipped JSON keyed by the slot's GUID and passes the persistence
            // layer's success flag on to the callback.
            PersistentDataManager.Instance.SavePersistentData(Instance.saveGameSlot.data, Instance.saveGameSlot.GUID, SaveFormat.JSON_ZIPPED, (successful) =>
            {
                callback?.Invoke(successful);
            }, true);
        }

        static void LoadAsync(Action<bool> callback = null)
        {
            if (!SaveGameSlotExists)
            {
                callback?.Invoke(false);
                return;
            }

            PersistentDataManager.Instance.LoadPersistentData<SaveGameDataSerializable>(Instance.saveGameSlot.GUID, SaveFormat.JSON_ZIPPED, (data) =>
            {
                // bLoaded becomes true even when the data is missing or too old, because the
                // defaults then fill the slot.
                Instance.bLoaded = true;
                if (data != null && data.version >= Instance.ignoreVersionsBelow)
                {
                    Instance.Log("valid data");
                    // The loaded object replaces the slot's data wholesale, and
                    // RebuildDictionaries is called on it before any listener is told to read it.
                    Instance.saveGameSlot.data = data;
                    Instance.saveGameSlot.data.RebuildDictionaries();
                    EventManager.TriggerEvent("SaveGame_SpreadData");
                    EventManager.TriggerEvent("SaveGame_SpreadData_Complete");
                    callback?.Invoke(true);
                }
                else
                {
                    Instance.Log("invalid data");
                    // A missing or outdated file resets the slot to defaults and still reports
                    // false to the caller.
                    SetDefaults();
                    callback?.Invoke(false);
                }
            }, true);
        }

        public static void SetDefaults()
        {
            if (!SaveGameSlotExists)
            {
                return;
            }

            // Fresh data is spread through the same events as a load, after SaveGame_SetDefaults
            // and SaveGame_GatherData let listeners put their own values into it.
            Instance.saveGameSlot.data = new SaveGameDataSerializable();
            Instance.saveGameSlot.data.RebuildDictionaries();
            EventManager.TriggerEvent("SaveGame_SetDefaults");
            EventManager.TriggerEvent("SaveGame_GatherData");
            EventManager.TriggerEvent("SaveGame_SpreadData");
            EventManager.TriggerEvent("SaveGame_SpreadData_Complete");
        }

        public static void DeleteData()
        {
            // Unlike SetDefaults, this clears the stored copy as well and fires no events, so
            // listeners keep their current state until the next load or spread.
            PersistentDataManager.Instance.ClearPersistentData(Instance.saveGameSlot.GUID);
            Instance.saveGameSlot.data = new SaveGameDataSerializable();
            Instance.saveGameSlot.data.RebuildDictionaries();
            return;
        }
    }

    /// <summary>
    /// Pairs a save or load routine with the caller's callback so the buffer can hold it and start
    /// it later.
    /// </summary>
    public class SaveDataOperation
    {
        public Action<Action<bool>> operation;
        public Action<bool> callback;

        public SaveDataOperation(Action<Action<bool>> operation, Action<bool> callback)
        {
            this.operation = operation;
            this.callback = callback;
        }

        /// <summary>
        /// The buffer's continuation runs when the operation reports completion, after its
        /// callback.
        /// </summary>
        public void Execute(Action callback)
        {
            this.operation((successful) =>
            {
                this.callback?.Invoke(successful);
                callback();
            });
        }
    }
}
