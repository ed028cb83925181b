/*
 * Keeps one level object in memory and moves it to and from JSON files using Unity's JsonUtility.
 * A level is named without its ".json" extension and can live in two places: a "Data/Levels"
 * folder under the project's Resources, and the persistent data path. Resources are read straight
 * from disk in the editor and through Resources.Load in a player; on WebGL the persistent files
 * sit in the root of the persistent data path rather than in the subfolder. OnEnable builds both
 * folder paths and clears the loaded state, and every lookup, load and save below relies on those
 * paths. When both copies exist, loading uses the persistent one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Match3Framework.Core;
using UnityEngine;

namespace Match3Framework
{
    [CreateAssetMenu(menuName = "Match3Framework/Data/LevelDataManager")]
    public class LevelDataManager : ScriptableObject
    {
        /// <summary>
        /// Relative path used three ways: as a subfolder of the Resources folder, as a subfolder of
        /// the persistent data path, and as the prefix for Resources.Load, which takes paths
        /// without an extension.
        /// </summary>
        private string folder = "Data/Levels";

        /// <summary>
        /// Absolute path built from Application.dataPath; in the editor this points at the
        /// project's Assets/Resources/Data/Levels folder.
        /// </summary>
        private string resourcesFolder;
        private string applicationFolder;

        /// <summary>
        /// Name of the last level that was loaded or saved, without ".json"; null after OnEnable.
        /// </summary>
        [HideInInspector]
        public string filename;

        /// <summary>
        /// JSON text of the last level that was serialized or deserialized.
        /// </summary>
        private string jsonData;

        /// <summary>
        /// Held as object so any level class can be stored; null means no level is loaded.
        /// </summary>
        private object data;

        
        #region EVENTS

        private void OnEnable()
        {
            resourcesFolder = System.IO.Path.Combine(Application.dataPath, System.IO.Path.Combine("Resources", folder));
            applicationFolder = System.IO.Path.Combine(Application.persistentDataPath, folder);

            data = null;
            filename = null;
        }

        #endregion

        public bool IsDataLoaded
        {
            get
            {
                return data != null;
            }
        }

        /// <summary>
        /// Returns null when nothing is loaded or when the stored object is not a T.
        /// </summary>
        public T GetLevelData<T>() where T : class
        {
            return data as T;
        }

        public void SetLevelData<T>(T levelData) where T : class
        {
            this.data = levelData;
        }
        
        /// <summary>
        /// Reads fieldData from the stored level as a LevelDataDefault, and returns null when no
        /// level is loaded.
        /// </summary>
        public FieldData GetFieldData()
        {
            if (data != null)
            {
                return (data as LevelDataDefault).fieldData;
            }
            
            
            return null;
        }


        /// <summary>
        /// Serializing first also makes levelData the loaded level and sets filename, before
        /// anything is written. On WebGL every exception from the write is caught and dropped, so a
        /// failed save gives no error. On other platforms IO exceptions reach the caller.
        /// </summary>
        public void SaveLevelData<T>(T levelData, string filename) where T : class, new()
        {
            SerializeJSONData(levelData);
            this.filename = filename;
            var path = GetFullLevelStoragePath(filename);
            Debug.Log("saving to " + path);
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    if (!System.IO.File.Exists(path))
                    {
                        // Close releases the handle returned by File.Create before WriteAllText
                        // opens the same file.
                        File.Create(path).Close();
                    }

                    File.WriteAllText(path, jsonData);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, jsonData);
            }
        }

        /// <summary>
        /// Reads whichever copies exist, and the persistent copy replaces the Resources copy. For
        /// example, if "L1" exists in both places, the persistent text is used. If neither copy
        /// exists or both are empty, data and filename are left unchanged, so the level loaded
        /// earlier is returned.
        /// </summary>
        public T LoadLevelData<T>(string filename) where T : class, new()
        {
            var resourcesData = string.Empty;
            var persistentData = string.Empty;
            var jsonData = string.Empty;
            
            
            

            if (Application.isEditor)
            {
                if (File.Exists(System.IO.Path.Combine(resourcesFolder, filename + ".json")))
                {
                    resourcesData = File.ReadAllText(System.IO.Path.Combine(resourcesFolder, filename + ".json"));
                }
            }
            else
            {
                TextAsset textAsset = Resources.Load<TextAsset>(System.IO.Path.Combine(folder, filename));
                if(textAsset != null)
                {
                    resourcesData = textAsset.text;
                }
            }

            
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                // On WebGL the file is looked up in the root of the persistent data path, not in
                // the Data/Levels subfolder.
                if (File.Exists($"{Application.persistentDataPath}/{filename}.json"))
                {
                    persistentData = File.ReadAllText($"{Application.persistentDataPath}/{filename}.json");
                }
            }
            else
            {
                if (Directory.Exists(applicationFolder)&& File.Exists(System.IO.Path.Combine(applicationFolder, filename + ".json")))
                {
                    persistentData = File.ReadAllText(System.IO.Path.Combine(applicationFolder, filename + ".json"));
                }
            }
            

            if (!string.IsNullOrEmpty(resourcesData))
            {
                jsonData = resourcesData;    
            }

            // Runs after the Resources check so that a non-empty persistent copy wins.
            if (!string.IsNullOrEmpty(persistentData))
            {
                jsonData = persistentData;    
            }

            if (!string.IsNullOrEmpty(jsonData))
            {
                this.filename = filename;
                DeserializeJSONData<T>(jsonData);
            }

            return data as T;
        }

        #region JSON HELPERS

        private void SerializeJSONData<T>(T data) where T : class, new()
        {
            jsonData = JsonUtility.ToJson(data);
            this.data = data;
        }

        /// <summary>
        /// FromJsonOverwrite fills an instance that already exists, which is why T needs new().
        /// Fields absent from the JSON keep the values the constructor gave them.
        /// </summary>
        private void DeserializeJSONData<T>(string data) where T : class, new()
        {
            this.jsonData = data;
            this.data = new T();
            JsonUtility.FromJsonOverwrite(this.jsonData, this.data);
        }
        #endregion

        /// <summary>
        /// Checks the same locations as LoadLevelData. In a player, the Resources check loads the
        /// TextAsset to see whether it exists.
        /// </summary>
        public bool FileExists(string filename)
        {
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                if (File.Exists($"{Application.persistentDataPath}/{filename}.json"))
                {
                    return true;
                }
            }
            else
            {
                if (Directory.Exists(applicationFolder)&& File.Exists(System.IO.Path.Combine(applicationFolder, filename + ".json")))
                {
                    return true;
                }
            }

            if(Application.isEditor)
            {
                if (File.Exists(System.IO.Path.Combine(resourcesFolder, filename + ".json")))
                {
                    return true;
                }
            }
            else
            {
                TextAsset textAsset = Resources.Load<TextAsset>(System.IO.Path.Combine(folder, filename));
                if (textAsset != null)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// In the editor, a level that already has a persistent copy is saved there; otherwise the
        /// Resources folder is used. For example, saving a new "L2" in the editor goes to
        /// Assets/Resources/Data/Levels/L2.json. A player writes to the Data/Levels subfolder of
        /// the persistent data path, or to the root of that path on WebGL.
        /// </summary>
        public string GetFullLevelStoragePath(string filename)
        {
            var path = string.Empty;
            if (Application.isEditor)
            {
                if (Directory.Exists(applicationFolder)&& File.Exists(System.IO.Path.Combine(applicationFolder, filename + ".json")))
                {
                    path = System.IO.Path.Combine(applicationFolder, filename + ".json");
                }
                else
                {
                    path = System.IO.Path.Combine(resourcesFolder, filename + ".json");
                }
            }
            else
            {
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                {
                    path = $"{Application.persistentDataPath}/{filename}.json";
                }
                else
                {
                    path = System.IO.Path.Combine(applicationFolder, filename + ".json");
                }
            }

            return path;
        }

        /// <summary>
        /// Gathers names from Resources first and then from persistent storage. In a player,
        /// TextAsset names come without the extension, matching the file names taken from disk.
        /// </summary>
        public List<string> GetLevelFilenames()
        {
            var list = new List<string>();

            if (Application.isEditor)
            {
                if (Directory.Exists(resourcesFolder))
                {
                    string[] filePaths = Directory.GetFiles(resourcesFolder, "*.json");
                    foreach (var path in filePaths)
                    {
                        list.Add(System.IO.Path.GetFileNameWithoutExtension(path));
                    }
                }
            }
            else
            {
                TextAsset[] textAssets = Resources.LoadAll<TextAsset>(folder);
                foreach (var txt in textAssets)
                {
                    list.Add(txt.name);
                }
            }

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                string[] filePaths = Directory.GetFiles(Application.persistentDataPath, "*.json");
                foreach (var path in filePaths)
                {
                    list.Add(System.IO.Path.GetFileNameWithoutExtension(path));
                }
            }
            else
            {
                if (Directory.Exists(System.IO.Path.Combine(Application.persistentDataPath, folder)))
                {
                    string[] filePaths = Directory.GetFiles(System.IO.Path.Combine(Application.persistentDataPath, folder), "*.json");
                    foreach (var path in filePaths)
                    {
                        list.Add(System.IO.Path.GetFileNameWithoutExtension(path));
                    }
                }
            }



            // Removes names that appear in both sources, keeping the order in which each name was
            // first seen.
            return list.Distinct().ToList();
        }
    }
}
