/*
 * Base asset for playable characters with an upgrade level, a score bar and a skill that takes
 * over the field. A static registry lists every loaded character asset, with a null placeholder at
 * index 0. The level sets the upgrade price, the bar size and which of up to three skeleton sets
 * is used. During play the character adds field rewards to its score. Activate spends one bar
 * segment, turns off field input and systems and hooks WaitForInput into the field update, and
 * Deactivate undoes those steps.
 */
using UnityEngine;
using UniRx;
using System.Linq;
using System.Collections.Generic;
using LandeLor;
using Match3Framework;
using Match3Framework.Core;
using DG.Tweening;
using SmartLocalizationExtension;


public abstract class GameCharacter : ScriptableObject {
    /// <summary>
    /// Index 0 holds null so that selection lists can offer a not-selected entry; the list is
    /// filled lazily by Objects.
    /// </summary>
    private static List<GameCharacter> _objects;
    private static string[] _objectNames; 

    public bool bUnlocked;

    public int curLevelNum;

    public int maxLevelNum;

    public int baseUpgradePrice;

    public int baseFullBarScore;

    public LocalizedString characterName;

    public string description;

    [SerializeField]
    private SkeletonData[] skeletonData;


    [Space(10)]
    public Sprite skillSprite;

    public LocalizedString skillName;

    public LocalizedString skillDescription;

    [HideInInspector]
    public BoolReactiveProperty bSelected;

    public IntReactiveProperty curScore;

    protected Vector3 spawnPosition;

    protected abstract void WaitForInput();
 
    public static List<GameCharacter> Objects {
        get {
            if(_objects == null) {
                ReloadStaticValues();
            }

            return _objects;
        }
    }

    public static string[] ObjectNames {
        get {
            if(_objectNames == null) {
                // This reads _objects directly, so Objects or ReloadStaticValues must run first;
                // entry 0 matches the null placeholder.
                _objectNames = new string[_objects.Count];

                // minus for not select
                _objectNames[0] = "-/-";

                for(int i = 1; i < _objects.Count; i++) {
                    _objectNames[i] = _objects[i].name;
                }
            }

            return _objectNames;
        }
    }

    public static void ReloadStaticValues() {
        // Finds every loaded GameCharacter asset, then clears the cached names so that ObjectNames
        // rebuilds them.
        _objects = Resources.FindObjectsOfTypeAll<GameCharacter>().ToList();
        _objectNames = null;

        _objects.Insert(0, null);
    }

    public string CharacterName {
        get {
            return characterName;
        }
    } 

    public string SkillName {
        get {
            return skillName;
        }
    }

    public string SkillRefill {
        get {
            return curLevelNum.ToString();
        }
    }

    public string SkillRefillUpgrade {
        get {
            return curLevelNum >= maxLevelNum ? string.Empty : "+1";
        }
    }

    public string SkillDescription {
        get {
            return skillDescription;
        }
    }

    public virtual string SkillDescriptionAmount {
        get {
            return string.Empty;
        }
    }

    public virtual string SkillDescriptionUpgrade {
        get {
            return string.Empty;
        }
    }

    public int SkillLevel {
        get {
            return GetSkillLevel(curLevelNum);
        }
    }

    public int GetSkillLevel(int levelNum) {
        // Ten levels make one skill tier: levels 0-9 give 0, levels 10-19 give 1, and level 20 and
        // above are capped at 2.
        return Mathf.Clamp(Mathf.FloorToInt((float)(levelNum) / 10), 0, 2);
    }

    public Spine.Unity.SkeletonDataAsset SkeletonDataAsset {
        get {
            // Returns null instead of throwing when there is no skeleton entry for the current
            // tier.
            return skeletonData == null || SkillLevel >= skeletonData.Length ? null : skeletonData[SkillLevel].skeleton;
        }
    }

    private SkeletonData SkeletonData {
        get {
            return skeletonData == null || SkillLevel >= skeletonData.Length ? null : skeletonData[SkillLevel];
        }
    }

    public Spine.Unity.AnimationReferenceAsset GetAnimationReferenceAsset(SkeletonAnimationPackType packType, SkeletonAnimationEmotionType emotionType) {
        // Each of the three checks falls back to null, so a missing pack or emotion gives no
        // animation.
        if(SkeletonData != null && SkeletonData.Dictionary.ContainsKey(packType) && SkeletonData.Dictionary[packType].ContainsKey(emotionType)) {
            return SkeletonData.Dictionary[packType][emotionType];
        }

        return null;
    }

    public bool CanUpgrade {
        get {
            return curLevelNum < maxLevelNum;
        }
    }

    public int UpgradePrice {
        get {
            // The price grows 10% per level: a base of 100 at level 5 costs floor(100 * 1.5) =
            // 150.
            return Mathf.FloorToInt(baseUpgradePrice * (1f + (curLevelNum / 10f)));
        }
    }

    public int FullBarScore {
        get {
            // The bar shrinks 2% per level above 1: a base of 1000 at level 11 gives floor(1000 *
            // 0.8) = 800.
            return Mathf.FloorToInt(baseFullBarScore * (1f - ((curLevelNum - 1) / 50f)));
        }
    }

    public int BarScore {
        get {
            // One third of the full bar is the cost of one activation: 1000 * 0.8 / 3 floors to
            // 266.
            return Mathf.FloorToInt(baseFullBarScore * (1f - ((curLevelNum - 1) / 50f)) / 3f);
        }
    }

    public void Upgrade() {
        if(CanUpgrade) {
            ++curLevelNum;
        }
    }

    public void Reset() {
        bUnlocked = false;

        curLevelNum = 1;
    }

    public bool IsScoring {get;set;}

    public virtual void InvalidateStartValues() {
        curScore.Value = 0;

        if(FieldController.Instance != null) {
            // Field rewards are added to the bar only while IsScoring is true.
            FieldController.Instance.GetField().OnRewardAwarded.AddListener(x => AddScore(x));
        }

        IsScoring = true;
    }

    private void AddScore(int score) {
        if(IsScoring) {
            // The score is clamped to [0, FullBarScore], so it never drops below zero and anything
            // beyond a full bar is discarded.
            curScore.Value = Mathf.Clamp(curScore.Value + score, 0, FullBarScore);
        }
    }

    public void Boost(bool bFullBar = true) {
        curScore.Value = bFullBar ? FullBarScore : BarScore;
    }

    public bool IsActivationAvailable() {
        // Activation becomes available once at least one bar segment is filled.
        return curScore.Value >= BarScore;
    }

    public virtual void Activate(Vector3 spawnPosition) {
        EventManager.TriggerEvent("OnCharacterActivated");

        Debug.Log(this + " selected");
        // Projects the position onto z = 0, so (3, 4, 7) becomes (3, 4, 0).
        this.spawnPosition = spawnPosition - Vector3.forward * spawnPosition.z;

        // Spends one segment and pauses scoring until Deactivate, so rewards earned while the
        // skill runs are not added.
        curScore.Value -= BarScore;

        bSelected.Value = true;
        IsScoring = false;

        FieldController.Instance.DisableInput();
        FieldController.Instance.DisableSystems();

        // WaitForInput then runs on every field update until the subclass or Deactivate unhooks
        // it.
        FieldController.Instance.onUpdate += WaitForInput;

    }

    public virtual void Deactivate() {
        bSelected.Value = false;
        IsScoring = true;
        FieldController.Instance.EnableInput();
        FieldController.Instance.EnableSystems();

        FieldController.Instance.onUpdate -= WaitForInput;
    }

    #region serialization

    public GameCharacterSaveData Serialize() {
        return new GameCharacterSaveData{
            name = this.name,
            level = curLevelNum,
            bUnlocked = bUnlocked,
        };
    }

    public void Deserialize(GameCharacterSaveData data) {
        // Only the level and the unlock flag are stored; the score and the selection flag start
        // fresh.
        curLevelNum = data.level;
        bUnlocked = data.bUnlocked;
    }

    #endregion
}

[System.Serializable]
public class GameCharacterSaveData {
    public string name;

    public int level;

    public bool bUnlocked;
}

[System.Serializable]
public class SkeletonData {
    public Spine.Unity.SkeletonDataAsset skeleton;
    public SkeletonAnimationPack[] packs;

    Dictionary<SkeletonAnimationPackType, Dictionary<SkeletonAnimationEmotionType, Spine.Unity.AnimationReferenceAsset>> _dictionary;

    /// <summary>
    /// Built from packs on first access and then cached; a repeated pack or emotion type makes
    /// Dictionary.Add throw.
    /// </summary>
    public Dictionary<SkeletonAnimationPackType, Dictionary<SkeletonAnimationEmotionType, Spine.Unity.AnimationReferenceAsset>> Dictionary {
        get {
            if(_dictionary == null) {
                _dictionary = new Dictionary<SkeletonAnimationPackType, Dictionary<SkeletonAnimationEmotionType, Spine.Unity.AnimationReferenceAsset>>();

                for(int i = 0; i < packs.Length; i++) {
                    var emotionDictionary = new Dictionary<SkeletonAnimationEmotionType, Spine.Unity.AnimationReferenceAsset>();

                    _dictionary.Add(packs[i].type, emotionDictionary);

                    for(int j = 0; j < packs[i].emotions.Length; j++) {
                        emotionDictionary.Add(packs[i].emotions[j].type, packs[i].emotions[j].animation);
                    }
                }
            }

            return _dictionary;
        }
    }
}

[System.Serializable]
public class SkeletonAnimationPack {
    public SkeletonAnimationPackType type;
    public SkeletonAnimationEmotion[] emotions;
}

[System.Serializable]
public class SkeletonAnimationEmotion {
    public SkeletonAnimationEmotionType type;

    public Spine.Unity.AnimationReferenceAsset animation;
}
