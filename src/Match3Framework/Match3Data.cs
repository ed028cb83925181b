using System;
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework.Components;
using Match3Framework.Core;
using LandeLor;
using Match3Framework;
using SmartLocalizationExtension;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Match3Framework
{
    /// <summary>
    /// Main Match3 data asset. This contains ALL of the prefabs from the Match3Data and the corresponding
    /// match types and shapes. It also contains some handy methods and static constants for easy
    /// access in the codes.
    ///
    /// So to summarize, this is what makes a Match3 game in the Match3Framework.
    /// </summary>
    [CreateAssetMenu(menuName = "Match3Framework/Data/Match3Data")]
    public class Match3Data : ScriptableObject
    {
        public bool bDevBuild = false;
        
        /// <summary>
        /// A handy mocker so that you can pre-plan a level before running it
        /// </summary>
        [Header("Mocking")]
        public FieldMocker fieldMocker;    

        /// <summary>
        /// TokenElementType is needed to check if the element on the cell is a token
        /// </summary>
        [Header("ElementTypes")]
        public ElementType tokenElementType;
        
        /// <summary>
        /// Colors available for the match3 game
        /// </summary>
        [Header("Colors")]
        public List<ColorType> validColors;
        /// <summary>
        /// randomColor and noColor are looked up by name alongside validColors in
        /// GetColorTypeByName, and they take priority over a valid colour of the same name.
        /// </summary>
        public ColorType randomColor;
        public ColorType noColor;
        
        /// <summary>
        /// Match shapes used to check for matches and the associated bonus prefabs
        /// for each match shape
        /// </summary>
        [Space(8)]
        [Header("MatchShapes")]
        public List<MatchShape> matchShapes;

        /// <summary>
        /// Match pairs used when you "combine" 2 tokens together using the drag and drop
        /// </summary>
        [Space(8)]
        [Header("MatchPairs")] 
        public List<MatchPair> matchPairs;
        
        /// <summary>
        /// Token prefab
        /// </summary>
        [Header("TokenPrefab")]
        public GameObject tokenPrefab;
        
        /// <summary>
        /// Background prefab
        /// </summary>
        [Header("BackgroundPrefab")]
        public GameObject backgroundPrefab;
        
        /// <summary>
        /// Element prefabs available, blockers, rockets, coins, collectables, etc
        /// </summary>
        [Header("ObjectPrefabs")]
        public GameObject[] objectPrefabs;
        
        /// <summary>
        /// Special element prefabs, example would be
        /// a bonus token being spawned (after a match of 4 for example), or collectible element
        /// </summary>
        [Header("SpecialPrefabs")]
        public GameObject[] specialPrefabs;
        
        [Header("ModifierPrefabs")]
        public GameObject[] modifierPrefabs;
        
        /// <summary>
        /// Border elements that can be unlocked
        /// </summary>
        [Header("BorderPrefabs")]
        public GameObject[] borderPrefabs;
        
        /// <summary>
        /// Bonus token elements
        /// </summary>
        [Header("BonusPrefabs")]
        public GameObject[] bonusPrefabs;

        /// <summary>
        /// Collectable Elements
        /// </summary>        
        [Header("Collectable Elements Prefabs")]
        public GameObject[] collectablePrefabs;
        
        /// <summary>
        /// Prefab for the little floating Text after successful match
        /// </summary>
        [Header("UI Prefabs")]
        public GameObject rewardTextPrefab;
        public GameObject comboTextPrefab;
        public LocalizedString[] comboNames;
        
        /// <summary>
        /// List of possible missions to chose from when creating the mission for a Level
        /// </summary>
        [Header("MissionTypes")]
        public MissionType[] missionTypes;
        
        /// <summary>
        /// Token velocity controlling the tile matching speed
        /// </summary>
        [Header("Token Velocity")]
        public float tokenAcceleration;
        public float tokenStartSpeed;
        public float tokenMaxSpeed;
        public float tokenSwapTime;
        
        /// <summary>
        /// Misc fields
        /// </summary>
        [Header("Field")]
        public float rotationTime;
        public Ease rotationEaseType;
        public float rotationDownScale;
        public Ease rotationDownScaleEaseIn;
        public Ease rotationDownScaleEaseOut;
        
        [Header("Sounds")]
        public SoundType swapSoundType;
        public SoundType swapFailedSoundType;
        
        [Header("Scores")]
        public int basicMultiplier;
        
        [Header("Data Storage")]
        public LevelDataManager levelDataManager;
        
        
        
        /// <summary>
        /// LevelScene is the scene prefab used when selecting a level from the OverworldScene.
        /// Game will try to instantiate this loaded prefab
        /// </summary>
        [Header("Scenes")]
        public ScenePicker levelScene;
        
        /// <summary>
        /// Scene to edit the level defined in the LevelScene, if this is null no editing is available
        /// </summary>
        public ScenePicker editorScene;
        
        /// <summary>
        /// It this list still contains tokens at the end of the game the inventory is emptied for next game
        /// </summary>
        [HideInInspector] private List<GameObject> elementsToSpawn;
        
        private void OnEnable()
        {
        }
        
        [HideInInspector] private List<ColorType> activeColors;
        /// <summary>
        /// Resets all prefabs that are spawned per-field. Inventory, active colors are reset
        /// </summary>
        public void ResetRuntimeState()
        {
            elementsToSpawn = new List<GameObject>();
            activeColors = new List<ColorType>();
        }

        /// <summary>
        /// Game should call this to get the size to defined background
        /// </summary>
        /// <returns>The size.</returns>
        public float GetCellSize()
        {
            // Cell size is the world width of the first SpriteRenderer in the background prefab.
            // Scaling that sprite changes the grid spacing.
            return backgroundPrefab.GetComponentInChildren<SpriteRenderer>().bounds.size.x;
        }

        /// <summary>
        /// Sets the colors the random color picking is limited to
        /// </summary>
        /// <param name="activeColors"></param>
        public void SetActiveColors(List<ColorType> activeColors)
        {
            // The list is stored by reference, so later changes by the caller also change which
            // colours can be picked.
            this.activeColors = activeColors;
        }

        /// <summary>
        /// Queues a prefab to be spawned into the next empty cell
        /// </summary>
        /// <param name="prefab"></param>
        public void AddToSpawnElements(GameObject prefab)
        {
            elementsToSpawn.Add(prefab);
        }

        /// <summary>
        /// This is BRUTAL.
        ///
        /// Main spawning logic, simply checks if inventory elements are left, if so it fills
        /// any empty cell with those elements - if none are left the default token is spawned
        /// </summary>
        /// <param name="cell"></param>
        public void SpawnProperElement(ActiveCell cell)
        {
            GameObject prefab = tokenPrefab;
            // Receiver cells always get the plain token. Queued prefabs are taken last-in
            // first-out from the end of the list.
            if(!cell.IsReceiver && elementsToSpawn != null && elementsToSpawn.Count > 0)
            {
                prefab = elementsToSpawn[elementsToSpawn.Count - 1];
                elementsToSpawn.RemoveAt(elementsToSpawn.Count - 1);
            }

            cell.InsertElementFromGameObject(prefab.Instantiate(false));
            // Only elements not already marked noColor get a random colour, so colourless prefabs
            // stay colourless.
            if(cell.pToken.ColorType != Config.Instance.match3Data.noColor)
                cell.pToken.ColorType = GetRandomValidColorType();
            cell.pToken.SnapToCell(null);
            cell.pField.onElementSpawned.Invoke(prefab);
        }
        
        /// <summary>
        /// Returns a random color from the active colors, or from the valid colors if none are active,
        /// leaving out the excluded colors
        /// </summary>
        /// <param name="excludeColors"></param>
        /// <returns></returns>
        public ColorType GetRandomValidColorType(params ColorType[] excludeColors)
        {
            // A null or empty active list falls back to all valid colours.
            List<ColorType> colors = activeColors != null && activeColors.Count > 0 ? activeColors : validColors;
            if(excludeColors.Length > 0)
            {
                // If every colour is excluded, the filtered list is empty and indexing it throws.
                List<ColorType> list = colors.FindAll(x => {
                    for(int i = 0; i < excludeColors.Length; i++)
                    {
                        if(excludeColors[i] == x)
                        {
                            return false;
                        }
                    }
                    return true;
                });
                return list[Random.Range(0, list.Count)]; // asumes 1 color is available in the sanitized list
            }
            // Random.Range with int arguments excludes the maximum, so the index always stays
            // within 0..Count-1.
            return colors[Random.Range(0, colors.Count)];
        }
        
        
        
        
        #region GLOBAL GETTERS

        public ColorType GetColorTypeByName(string name)
        {
            if(noColor.name.Equals(name))
            {
                return noColor;
            }
            if(randomColor.name.Equals(name))
            {
                return randomColor;
            }
            foreach (var c in validColors)
            {
                if(c.name.Equals(name))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for an out-of-range num. A negative num still throws.
        /// </summary>
        public ColorType GetValidColor(int num)
        {
            if(num < validColors.Count)
            {
                return validColors[num];    
            }
            return null;
        }

        /// <summary>
        /// Searches the prefabs held by Config.Instance.match3Data, not this instance. The first
        /// name match wins, in the order token, background, object, special, modifier, bonus,
        /// border. Collectable prefabs are not searched.
        /// </summary>
        public GameObject GetElementPrefabByName(string name)
        {
            Match3Data data = Config.Instance.match3Data;
            if(data.tokenPrefab.name == name)
            {
                return data.tokenPrefab;
            }

            if(data.backgroundPrefab.name == name)
            {
                return data.backgroundPrefab;
            }

            for(int i = 0; i < data.objectPrefabs.Length; i++)
            {
                if(data.objectPrefabs[i].name == name)
                {
                    return data.objectPrefabs[i];
                }
            }

            for(int i = 0; i < data.specialPrefabs.Length; i++)
            {
                if(data.specialPrefabs[i].name == name)
                {
                    return data.specialPrefabs[i];
                }
            }

            for (int i = 0; i < data.modifierPrefabs.Length; i++)
            {
                if (data.modifierPrefabs[i].name == name)
                {
                    return data.modifierPrefabs[i];
                }
            }

            for(int i = 0; i < data.bonusPrefabs.Length; i++)
            {
                if(data.bonusPrefabs[i].name == name)
                {
                    return data.bonusPrefabs[i];
                }
            }

            for(int i = 0; i < data.borderPrefabs.Length; i++)
            {
                if(data.borderPrefabs[i].name == name)
                {
                    return data.borderPrefabs[i];
                }
            }

            return null;
        }

        public Sprite GetSpriteFromElementPrefab(string colorname, string prefabname)
        {
            var colortype = GetColorTypeByName(colorname);
            var prefab = GetElementPrefabByName(prefabname);
            // Prefers the element type's GUI sprite for the colour. Otherwise it uses the prefab's
            // first child sprite.
            var element = prefab.GetComponent<Element>();
            if(element.ElementType != null && 
               element.ElementType.GetGUISprite(colortype) != null)
            {
                return element.ElementType.GetGUISprite(colortype);    
            }
            return prefab.GetComponentInChildren<SpriteRenderer>().sprite;
        }

        public MissionType GetMissionTypeByName(string name)
        {
            for(int i = 0; i < missionTypes.Length; i++)
            {
                if(missionTypes[i].name == name)
                {
                    return missionTypes[i];
                }
            }
            // An unknown name falls back to the first mission type, and returns null only when the
            // list is empty.
            return missionTypes.Length > 0 ? missionTypes[0] : null;
        }
        
        #endregion
    }
}
