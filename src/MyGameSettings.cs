/*
 * Holds the player's saved state as a singleton asset: lives with a timed refill, coins, top level
 * reached, daily login chain, rate-us prompt timing, video reward counts, and the boosters,
 * bonuses and characters. Init applies frame-rate settings and subscribes to global events.
 * Through those events the state is reset for a new game, written to SaveGameManager, and later
 * restored and finished off. lastLifeTime links the life methods: DecreaseLives starts a refill
 * period, UpdateLivesWithTime turns elapsed periods into lives, and DateTime.MaxValue marks that
 * no refill is pending.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using LandeLor;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UniRx;

[CreateAssetMenu(menuName = "Game/Data/MyGameSettings")]
public class MyGameSettings : GenericCollectionSigleton<MyGameSettings>
{
    /// <summary>
    /// Returns maxEpisode once topLevel is beyond the level number maxEpisode.GetActualLevelNum
    /// reports for its last index (numLevels - 1); otherwise returns the episode that contains
    /// topLevel.
    /// </summary>
    public VM_Episode TopLevelEpisode
    { 
        get 
        {
            return topLevel > maxEpisode.GetActualLevelNum(maxEpisode.numLevels - 1) ?
                maxEpisode : VM_Episode.GetEpisodeFromLevel(topLevel);
        } 
    }

    public int targetFrameRate;
    public int vSyncCount;
    /// <summary>
    /// Highest level reached. It starts at 1 on defaults, is raised by OnLevelFinished and is saved
    /// under "topLevel".
    /// </summary>
    public int topLevel;
    public VM_Episode maxEpisode;
    /// <summary>
    /// Copy of topLevel taken when a level starts, so it still holds the earlier value after
    /// OnLevelFinished raises topLevel.
    /// </summary>
    [HideInInspector]
    public int prevTopLevel;

    #region VARIABLES
    public int startCoins;
    /// <summary>
    /// Current lives, kept within 0..livesMax by each method here that changes it.
    /// </summary>
    public IntReactiveProperty lives;
    public int livesMax;
    /// <summary>
    /// Seconds needed to refill one life.
    /// </summary>
    public float lifeRefillTime;
    public int fullLivesPrice;
    /// <summary>
    /// Start of the current refill period; DateTime.MaxValue means no refill is counting.
    /// </summary>
    public DateTime lastLifeTime;
    #endregion

    #region COINS PURCHASE -------------------
    public IntReactiveProperty coins;

    public int additionalMovesPrice;
    public int ratingStarReward;

    public bool bEditorMode;

    public DateTime lastLoginDate;
    public string chainTestTime_LastLoginDate;
    public int chainDay;
    public bool bDailyRewardRequired;
    /// <summary>
    /// Whole days since the previous login. HandleLastLoginDate sets it and ShowDailyReward reads
    /// it, so HandleLastLoginDate must run first.
    /// </summary>
    private int loginDayDifference;

    public DateTime rateUsNextDate;
    public bool bRateUsHasBeenShown;
    public bool bRateUsRequired;

    /// <summary>
    /// Video rewards counted today. It is cleared on load when the last save fell on a different
    /// calendar day.
    /// </summary>
    [HideInInspector]
    public int videoRewards = 0;
    public int videoReward1;
    public int videoReward2;
    public DateTime lastVideoAdTime;

    public int boosterAmountChapterReward;
    public int bonusAmountChapterReward;
    public int coinsAmountChapterReward;


    public BoosterItem[] boosterItems;
    public BonusItem[] bonusItems;
    public GameCharacter[] gameCharacters;
    public GameCharacter gameCharacter;
    public GameCharacter defaultGameCharacter;
    public GameCharacter forcedGameCharacter;
    #endregion

    #region GOOGLE ANALYTICS
    [SerializeField]
    private GameObject googleAnalyticsPrefab;
    private GoogleAnalyticsV4 _googleAnalytics;
    #endregion

    public int lastLevel;
    public int lastLevelTries;

    public SoundType defaultButtonSound;
    public SoundType livesDecreasedSound;

    #region TEST
    private void OnEnable()
    {
    }

    #endregion
    private static MyGameSettings GetCollection()
    {
        return CollectionManager<SettingsManager>.Instance.GetCollection<MyGameSettings>();
    }

    #region INIT
    public override void Init()
    {
        base.Init();
        Debug.Log(this + " Init()");

        // Applies this asset's frame-rate and vsync values at startup.
        Application.targetFrameRate = targetFrameRate;
        QualitySettings.vSyncCount = vSyncCount;

        // Turns off Unity logging, so Debug.Log calls after this line produce no output.
        Debug.unityLogger.logEnabled = false;

        // Save-cycle listeners: defaults for a new game, gathering values to write, spreading
        // loaded values back, and a completion step that needs the loaded values.
        EventManager.StartListening("SaveGame_SetDefaults", SaveGame_SetDefaults_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("SaveGame_GatherData", SaveGame_GatherData_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("SaveGame_SpreadData", SaveGame_SpreadData_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("SaveGame_SpreadData_Complete", SaveGame_SpreadData_Complete_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("OnLevelStarted", OnLevelStarted_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("OnLevelFinished", OnLevelFinished_Listener, LandeLor.EventType.GlobalEvent);
        EventManager.StartListening("OnSceneLoad", OnSceneLoad_Listener, LandeLor.EventType.GlobalEvent);
        // The active scene is handled directly here so its buttons get sounds too; scenes loaded
        // later arrive through the OnSceneLoad event.
        OnSceneLoad_Listener(UnityEngine.SceneManagement.SceneManager.GetActiveScene());
        // Starts with no refill pending; a later defaults or load event overwrites this.
        lastLifeTime = DateTime.MaxValue;
        forcedGameCharacter = null;
    }

    public BonusItem GetBonusItem(int num)
    {
        // Returns null when num is at or past the end of bonusItems.
        return bonusItems.Length > num ? bonusItems[num] : null;
    }
    /// <summary>
    /// Linear search by asset name; returns null when no item matches.
    /// </summary>
    public BonusItem GetBonusItem(string name)
    {
        for (int i = 0; i < bonusItems.Length; i++)
        {
            if (bonusItems[i].name == name)
                return bonusItems[i];
        }
        return null;
    }
    public BoosterItem GetBoosterItem(int num)
    {
        // Returns null when num is at or past the end of boosterItems.
        return boosterItems.Length > num ? boosterItems[num] : null;
    }
    public BoosterItem GetBoosterItem(string name)
    {
        for (int i = 0; i < boosterItems.Length; i++)
        {
            if (boosterItems[i].name == name)
                return boosterItems[i];
        }
        return null;
    }

    /// <summary>
    /// Matches by reference and returns -1 when the character is not in gameCharacters.
    /// </summary>
    public int GetCharacterIndex(GameCharacter character)
    {
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            if (gameCharacters[i] == character)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Wraps any index into range, so stepping past either end continues at the other. With 5
    /// characters, 7 gives 2, -2 gives 3 and -5 gives 0. num / gameCharacters.Length is already
    /// integer division, so Floor leaves it unchanged.
    /// </summary>
    public GameCharacter GetGameCharacter(int num)
    {
        if (num < 0)
        {
            num = gameCharacters.Length - (Mathf.Abs(num) - Mathf.Abs((int)Mathf.Floor(num / gameCharacters.Length)) * gameCharacters.Length);
        }
        return gameCharacters[num - (int)Mathf.Floor(num / gameCharacters.Length) * gameCharacters.Length];
    }
    public GameCharacter GetGameCharacter(string name)
    {
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            if (gameCharacters[i].name == name)
                return gameCharacters[i];
        }
        return null;

    }
    /// <summary>
    /// Moves gameCharacter to the next or previous unlocked character, wrapping around the array
    /// and skipping locked ones. Example: four characters, current at index 2, and only index 0
    /// also unlocked; going forward checks index 3, then wraps to 0. If no other character is
    /// unlocked, or the current one is not in the array, gameCharacter stays unchanged.
    /// </summary>
    public void SwitchCharacter(bool next)
    {
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            if (gameCharacter == gameCharacters[i])
            {
                if (next)
                {
                    // SEARCH FORWARD
                    bool found = false;
                    for (int j = i + 1; j < gameCharacters.Length; j++)
                    {
                        if (gameCharacters[j].bUnlocked)
                        {
                            gameCharacter = gameCharacters[j];
                            found = true;
                            break;
                        }
                    }
                    // Wrap-around scan from the start up to, but not including, the current index.
                    if (!found)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            if (gameCharacters[j].bUnlocked)
                            {
                                gameCharacter = gameCharacters[j];
                                found = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    bool found = false;
                    for (int j = i - 1; j >= 0; j--)
                    {
                        if (gameCharacters[j].bUnlocked)
                        {
                            gameCharacter = gameCharacters[j];
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                    {
                        // Backward wrap-around scans from the end down to just after the current
                        // index.
                        for (int j = gameCharacters.Length - 1; j > i; j--)
                        {
                            if (gameCharacters[j].bUnlocked)
                            {
                                gameCharacter = gameCharacters[j];
                                found = true;
                                break;
                            }
                        }
                    }
                }
                break;
            }
        }
    }
    #endregion

    #region LIVES
    /// <summary>
    /// Runs TestLivesWithTime on fixed inputs, logging each expected outcome so it can be compared
    /// with the logged result.
    /// </summary>
    internal void TestLives()
    {
        Debug.Log("Test. Expected result: none");
        TestLivesWithTime(4, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 05, 10));

        Debug.Log("Test. Expected result: curLives: 5");
        TestLivesWithTime(4, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 05, 30));

        Debug.Log("Test. Expected result: curLives: 2, lastLifeTime: 16:06:00");
        TestLivesWithTime(0, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 06, 00));

        Debug.Log("Test. Expected result: curLives: 2, lastLifeTime: 16:06:00");
        TestLivesWithTime(0, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 06, 05));

        Debug.Log("Test. Expected result: curLives: 2, lastLifeTime: 16:06:00");
        TestLivesWithTime(0, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 06, 15));

        Debug.Log("Test. Expected result: curLives: 2, lastLifeTime: 16:06:00");
        TestLivesWithTime(0, 30, new DateTime(2018, 09, 17, 16, 05, 00), new DateTime(2018, 09, 17, 16, 06, 25));
    }
    /// <summary>
    /// Uses the same refill arithmetic as UpdateLivesWithTime. Its parameters shadow the
    /// lifeRefillTime and lastLifeTime fields, so only the returned life count comes out and no
    /// stored state changes; livesMax is still read from the field.
    /// </summary>
    public int TestLivesWithTime(int curLives, float lifeRefillTime, DateTime lastLifeTime, DateTime now)
    {
        Debug.Log(string.Format("TestLives. curLives:{0}, lifeRefillTime:{1}, lastLifeTime:{2}, now:{3}",
            curLives, lifeRefillTime, lastLifeTime, now
            ));

        if (lastLifeTime < now)
        {
            TimeSpan elapsedTime = now.Subtract(lastLifeTime);
            float refillAmounts = (float)elapsedTime.TotalSeconds / lifeRefillTime;
            float refillAmounts_d = (float)(elapsedTime.TotalSeconds / lifeRefillTime) - Mathf.Floor(refillAmounts);

            if (refillAmounts >= 1)
            {
                int additionalLives = Mathf.FloorToInt(refillAmounts);

                TimeSpan subtract = new TimeSpan((long)(refillAmounts_d * lifeRefillTime) * TimeSpan.TicksPerSecond);

                lastLifeTime = now.Subtract(subtract);
                curLives = Mathf.Clamp(curLives + additionalLives, 0, livesMax);
                if (curLives == livesMax)
                {
                    lastLifeTime = DateTime.MaxValue;
                            
                }
                Debug.Log(string.Format("Result: refillAmounts:{0}, additionalLives:{1}, refillAmounts_d:{2}, subtract:{3}, lastLifeTime:{4}, curLives:{5}",
                    refillAmounts,
                    additionalLives,
                    refillAmounts_d,
                    subtract,
                    lastLifeTime,
                    curLives));
            }
            else
            {
                Debug.Log("Result: none");
            }
        }

        return curLives;
    }

    /// <summary>
    /// Turns time elapsed since lastLifeTime into lives. With lifeRefillTime 30 and 75 seconds
    /// elapsed, refillAmounts is 2.5, so 2 lives are added. The 0.5 remainder (15 seconds) is kept
    /// by moving lastLifeTime to 15 seconds before now, so progress toward the next life carries
    /// over.
    /// </summary>
    public void UpdateLivesWithTime()
    {
        // A MaxValue lastLifeTime fails this test, so nothing happens while no refill is pending.
        if (lastLifeTime < DateTime.Now)
        {
            TimeSpan elapsedTime = DateTime.Now.Subtract(lastLifeTime);
            float refillAmounts = (float)elapsedTime.TotalSeconds / lifeRefillTime;
            float refillAmounts_d = (float)(elapsedTime.TotalSeconds / lifeRefillTime) - Mathf.Floor(refillAmounts);

            if (refillAmounts >= 1)
            {
                int additionalLives = Mathf.FloorToInt(refillAmounts);

                // Converts the leftover fraction into whole seconds, dropping any part of a
                // second.
                TimeSpan subtract = new TimeSpan((long)(refillAmounts_d * lifeRefillTime) * TimeSpan.TicksPerSecond);

                lastLifeTime = DateTime.Now.Subtract(subtract);
                lives.Value = Mathf.Clamp(lives.Value + additionalLives, 0, livesMax);
                // At full lives the timer stops, so further elapsed time cannot add lives past the
                // cap.
                if (lives.Value == livesMax)
                {
                    lastLifeTime = DateTime.MaxValue;
                    
                }

                // Saves only when lives were actually added.
                SaveGameManager.Save();
            }
        }
    }

    /// <summary>
    /// Shows the time until the next life as mm:ss; lastLifeTime 10 seconds ago with lifeRefillTime
    /// 30 gives 00:20. Shows "--:--" when lives are full or no refill is counting. Only the Minutes
    /// and Seconds parts of the span are formatted.
    /// </summary>
    public string GetStringTimeTillNextLife()
    {
        if (lives.Value < livesMax && lastLifeTime < DateTime.Now)
        {
            TimeSpan timeLeft = lastLifeTime.AddSeconds(lifeRefillTime).Subtract(DateTime.Now);
            return timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
        }
        else
        {
            return "--:--";
        }
    }

    /// <summary>
    /// Restores full lives and stops the refill timer, then saves.
    /// </summary>
    public void RefillLives()
    {
        lives.Value = livesMax;
        lastLifeTime = DateTime.MaxValue;
        Debug.Log("Resetting lastLifeTime to maxValue: " + lastLifeTime);
        SaveGameManager.Save();
    }
    public void DecreaseLives()
    {
        // Never goes below zero; losing with no lives left still plays the sound and saves, but
        // lives stay at 0.
        lives.Value = Mathf.Clamp(lives.Value - 1, 0, livesMax);
        // update reset time only if it's our first life lost (lastLifeTime > now).
        // otherwise user will never get lives if he plays more than 1 game per refillTime period
        if (lastLifeTime > DateTime.Now)
        {
            lastLifeTime = DateTime.Now;
            Debug.Log("Setting lastLifeTime to: " + lastLifeTime);
        }
        livesDecreasedSound.Play();
        SaveGameManager.Save();
    }
    #endregion

    #region BUTTONS SFX
    /// <summary>
    /// Gives each Button in the scene that lacks a ButtonSound one that plays defaultButtonSound;
    /// buttons that already have one keep it. The event payload must be a Scene, since it is cast
    /// directly.
    /// </summary>
    private void OnSceneLoad_Listener(object scene)
    {
        List<Button> buttons = MathOps.FindObjectsOfTypeAll<Button>((UnityEngine.SceneManagement.Scene)scene);
        for (int i = 0; i < buttons.Count; i++)
        {
            ButtonSound buttonSound = buttons[i].GetComponent<ButtonSound>();
            if (buttonSound == null)
            {
                buttonSound = buttons[i].gameObject.AddComponent<ButtonSound>();
                buttonSound.onClick = defaultButtonSound;
            }
        }
    }

    #endregion

    #region LEVELSTATS
    private void OnLevelStarted_Listener()
    {
        prevTopLevel = topLevel;
        
    }
    private void OnLevelFinished_Listener()
    {
        // Only moves forward. With topLevel 10, finishing level 4 leaves it at 10, while finishing
        // level 10 gives 11.
        topLevel = Mathf.Max(topLevel, VM_Level.current.globalNum.Value + 1);
    }
    #endregion

    #region SAVE DATA

    /// <summary>
    /// Builds fresh-game state: level 1, full lives with no refill pending, starting coins, the
    /// chain reset, and rate-us scheduled three days out. Every item and character is reset, and
    /// then the default character is unlocked and selected.
    /// </summary>
    private void SaveGame_SetDefaults_Listener()
    {
        Debug.Log(this + " SaveGame_SetDefaults");

        bEditorMode = false;

        topLevel = 1;

        lives.Value = livesMax;

        coins.Value = startCoins;

        lastLifeTime = DateTime.MaxValue;

        lastLoginDate = DateTime.Now;

        chainDay = 0;

        bRateUsHasBeenShown = false;
        SetNewRateUsDate();

        videoRewards = 0;
        lastVideoAdTime = DateTime.Now;

        gameCharacter = null;
        forcedGameCharacter = null;

        lastLevel = 0;
        lastLevelTries = 0;

        for (int i = 0; i < boosterItems.Length; i++)
        {
            boosterItems[i].Reset();
        }
        for (int i = 0; i < bonusItems.Length; i++)
        {
            bonusItems[i].Reset();
        }
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            gameCharacters[i].Reset();
        }

        // Comes after the reset loop, so the default character ends up unlocked whatever Reset
        // sets.
        defaultGameCharacter.bUnlocked = true;
        gameCharacter = defaultGameCharacter;
        VM_Episode.ResetAllEpisodes();
    }

    /// <summary>
    /// JsonUtility cannot serialize a bare list at top level, so each saved list is wrapped in a
    /// serializable class with one field.
    /// </summary>
    [Serializable]
    public class BoosterItemSaveDataList
    {
        public List<BoosterItemSaveData> boosterItemSaveData;
    }

    [Serializable]
    public class BonusItemSaveDataList
    {
        public List<BonusItemSaveData> bonusItemSaveData;
    }

    [Serializable]
    public class GameCharacterSaveDataList
    {
        public List<GameCharacterSaveData> gameCharacterSaveData;
    }

    [Serializable]
    public class EpisodesSaveDataList
    {
        public List<EpisodeStats_SaveData> episodeStatsSaveData;
    }

    /// <summary>
    /// Writes every persisted value to SaveGameManager under fixed keys.
    /// SaveGame_SpreadData_Listener reads the same keys, so a renamed key must change in both
    /// places. DateTimes are stored through ToString and read back with DateTime.TryParse.
    /// </summary>
    private void SaveGame_GatherData_Listener()
    {
        Debug.Log(this + " SaveGame_Gather");
        SaveGameManager.SetInt("topLevel", topLevel);
        SaveGameManager.SetInt("lives", lives.Value);

        SaveGameManager.SetString("lastLifeTime", lastLifeTime.ToString());
        SaveGameManager.SetString("lastLoginDate", lastLoginDate.ToString());
        SaveGameManager.SetInt("chainDay", chainDay);

        SaveGameManager.SetString("rateUsNextDate", rateUsNextDate.ToString());
        SaveGameManager.SetBool("bRateUsHasBeenShown", bRateUsHasBeenShown);

        SaveGameManager.SetInt("videoRewards", videoRewards);
        // Stores the time of saving, not the lastVideoAdTime field, so on load the day of the last
        // save is compared with today.
        SaveGameManager.SetString("lastVideoAdTime", DateTime.Now.ToString());

        SaveGameManager.SetInt("coins", coins.Value);

        SaveGameManager.SetInt("lastLevel", lastLevel);
        SaveGameManager.SetInt("lastLevelTries", lastLevelTries);

        // An unset character is stored as an empty name, which matches no character on load.
        SaveGameManager.SetString("gameCharacter", gameCharacter != null ? gameCharacter.name : string.Empty);

        BoosterItemSaveDataList boosterItemSaveDataList = new BoosterItemSaveDataList();
        boosterItemSaveDataList.boosterItemSaveData = new List<BoosterItemSaveData>();
        for (int i = 0; i < boosterItems.Length; i++)
        {
            boosterItemSaveDataList.boosterItemSaveData.Add(boosterItems[i].Serialize());
        }
        SaveGameManager.SetString("boosterItemList", JsonUtility.ToJson(boosterItemSaveDataList));

        BonusItemSaveDataList bonusItemSaveDataList = new BonusItemSaveDataList();
        bonusItemSaveDataList.bonusItemSaveData = new List<BonusItemSaveData>();
        for (int i = 0; i < bonusItems.Length; i++)
        {
            bonusItemSaveDataList.bonusItemSaveData.Add(bonusItems[i].Serialize());
        }
        SaveGameManager.SetString("bonusItemList", JsonUtility.ToJson(bonusItemSaveDataList));

        GameCharacterSaveDataList gameCharacterSaveDataList = new GameCharacterSaveDataList();
        gameCharacterSaveDataList.gameCharacterSaveData = new List<GameCharacterSaveData>();
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            gameCharacterSaveDataList.gameCharacterSaveData.Add(gameCharacters[i].Serialize());
        }
        SaveGameManager.SetString("gameCharacterList", JsonUtility.ToJson(gameCharacterSaveDataList));

        EpisodesSaveDataList episodesSaveDataList = new EpisodesSaveDataList();
        episodesSaveDataList.episodeStatsSaveData = new List<EpisodeStats_SaveData>();
        // Episodes are stored in VM_Episode.List order and restored by the same position.
        for (int i = 0; i < VM_Episode.List.Count; i++)
        {
            episodesSaveDataList.episodeStatsSaveData.Add(VM_Episode.List[i].Serialize());
        }
        SaveGameManager.SetString("episodesList", JsonUtility.ToJson(episodesSaveDataList));

        SaveGameManager.SetString("dailyRewardsData", JsonUtility.ToJson(VM_Shop.Instance.SerializeDailyRewards()));
    }

    /// <summary>
    /// Reverses GatherData. Missing or unparsable dates fall back: lastLifeTime to no refill
    /// pending, lastLoginDate to now, rateUsNextDate to three days out, and lastVideoAdTime to
    /// MinValue.
    /// </summary>
    private void SaveGame_SpreadData_Listener()
    {
        Debug.Log(this + " SaveGame_Spread");
        topLevel = SaveGameManager.GetInt("topLevel");

        if (!DateTime.TryParse(SaveGameManager.GetString("lastLifeTime"), out lastLifeTime))
        {
            lastLifeTime = DateTime.MaxValue;
        }

        lives.Value = SaveGameManager.GetInt("lives");

        if (!DateTime.TryParse(SaveGameManager.GetString("lastLoginDate"), out lastLoginDate))
        {
            lastLoginDate = DateTime.Now;
        }

        chainDay = SaveGameManager.GetInt("chainDay", 0);

        if (!DateTime.TryParse(SaveGameManager.GetString("rateUsNextDate"), out rateUsNextDate))
        {
            SetNewRateUsDate();
        }

        bRateUsHasBeenShown = SaveGameManager.GetBool("bRateUsHasBeenShown", false);

        if (!DateTime.TryParse(SaveGameManager.GetString("lastVideoAdTime"), out lastVideoAdTime))
        {
            lastVideoAdTime = DateTime.MinValue;
        }
        videoRewards = SaveGameManager.GetInt("videoRewards");
        // Clears the daily counter when the stored time falls on a different calendar day; a
        // MinValue from a failed parse also clears it.
        if (lastVideoAdTime.Date != DateTime.Now.Date)
        {
            videoRewards = 0;
        }

        // Lives below max with lastLifeTime still in the future, including the MaxValue marker,
        // have no usable refill start, so they are set straight to full.
        if (lives.Value < livesMax && lastLifeTime > DateTime.Now)
        {
            lives.Value = livesMax;
            lastLifeTime = DateTime.MaxValue;
        }

        coins.Value = SaveGameManager.GetInt("coins");

        lastLevel = SaveGameManager.GetInt("lastLevel");
        lastLevelTries = SaveGameManager.GetInt("lastLevelTries");

        // Resets every booster, then applies saved entries matched by name. Items missing from the
        // save keep their reset values, and saved names with no matching item are ignored.
        BoosterItemSaveDataList boosterItemSaveDataList = JsonUtility.FromJson<BoosterItemSaveDataList>(SaveGameManager.GetString("boosterItemList"));
        for (int i = 0; i < boosterItems.Length; i++)
        {
            boosterItems[i].Reset();
        }
        for (int i = 0; i < boosterItemSaveDataList.boosterItemSaveData.Count; i++)
        {
            for (int j = 0; j < boosterItems.Length; j++)
            {
                if (boosterItems[j].name == boosterItemSaveDataList.boosterItemSaveData[i].name)
                {
                    boosterItems[j].Deserialize(boosterItemSaveDataList.boosterItemSaveData[i]);
                }
            }
        }

        // Bonuses follow the same reset-then-match-by-name rule as boosters.
        BonusItemSaveDataList bonusItemSaveDataList = JsonUtility.FromJson<BonusItemSaveDataList>(SaveGameManager.GetString("bonusItemList"));
        for (int i = 0; i < bonusItems.Length; i++)
        {
            bonusItems[i].Reset();
        }
        for (int i = 0; i < bonusItemSaveDataList.bonusItemSaveData.Count; i++)
        {
            for (int j = 0; j < bonusItems.Length; j++)
            {
                if (bonusItems[j].name == bonusItemSaveDataList.bonusItemSaveData[i].name)
                {
                    bonusItems[j].Deserialize(bonusItemSaveDataList.bonusItemSaveData[i]);
                }
            }
        }

        GameCharacterSaveDataList gameCharacterSaveDataList = JsonUtility.FromJson<GameCharacterSaveDataList>(SaveGameManager.GetString("gameCharacterList"));
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            gameCharacters[i].Reset();
        }
        for (int i = 0; i < gameCharacterSaveDataList.gameCharacterSaveData.Count; i++)
        {
            for (int j = 0; j < gameCharacters.Length; j++)
            {
                if (gameCharacterSaveDataList.gameCharacterSaveData.Count > i && gameCharacters[j].name == gameCharacterSaveDataList.gameCharacterSaveData[i].name)
                {
                    gameCharacters[j].Deserialize(gameCharacterSaveDataList.gameCharacterSaveData[i]);
                }
            }
        }
        // Restores the saved selection only if that character exists and is unlocked. Otherwise
        // the default character is unlocked and chosen, so gameCharacter is not left null here.
        gameCharacter = null;
        forcedGameCharacter = null;
        for (int i = 0; i < gameCharacters.Length; i++)
        {
            if (gameCharacters[i].name == SaveGameManager.GetString("gameCharacter") && gameCharacters[i].bUnlocked)
            {
                Debug.Log("Using character: " + gameCharacters[i].name);
                gameCharacter = gameCharacters[i];
                break;
            }
        }
        if (gameCharacter == null)
        {
            defaultGameCharacter.bUnlocked = true;
            gameCharacter = defaultGameCharacter;
        }

        EpisodesSaveDataList episodesSaveDataList = JsonUtility.FromJson<EpisodesSaveDataList>(SaveGameManager.GetString("episodesList"));
        // Episodes are matched by position: save entries beyond VM_Episode.List are ignored, and
        // episodes without an entry keep their reset state.
        VM_Episode.ResetAllEpisodes();
        for (int i = 0; i < VM_Episode.List.Count; i++)
        {
            if (episodesSaveDataList.episodeStatsSaveData.Count > i)
            {
                VM_Episode.List[i].Deserialize(episodesSaveDataList.episodeStatsSaveData[i]);
            }
        }

        VM_Shop.Instance.DeserializeDailyRewards(JsonUtility.FromJson<DailyRewardsData>(SaveGameManager.GetString("dailyRewardsData")));
    }

    /// <summary>
    /// Runs after every value is restored, because the offline refill needs lives and lastLifeTime,
    /// and the rate-us check needs its date and flag.
    /// </summary>
    private void SaveGame_SpreadData_Complete_Listener()
    {
        UpdateLivesWithTime();
        HandleRateUsDate();
    }

    /// <summary>
    /// Lets callers reset to defaults directly, without going through the event.
    /// </summary>
    internal void SetDefaults()
    {
        SaveGame_SetDefaults_Listener();
    }

    /// <summary>
    /// Flags a daily reward when the player is past level 1 and at least one whole day has passed
    /// since the last login. TimeSpan.Days counts full 24-hour spans, so 23 hours across midnight
    /// gives 0. On level 1 the chain is reset instead. The login time is then updated and saved.
    /// </summary>
    public void HandleLastLoginDate()
    {
        bDailyRewardRequired = false;
        loginDayDifference = DateTime.Now.Subtract(lastLoginDate).Days;
        Debug.Log("Login day difference: " + loginDayDifference);
        if (topLevel != 1 && loginDayDifference > 0)
        {
            bDailyRewardRequired = true;
        }
        else
        {
            if (topLevel == 1)
            {
                chainDay = 0;
            }
            bDailyRewardRequired = false;
        }

        lastLoginDate = DateTime.Now;

        SaveGameManager.Save();
    }

    /// <summary>
    /// Advances the login chain: a gap of exactly one day continues it, and any other gap restarts
    /// it at 1. Values outside 0..6 are wrapped first, so the chain runs 1 to 7. For example,
    /// chainDay 6 with a one-day gap becomes 7, and the next consecutive day goes 7 to 0 to 1.
    /// </summary>
    public void ShowDailyReward()
    {
        bDailyRewardRequired = false;
        if (chainDay < 0 || chainDay >= 7)
        {
            chainDay = 0;
        }
        if (loginDayDifference == 1)
        {
            chainDay++;
        }
        else
        {
            chainDay = 1;
        }
        SaveGameManager.Save();
        VM_Shop.Instance.ShowDailyBonusGUI(chainDay);
    }

    /// <summary>
    /// Schedules the next rate-us prompt three days from now.
    /// </summary>
    public void SetNewRateUsDate()
    {
        rateUsNextDate = DateTime.Now.AddDays(3);
    }

    public void HandleRateUsDate()
    {
        // Due from the prompt's date on, so a player who misses that day is asked on the next
        // visit.
        bRateUsRequired = (DateTime.Now.Date >= rateUsNextDate.Date && !bRateUsHasBeenShown);
    }

    /// <summary>
    /// Clears the pending flag and pushes the next prompt three days out before opening the panel,
    /// so HandleRateUsDate will not flag it again until then.
    /// </summary>
    public void ShowRateUsMessage()
    {
        bRateUsRequired = false;
        SetNewRateUsDate();
        SaveGameManager.Save();
        VM_Shop.Instance.ShowRateUsPanelGUI();
    }

    /// <summary>
    /// Marks the prompt as handled for good, since HandleRateUsDate requires bRateUsHasBeenShown to
    /// be false. It then saves and opens the store page.
    /// </summary>
    public void RateApp()
    {
        bRateUsHasBeenShown = true;
        SaveGameManager.Save();
        Application.OpenURL("market://details?id=com.VelnoVo.JellyNova");
    }
    #endregion

    #region GOOGLE ANALYTICS
    /// <summary>
    /// Created on first access from the prefab, kept across scene loads, and its session started
    /// once; later calls return the same component.
    /// </summary>
    public GoogleAnalyticsV4 GoogleAnalytics
    {
        get
        {
            if (_googleAnalytics == null)
            {
                GameObject go = Instantiate(googleAnalyticsPrefab);
                DontDestroyOnLoad(go);
                _googleAnalytics = go.GetComponent<GoogleAnalyticsV4>();
                _googleAnalytics.StartSession();
            }
            return _googleAnalytics;
        }
    }
    #endregion
    /// <summary>
    /// True when width divided by height is below 1.5. For example, 1024x768 (1.33) counts as
    /// short, 1920x1080 (1.78) does not, and any portrait screen counts as short.
    /// </summary>
    public bool bShortScreenRatio
    {
        get
        {
            return (float)Screen.width / (float)Screen.height < 1.5f;
        }
    }
}
