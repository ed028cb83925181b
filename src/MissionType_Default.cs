/*
 * Runs one match-3 level from field appearance to the rating screen as a chain of named phases.
 * Assigning a string to State selects a phase, and each phase's Enter, Update and Exit methods are
 * grouped below under that name. Field turn events drive normal play through Turn, Wait and Idle,
 * and Idle decides Win or Lose. A win leads into a bonus stage: leftover moves become bonuses,
 * which are detonated row by row for coins, and then the rating and star rewards are shown.
 * Animator and dialogue events arrive through EventManager and advance the phases, while
 * tweensAmount counts pending collect tweens so that phases wait for them to land.
 */
using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using DG.Tweening;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Makes the mission type creatable as an asset from the editor's Create menu, so its tuning values
/// live in a ScriptableObject.
/// </summary>
[CreateAssetMenu(menuName = "Game/Data/MissionTypes/MissionType_Default")]
public class MissionType_Default : MissionType
{
    [Header("Bonus Stage Bonus Prefabs")]
    public GameObject[] bonusPrefabs;
    [Header("Bonus Stage Coins Rewards")]
    public ElementTypeCoinReward[] elementTypeCoinRewards;
    /// <summary>
    /// Built in Init from elementTypeCoinRewards. During the bonus stage, a destroyed element pays
    /// coins only when its type has a key here.
    /// </summary>
    private Dictionary<ElementType, int> elementTypeCoinRewardsDictionary;
    public Sprite coinSprite;
    public int ratingStarCoins;

    public float bonusSpawnTweenDelay;
    public float bonusSpawnTweenTime;

    public float bonusActivationDelay;
    /// <summary>
    /// The number of bonus detonations requested per bonus-stage step. A row is always processed
    /// whole, so one step can exceed this count.
    /// </summary>
    public int bonusActivationAmount;

    private LevelData levelData;
    private float scoreMaxValue;
    private int scoreToGet;
    private IDisposable scoreNormalizedDisposable;

    public GameObject collectableTweenObjectPrefab;
    public Ease collectablesEase;

    public GameObject coinTweenObjectPrefab;
    public Ease coinEase;

    /// <summary>
    /// Pending flying tweens. It is raised by OnTargetTweenStarted and by each bonus coin, and
    /// lowered when they finish. Wait and AwaitCoinTweens hold until it drops to zero or below.
    /// </summary>
    private int tweensAmount;

    /// <summary>
    /// Set by the cheat handlers so that Lose_Enter and ShowRating_Enter skip their analytics
    /// events.
    /// </summary>
    private bool bCheated;

    /// <summary>
    /// Seconds spent in the level. It accumulates in Update and is reported when the level is
    /// complete.
    /// </summary>
    private float missionTime;

    public GameObject bonusAppearanceFX;

    [Space(5.0f)]
    public Ease fieldAppearanceEase;
    public float fieldAppearanceTime;
    public float fieldAppearanceScale;
    public float cellAppearanceDelay;
    public float cellWobbleTime;

    public SoundType soundType_AwardStar;
    /// <summary>
    /// Pitch for each awarded star, indexed by star minus one. It needs at least three entries for
    /// OnRatingStar3.
    /// </summary>
    public float[] starPitch;
    public SoundType soundType_CoinsCollected;

    /// <summary>
    /// Applied to Time.timeScale while bonuses execute and reset to 1 when that phase exits.
    /// </summary>
    public float bonusStageTimescale;

    public GameObject boostersMessagePrefab;

    /// <summary>
    /// True while a life is still at stake. Every path that settles the level's outcome (win,
    /// abandon or quit) clears it.
    /// </summary>
    private bool bGameIsOn;

    /// <summary>
    /// Cells already chosen in DropBonuses. They are passed as ignored cells so no cell receives
    /// two bonuses.
    /// </summary>
    private List<ActiveCell> affectedCells;

    private ActivationProcess fakeProcess;

    /// <summary>
    /// Coin amounts for stars newly earned this run, consumed front first. AwardStar tweens pay
    /// them one at a time, and LevelCompleteEnter_Complete pays whatever is left.
    /// </summary>
    private List<int> starRewards;

    /// <summary>
    /// The level's stored rating captured before BeatLevel raises it. AwardStar uses it to tell new
    /// stars from ones already earned.
    /// </summary>
    private int levelPrevRating;

    public override void Init(IFieldController fieldController)
    {
        base.Init(fieldController);
        // The cheat hooks are registered first. Each win cheat jumps straight to the Win phase
        // with the score set to that star's threshold.
        EventManager.StartListening("CHEAT_WIN1", new UnityAction(() =>
        {
            CheatWin(1);
        }), LandeLor.EventType.SceneEvent, false);
        EventManager.StartListening("CHEAT_WIN2", new UnityAction(() =>
        {
            CheatWin(2);
        }), LandeLor.EventType.SceneEvent, false);
        EventManager.StartListening("CHEAT_WIN3", new UnityAction(() =>
        {
            CheatWin(3);
        }), LandeLor.EventType.SceneEvent, false);
        // Instant win bypasses the win animation entirely. It writes the best rating and score,
        // pays coins, beats the level, saves, and quits once the save callback fires.
        EventManager.StartListening("CHEAT_WIN_AND_QUIT", new UnityAction(() =>
        {
            if (!MyGameSettings.Instance.bEditorMode)
            {
                MyGameSettings.Instance.GoogleAnalytics.LogEvent("Cheats",
                                                                 "Level " + VM_Level.current.globalNum,
                                                                 "Instant win",
                                                                 guiVM.score.Value);

                Analytics.CustomEvent("Cheating", new Dictionary<string, object>
                {
                    { "level_num", VM_Level.current.globalNum.Value },
                    { "cheat_type", "Instant win" }
                });
            }

            // Rating 4 corresponds to three stars, since ShowRating_Enter treats rating N as N
            // minus one stars.
            VM_Level.current.rating.Value = 4;
            VM_Level.current.highscore.Value = guiVM.scoreMax.Value;
            // This is three stars' worth at 25 coins each, doubled for non-normal difficulty. For
            // example, NORMAL gives 25 × 1 × 3 = 75, and any other difficulty gives 150.
            guiVM.levelCoins.Value = 25 * ((VM_Level.current.difficulty == LevelDifficulty.NORMAL) ? 1 : 2) * 3;
            MyGameSettings.Instance.coins.Value += guiVM.levelCoins.Value;
            BeatLevel();
            // Quit runs only inside the save callback, so the level is left after the save reports
            // back, whether or not it succeeded.
            SaveGameManager.Save((successful) =>
            {
                guiVM.Quit();
            });

            DisableInput();
        }), LandeLor.EventType.SceneEvent, false);

        // Instant lose empties the moves and forces the Lose phase. bCheated suppresses the "Level
        // failed" analytics event in Lose_Enter.
        EventManager.StartListening("CHEAT_LOSE", new UnityAction(() =>
        {
            if (!MyGameSettings.Instance.bEditorMode)
            {
                MyGameSettings.Instance.GoogleAnalytics.LogEvent("Cheats",
                                                                 "Level " + VM_Level.current.globalNum,
                                                                 "Instant lose",
                                                                 guiVM.score.Value);

                Analytics.CustomEvent("Cheating", new Dictionary<string, object>
                {
                    { "level_num", VM_Level.current.globalNum.Value },
                    { "cheat_type", "Instant lose" }
                });
            }

            bCheated = true;

            guiVM.moves.Value = 0;

            State = "Lose";
        }), LandeLor.EventType.SceneEvent, false);

        // Input stays off until Idle_Enter or a dialogue enables it, so the player cannot swap
        // during the intro animations.
        DisableInput();

        // Dictionary.Add throws if two reward entries share an ElementType, so each type may
        // appear once in elementTypeCoinRewards.
        elementTypeCoinRewardsDictionary = new Dictionary<ElementType, int>();
        for (int i = 0; i < elementTypeCoinRewards.Length; i++)
        {
            elementTypeCoinRewardsDictionary.Add(elementTypeCoinRewards[i].type, elementTypeCoinRewards[i].coins);
        }

        // Without level data, moves, star thresholds and scoreToGet keep their previous values,
        // and only the color set falls back to all valid colors.
        levelData = Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>();

        if (levelData != null)
        {
            scoreToGet = levelData.scoreToGet;
            // The score bar's maximum is score3 plus score1, floored at 1 so it is never zero. For
            // example, 3000 + 1000 gives 4000, and 0 + 0 gives 1.
            guiVM.scoreMax.Value = (int) Mathf.Max((levelData.score3 + levelData.score1), 1.0f);
            guiVM.star1Score.Value = levelData.score1;
            guiVM.star2Score.Value = levelData.score2;
            guiVM.star3Score.Value = levelData.score3;
            guiVM.moves.Value = levelData.maxMoves;

            // Colors are stored by name in the level data and resolved to ColorType objects. An
            // empty or missing list falls back to every valid color.
            if (levelData.activeColorTypes != null && levelData.activeColorTypes.Count > 0)
            {
                List<ColorType> newActiveColorTypes = new List<ColorType>();

                for (int i = 0; i < levelData.activeColorTypes.Count; i++)
                {
                    newActiveColorTypes.Add(Config.Instance.match3Data.GetColorTypeByName(levelData.activeColorTypes[i]));
                }

                Config.Instance.match3Data.SetActiveColors(newActiveColorTypes);
            }
            else
            {
                Config.Instance.match3Data.SetActiveColors(Config.Instance.match3Data.validColors);
            }
        }
        else
        {
            Config.Instance.match3Data.SetActiveColors(Config.Instance.match3Data.validColors);
        }

        // The score is zeroed before InvalidateStartValues, so the GUI's start values are taken
        // from a fresh score.
        guiVM.score.Value = 0;
        guiVM.InvalidateStartValues();

        // These two events track flying target tweens. When the last one finishes during Wait,
        // play returns to Idle, which re-checks the goals.
        EventManager.StartListening("OnTargetTweenStarted", new UnityAction(() =>
        {
            tweensAmount++;
        }), LandeLor.EventType.SceneEvent, false);
        EventManager.StartListening("OnTargetTweenFinished", new UnityAction(() =>
        {
            tweensAmount--;

            if (State == "Wait" && tweensAmount <= 0)
            {
                State = "Idle";
            }
        }), LandeLor.EventType.SceneEvent, false);
        // The counter is reset after the listeners are added, so any count carried over from
        // earlier is discarded before play begins.
        tweensAmount = 0;

        bCheated = false;

        RegisterFieldGameListeners();
        RegisterAnimatorListeners();
        RegisterButtonListeners();

        // Starting the first phase comes after every listener is in place, because EnterScene's
        // animation ends in an animator event that must already be heard.
        State = "EnterScene";

        missionTime = 0.0f;

        bGameIsOn = true;

        // The attempt count is raised on each level start. BeatLevel reports it and resets it to
        // zero when a different level than the last beaten one is completed.
        MyGameSettings.Instance.lastLevelTries++;

        if (!MyGameSettings.Instance.bEditorMode)
        {
            MyGameSettings.Instance.GoogleAnalytics.LogScreen("Level " + VM_Level.current.globalNum);
            MyGameSettings.Instance.GoogleAnalytics.LogEvent("Level start",
                                                             "Level " + VM_Level.current.globalNum,
                                                             "Character " + (MyGameSettings.Instance.gameCharacter != null ? MyGameSettings.Instance.gameCharacter.name : "null"),
                                                             MyGameSettings.Instance.gameCharacter != null ? MyGameSettings.Instance.gameCharacter.curLevelNum : 0);

            Analytics.CustomEvent("LogScreen", new Dictionary<string, object>
            {
                { "screen_name", "level" }
            });

            Analytics.CustomEvent("Level start", new Dictionary<string, object>
            {
                { "level_num", VM_Level.current.globalNum.Value },
                { "character", MyGameSettings.Instance.gameCharacter != null ? MyGameSettings.Instance.gameCharacter.name : "null" },
                { "characer_level", MyGameSettings.Instance.gameCharacter != null ? MyGameSettings.Instance.gameCharacter.curLevelNum : 0 }
            });
        }
    }

    public override void Clear()
    {
        base.Clear(); 
    }

    /// <summary>
    /// Calls base.Update first so the shared phase logic runs, then adds the frame time to
    /// missionTime. Because Time.deltaTime is scaled, bonus-stage time is counted at
    /// bonusStageTimescale.
    /// </summary>
    public override void Update()
    {
        base.Update();

        missionTime += Time.deltaTime;
    }

    /// <summary>
    /// Input is toggled by broadcasting events rather than by touching the field directly. Whatever
    /// listens for these events decides what is blocked.
    /// </summary>
    public override void DisableInput()
    {
        EventManager.TriggerEvent("OnInputDisabled");
    }

    public override void EnableInput()
    {
        EventManager.TriggerEvent("OnInputEnabled");
    }

    /// <summary>
    /// Overrides the application-quit hook used by the mission system.
    /// </summary>
    public override void OnApplicationQuit()
    {
        // Quitting the app during a level that is still running costs a life. Win and giving up
        // clear bGameIsOn first, so the life is not taken twice; the editor's test play, whose
        // quit costs none, has no save to take it from.
        if (bGameIsOn && !MyGameSettings.Instance.bEditorMode)
            MyGameSettings.Instance.DecreaseLives();
    }

    //-------------------------
    // EnterScene
    //-------------------------
    public void EnterScene_Enter()
    {
        // Field systems are stopped so nothing matches or falls while elements are hidden and
        // animated in.
        DisableInput();

        fieldController.DisableSystems();

        // The field starts at its current scale times fieldAppearanceScale and tweens back to the
        // current scale. For example, a scale of 1 with a factor of 0.5 grows from 0.5 to 1.
        float scale = field.ParentTransform.localScale.x;
        field.ParentTransform.localScale = Vector3.one * scale * fieldAppearanceScale;
        field.ParentTransform.DOScale(scale, fieldAppearanceTime).SetEase(fieldAppearanceEase);

        field.ForEveryActiveInnerCell((cell) =>
        {
            cell.ForEveryElement((element) =>
            {
                if (element.ElementType != null)
                {
                    // Elements are parked far off-screen so they are invisible until their cell's
                    // turn in the reveal sequence below.
                    element.Transform.position = Vector3.one * 9999.0f;
                }
            });
        });

        Vector3 punch = Vector3.one * -0.15f;

        Sequence appearanceSequence = DOTween.Sequence();
        // After 10% of the appearance time, elements return cell by cell. Each reveal uses a
        // near-instant move followed by SnapToCell and a shrinking punch wobble.
        appearanceSequence.AppendInterval(fieldAppearanceTime * 0.1f).OnComplete(() =>
        {
            // The delay grows per cell, not per element, so all elements in one cell appear
            // together. For example, with three cells and cellAppearanceDelay 0.05, the delays are
            // 0, 0.05 and 0.1, and the delay ends at 0.15.
            float delay = 0.0f;
            field.ForEveryActiveInnerCell((cell) =>
            {
                cell.ForEveryElement((element) =>
                {
                    if (element.ElementType != null)
                    {
                        element.Transform.DOLocalMove(element.pCell.LocalWorldPosition, 0.001f).SetDelay(delay).OnComplete(() =>
                        {
                            element.SnapToCell();
                        });

                        element.Transform.DOPunchScale(punch, cellWobbleTime, 4, 1.0f).SetDelay(delay);
                    }
                });
                delay += cellAppearanceDelay;
            });

            Sequence targetsSequence = DOTween.Sequence();
            // The level-targets popup waits for the slower of the cell cascade and the field scale
            // tween. Its animator event LevelTargets_Complete then moves to WaitForDialogue.
            targetsSequence.AppendInterval(Mathf.Max(delay, fieldAppearanceTime)).OnComplete(() =>
            {
                guiVM.menuStateAnimator.SetTriggerCached("OnLevelTargets");
            });
        });
    }

    public void EnterScene_Update()
    {
    }

    public void EnterScene_Exit()
    {
    }

    //-------------------------
    // WaitForDialogue
    //-------------------------
    public void WaitForDialogue_Enter()
    {
        // Listening starts before OnLevelPlayable is broadcast, so a listener that answers that
        // event by raising OnDialogue is not missed.
        EventManager.StartListening("OnDialogue", OnDialogueListener);
        // This gives about three frames for a dialogue to claim the level. If none does, the timer
        // runs out and play goes on to ActivateBoosters.
        StateTimer = Time.deltaTime * 3.0f;

        EventManager.TriggerEvent("OnLevelPlayable");
    }

    /// <summary>
    /// Polls the phase timer and, when it has run out, stops listening for dialogue and moves on to
    /// ActivateBoosters.
    /// </summary>
    public void WaitForDialogue_Update()
    {
        if (bStateTimerOut)
        {
            EventManager.StopListening("OnDialogue", OnDialogueListener);
            State = "ActivateBoosters";
        }
    }

    /// <summary>
    /// A dialogue took over. The field is made interactive so the dialogue can involve the board,
    /// and State "None" parks the phase chain until OnDialogueEnd fires.
    /// </summary>
    private void OnDialogueListener()
    {
        EventManager.StopListening("OnDialogue", OnDialogueListener);
        EventManager.StartListening("OnDialogueEnd", OnDialogueEndListener);
        EnableInput();
        fieldController.EnableSystems();
        State = "None";
    }

    /// <summary>
    /// Handles the end of the dialogue by unsubscribing and continuing to ActivateBoosters, the
    /// same path as when no dialogue arrives.
    /// </summary>
    private void OnDialogueEndListener()
    {
        EventManager.StopListening("OnDialogueEnd", OnDialogueEndListener);
        State = "ActivateBoosters";
    }

    //-------------------------
    // ActivateBoosters
    //-------------------------
    public void ActivateBoosters_Enter()
    {
        DisableInput();

        fieldController.DisableSystems();

        bool bAtLeastOneBoosterSelected = false;
        // This only decides whether the boosters message is shown. With no booster selected, the
        // phase ends at once.
        for (int i = 0; i < MyGameSettings.Instance.boosterItems.Length; i++)
        {
            if (MyGameSettings.Instance.boosterItems[i].bSelected.Value)
            {
                bAtLeastOneBoosterSelected = true;
                break;
            }
        }

        if (bAtLeastOneBoosterSelected)
        {
            GameObject boostersMessageGameObject = GameObjectFactory.Instantiate(boostersMessagePrefab, false);
            Vector3 prevScale = boostersMessageGameObject.transform.localScale;
            boostersMessageGameObject.transform.SetParent(guiVM.canvas.transform, false);
            // The message is placed over the field. Its prefab scale is restored after reparenting
            // to the canvas, because SetParent with false keeps local values that the canvas would
            // otherwise rescale.
            boostersMessageGameObject.transform.position = field.ParentTransform.position;
            boostersMessageGameObject.transform.localScale = prevScale;

            // Each booster item's Activate receives the running time and its return is added. For
            // example, two items returning 0.5 each give 2 + 0.5 + 0.5 + 0.25 = 3.25 seconds
            // before the phase ends.
            float activationTimer = 2.0f;
            for (int i = 0; i < MyGameSettings.Instance.boosterItems.Length; i++)
            {
                activationTimer += MyGameSettings.Instance.boosterItems[i].Activate(activationTimer);
            }

            activationTimer += 0.25f;

            StateTimer = activationTimer;
        }
        else
        {
            State = "Idle";
        }
    }

    public void ActivateBoosters_Update()
    {
        // When the phase timer runs out, this clears IsBusy on every inner cell, then moves to
        // Idle.
        if (bStateTimerOut)
        {
            // Booster effects can leave cells busy, so all cells are cleared before normal play
            // resumes.
            field.ForEveryActiveInnerCell((cell) =>
            {
                cell.IsBusy = false;
            });
            State = "Idle";
        }
    }

    public void ActivateBoosters_Exit()
    {
        // Later turns count against moves. Firing turn-finished runs OnTurnFinishedListener, which
        // sets State to Wait or Idle depending on pending tweens.
        field.bTurnCounts = true;
        field.onTurnFinished.Invoke();

        fieldController.EnableSystems();
    }

    //-------------------------
    // Idle
    //-------------------------
    public void Idle_Enter()
    {
        // Goals are checked each time play settles. A met goal wins even when moves are at zero,
        // because GetGoalsStatus tests completion before moves.
        switch (GetGoalsStatus())
        {
            case GoalsStatus.MET:
                State = "Win";
                break;
            case GoalsStatus.FAILED:
                State = "Lose";
                break;
            default:
                EnableInput();
                break;
        }
    }

    public void Idle_Update()
    {
    }

    public void Idle_Exit()
    {
    }

    //-------------------------
    // Turn
    //-------------------------
    public void Turn_Enter()
    {
        // Input stays off for the whole turn and comes back only when Idle_Enter finds the level
        // still undecided.
        DisableInput();
        
        // Only turns flagged as counting cost a move. This flag is set true at the end of
        // ActivateBoosters.
        if (field.bTurnCounts)
        {
            guiVM.moves.Value--;
        }
    }
    
    public void Turn_Update()
    {
    }
    
    public void Turn_Exit()
    {
    }

    //-------------------------
    // Lose
    //-------------------------
    public void Lose_Enter()
    {
        // Cheated losses are not reported, so analytics sees only real failures.
        if (!MyGameSettings.Instance.bEditorMode && !bCheated)
        {
            MyGameSettings.Instance.GoogleAnalytics.LogEvent("Level failed",
                                                             "Level " + VM_Level.current.globalNum,
                                                             "Mission balance ?",
                                                             guiVM.score.Value);

            Analytics.CustomEvent("Level failed", new Dictionary<string, object>
            {
                { "level_num", VM_Level.current.globalNum.Value }
            });
        }

        DisableInput();

        fieldController.DisableSystems();

        // The targets panel is hidden here. OutOfTurnsConfirm_Complete shows it again if extra
        // moves are bought.
        guiVM.targetsGridObject.Value.SetActive(false);

        Debug.Log("lose");

        // The animator trigger opens the out-of-turns dialogue. Its buttons are handled by
        // confirmOutOfTurns and cancelOutOfTurns.
        EventManager.TriggerEvent("OnOutOfTurns");
        guiVM.menuStateAnimator.SetTriggerCached("OnOutOfTurns");
    }
    
    public void Lose_Update()
    {
    }
    
    public void Lose_Exit()
    {
    }

    //-------------------------
    // Win
    //-------------------------
    public void Win_Enter()
    {
        // Input and field systems are stopped before the win animation. That animation's
        // AllTargetsDone events lead on to DropBonuses.
        DisableInput();

        fieldController.DisableSystems();

        EventManager.TriggerEvent("OnAllTargetsDone");

        Debug.Log("win");

        // Mark level as played
        bGameIsOn = false;

        guiVM.menuStateAnimator.SetTriggerCached("OnAllTargetsDone");
    }
    
    public void Win_Update()
    {
    }
    
    public void Win_Exit()
    {
    }

    //-------------------------
    // Wait
    //-------------------------
    public void Wait_Enter()
    {
        // The board is frozen while collect tweens fly. OnTargetTweenFinished returns to Idle when
        // the count reaches zero, and Wait_Exit restarts the systems.
        fieldController.DisableSystems();
    }

    public void Wait_Exit()
    {
        fieldController.EnableSystems();
    }

    //-------------------------
    // DropBonuses
    //-------------------------

    public void DropBonuses_Enter()
    {
        Debug.Log("DropBonuses Enter");
        // Game listeners are removed so bonus-stage turns no longer route through Turn and Idle.
        // Without this, moves would be spent and goals re-checked.
        UnregisterFieldGameListeners();

        guiVM.targetsGridObject.Value.SetActive(false);
        guiVM.coinsGridObject.Value.SetActive(true);

        // Each remaining move becomes one scheduled bonus drop, and every scheduled callback
        // lowers the moves, so the counter reaches zero. With no moves left, execution starts
        // immediately.
        if (guiVM.moves.Value > 0)
        {
            affectedCells = new List<ActiveCell>();

            StateTimer = 1.0f;

            float curTweenDelay = bonusSpawnTweenDelay;
            // The loop bound reads the moves while looping. The decrements happen later in tween
            // callbacks, so all initial moves are iterated.
            for (int i = 0; i < guiVM.moves.Value; i++)
            {
                // Free cells hold a plain token on top that has not been picked yet. When the
                // board runs out of them, the move is still consumed without a bonus.
                List<ActiveCell> freeCells = GetFreeActiveCells(affectedCells);

                if (freeCells.Count > 0)
                {
                    // Both the cell and the bonus prefab are chosen at random, and the cell is
                    // reserved at once so later iterations skip it.
                    ActiveCell targetCell = freeCells[UnityEngine.Random.Range(0, freeCells.Count)];
                    affectedCells.Add(targetCell);

                    GameObject bonusGo = GameObjectFactory.Instantiate(bonusPrefabs[UnityEngine.Random.Range(0, bonusPrefabs.Length)], false);
                    if (bonusGo != null)
                    {
                        // The bonus takes the replaced token's color and falls back to a random
                        // valid color when there is no token.
                        bonusGo.GetComponent<Element>().ColorType = targetCell.pToken != null ? targetCell.pToken.ColorType : Config.Instance.match3Data.GetRandomValidColorType();
                        bonusGo.transform.position = Vector3.one * 99999.0f;

                        Sequence bonusSequence = DOTween.Sequence();
                        // Drops are staggered by bonusSpawnTweenDelay, and each replacement lands
                        // bonusSpawnTweenTime after its slot. For example, with delay 0.2 and time
                        // 0.5, three drops land at 0.7, 0.9 and 1.1 seconds.
                        bonusSequence.AppendInterval(curTweenDelay).OnComplete(() =>
                        {
                            Sequence insertSequence = DOTween.Sequence();
                            insertSequence.AppendInterval(bonusSpawnTweenTime).OnComplete(() =>
                            {
                                ReplaceWithBonus(targetCell, bonusGo);
                                guiVM.moves.Value--;
                            });
                        });

                        curTweenDelay += bonusSpawnTweenDelay;
                    }
                    else
                    {
                        // A missing bonus object still consumes its move on schedule, so the moves
                        // counter still reaches zero.
                        Debug.LogError(this + " dropped bonus is null. Skipping");

                        Sequence bonusSequence = DOTween.Sequence();
                        bonusSequence.AppendInterval(curTweenDelay).OnComplete(() =>
                        {
                            guiVM.moves.Value--;
                        });

                        curTweenDelay += bonusSpawnTweenDelay;
                    }
                }
                else
                {
                    Sequence bonusSequence = DOTween.Sequence();
                    bonusSequence.AppendInterval(curTweenDelay).OnComplete(() =>
                    {
                        guiVM.moves.Value--;
                    });

                    curTweenDelay += bonusSpawnTweenDelay;
                }
            }

            // The timer covers the last drop plus a one-second margin. Because curTweenDelay
            // advances after each drop, three moves with delay 0.2 and time 0.5 give 0.8 + 0.5 +
            // 1.0 = 2.3 seconds.
            StateTimer = curTweenDelay + bonusSpawnTweenTime + 1.0f;
        }
        else
        {
            State = "ExecuteBonuses";
        }
    }

    public void DropBonuses_Update()
    {
        // When the drop timer runs out, play moves on to ExecuteBonuses.
        if (bStateTimerOut)
        {
            State = "ExecuteBonuses";
        }
    }

    public void DropBonuses_Exit()
    {
    }

    private void ReplaceWithBonus(ActiveCell targetCell, GameObject bonusGo)
    {
        // The optional appearance effect is parented to the field and placed at the cell's local
        // position so it moves with the field.
        if (bonusAppearanceFX != null)
        {
            GameObject fx = GameObjectFactory.Instantiate(bonusAppearanceFX, false);
            fx.transform.SetParent(targetCell.pField.ParentTransform, false);
            fx.transform.localPosition = targetCell.LocalWorldPosition;
        }

        // The existing token is killed before the bonus is inserted, so the cell does not end up
        // holding both.
        IElement token = targetCell.pToken;
        if (token != null)
        {
            token.Kill();
        }

        targetCell.InsertElementFromGameObject(bonusGo);
    }

    //-------------------------
    // Bonus routines
    //-------------------------
    private List<ActiveCell> GetFreeActiveCells(List<ActiveCell> ignoredCells)
    {
        // Collects inner cells whose token is also their top element and is of the plain token
        // type, excluding cells in ignoredCells.
        List<ActiveCell> freeCells = new List<ActiveCell>();
        field.ForEveryActiveInnerCell((cell) =>
        {
            // Requiring the token to be the top element excludes cells where something is layered
            // above the token.
            if (!ignoredCells.Contains(cell) 
                && cell.pToken != null 
                && cell.pToken == cell.pTopElement 
                && cell.pToken.ElementType == Config.Instance.match3Data.tokenElementType)
            {
                freeCells.Add(cell);
            }
        });

        return freeCells;
    }

    /// <summary>
    /// Reports whether the type matches the Element type on any of the configured bonus prefabs,
    /// checking each in turn and stopping at the first match.
    /// </summary>
    private bool IsABonus(ElementType elementType)
    {
        for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
        {
            if (elementType == Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType)
            {
                return true;
            }
        }
        return false;
    }

    //-------------------------
    // ExecuteBonuses
    //-------------------------

    public void ExecuteBonuses_Enter()
    {
        // The time scale is raised for the bonus cascade. ExecuteBonuses_Exit sets it back to 1,
        // so leaving the phase any other way would keep the faster time.
        Time.timeScale = bonusStageTimescale;

        // Coin and turn listeners are registered before systems restart, so the first detonation
        // already pays coins and chains to the next one.
        RegisterFieldBonusListeners();
        
        fieldController.EnableSystems();
        ActivateNextBonus();
    }

    public void ExecuteBonuses_Update()
    {
    }

    public void ExecuteBonuses_Exit()
    {
        UnregisterFieldBonusListeners();

        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Runs one bonus-stage step. It starts a counting turn, damages bonuses from the topmost bonus
    /// row downward, and relies on the field's turn-finished event to call back here until no bonus
    /// remains.
    /// </summary>
    void ActivateNextBonus()
    {
        ActiveCell topCell = GetTopMostCellWithBonus();
        if (topCell != null)
        {
            Debug.Log("Executing next");
            field.bTurnCounts = true;
            field.onTurnStarted.Invoke();

            // Rows are processed whole. With an amount of 2 and three bonuses in the top row, all
            // three are damaged, the count becomes -1, and the loop stops.
            int remainingActivations = bonusActivationAmount;
            while (remainingActivations > 0 && topCell != null)
            {
                List<ActiveCell> row = field.GetEntireRow(topCell);

                for (int x = 0; x < row.Count; x++)
                {
                    if (CellHasABonus(row[x]))
                    {
                        // Damaging a bonus with 1 triggers its detonation. The destroyed elements
                        // then raise onElementDestroyed, which pays coins.
                        row[x].pToken.OnDamage.Invoke(1);

                        remainingActivations--;
                    }
                }

                // The walk moves down one active cell per row, and ends when there is no active
                // cell below.
                topCell = field.GetActiveCellInDirection(topCell, CellDirection.Bottom, true);
            }
        }
        else
        {
            // Once no bonus remains, the phase waits for coin tweens still in flight before
            // showing the rating.
            State = "AwaitCoinTweens";
            Debug.Log("finishing");
        }
     }

    /// <summary>
    /// Returns true only when the cell has a token whose type matches one of the configured bonus
    /// prefab types.
    /// </summary>
    private bool CellHasABonus(ActiveCell cell)
    {
        if (cell.pToken != null)
        {
            for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
            {
                if (cell.pToken.ElementType == Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Scans for the unblocked bonus cell with the greatest local y. Among cells of equal height,
    /// the first one visited is kept.
    /// </summary>
    private ActiveCell GetTopMostCellWithBonus()
    {
        ActiveCell lastGood = null;

        field.ForEveryActiveInnerCell((cell) =>
        {
            if (!cell.IsBlocked && cell.pToken != null)
            {
                for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
                {
                    if (cell.pToken.ElementType == Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType)
                    {
                        if (lastGood != null)
                        {
                            if (lastGood.LocalWorldPosition.y < cell.LocalWorldPosition.y)
                            {
                                lastGood = cell;
                            }
                        }
                        else
                        {
                            lastGood = cell;
                        }
                    }
                }
            }
        });

        return lastGood;
    }

    //-------------------------
    // AwaitCoinTweens
    //-------------------------
    public void AwaitCoinTweens_Enter()
    {    
    }

    /// <summary>
    /// Polls the tween counter and moves to ShowRating once it drops to zero or below.
    /// </summary>
    public void AwaitCoinTweens_Update()
    {
        // Every bonus coin raised the counter, so the rating screen waits until every coin has
        // landed and been added to levelCoins.
        if (tweensAmount <= 0)
        {
            State = "ShowRating";
        }
    }

    public void AwaitCoinTweens_Exit()
    {
    }

    //-------------------------
    // ShowRating
    //-------------------------
    public void ShowRating_Enter()
    {
        Debug.Log("ShowRating Enter");

        fieldController.DisableSystems();

        if (!MyGameSettings.Instance.bEditorMode && !bCheated)
        {
            MyGameSettings.Instance.GoogleAnalytics.LogEvent("Level complete",
                                                             "Level " + VM_Level.current.globalNum,
                                                             "Stars " + (guiVM.GetRating() - 1),
                                                             guiVM.score.Value);
            // Mission time is truncated to whole seconds for timing. For example, 12.8 is logged
            // as 12.
            MyGameSettings.Instance.GoogleAnalytics.LogTiming("Time: Level " + VM_Level.current, (long)missionTime, "Beat level", "Time in seconds");

            Analytics.CustomEvent("Level complete", new Dictionary<string, object>
            {
                { "level_num", VM_Level.current.globalNum.Value },
                { "stars", guiVM.GetRating() - 1 },
                { "score", guiVM.score.Value },
                { "time(s)", missionTime }
            });
        }

        // A rating of N means N minus one stars. For example, a rating of 3 lights stars 1 and 2.
        guiVM.star1Reached.Value = guiVM.GetRating() >= 2;
        guiVM.star2Reached.Value = guiVM.GetRating() >= 3;
        guiVM.star3Reached.Value = guiVM.GetRating() >= 4;
        // This compares against the stored rating. In the normal flow, BeatLevel has not raised it
        // yet, because BeatLevel runs later in LevelCompleteEnter_Enter.
        guiVM.ratingIsNew.Value = VM_Level.current != null ? VM_Level.current.rating.Value < guiVM.GetRating() : false;

        guiVM.menuStateAnimator.SetTriggerCached("OnLevelComplete");
    }

    public void ShowRating_Update()
    {
    }

    public void ShowRating_Exit()
    {
    }

    /// <summary>
    /// Completion is tested before moves. For example, goals met with moves at 0 gives MET, and
    /// unmet goals with moves at 0 gives FAILED.
    /// </summary>
    public override GoalsStatus GetGoalsStatus()
    {
        if (guiVM.AreGoalsComplete)
        {
            return GoalsStatus.MET;
        }

        if (guiVM.moves.Value <= 0)
        {
            return GoalsStatus.FAILED;
        }

        return GoalsStatus.NONE;
    }

    /// <summary>
    /// Counts inner cells containing the type. With inverse tracking, it counts cells with any top
    /// element minus cells containing the type: for example, 10 cells with a top element and 3
    /// containing the type give 7.
    /// </summary>
    private int CountFieldElements(ElementType elementType)
    {
        int count = 0;

        field.ForEveryActiveInnerCell((cell) =>
        {
            if (elementType.bInverseTracking)
            {
                if (cell.pTopElement != null)
                {
                    count++;
                }

                if (cell.ContainsElementWithType(elementType))
                {
                    count--;
                }
            }
            else
            {
                if (cell.ContainsElementWithType(elementType))
                {
                    count++;
                }
            }
        });

        return count;
    }
    
    /// <summary>
    /// Records the result, unlocks the next level and reports the win. It does nothing without a
    /// current level.
    /// </summary>
    private void BeatLevel()
    {
        if (VM_Level.current == null)
            return;

        EventManager.TriggerEvent("OnLevelFinished");

        // The highscore and rating only ever rise. The floor of 2 stores at least one star, so a
        // beaten level is always rated.
        VM_Level.current.highscore.Value = Mathf.Max(guiVM.score.Value, VM_Level.current.highscore.Value);
        VM_Level.current.rating.Value = Mathf.Max(guiVM.GetRating(), VM_Level.current.rating.Value, 2);

        VM_Episode episode = VM_Episode.GetEpisodeFromLevel(VM_Level.current.globalNum.Value);
        // The next level is the following global number within the same episode. If the episode
        // has none, the first level of the next episode is used.
        VM_Level nextLevel = episode.GetLevel(episode.GetLocalLevelNum(VM_Level.current.globalNum.Value + 1));
        if (nextLevel == null && episode.Next != null)
        {
            nextLevel = episode.Next.GetLevel(0);
        }
        if (nextLevel != null)
        {
            nextLevel.Unlock();
        }

        EventManager.TriggerEvent("LevelComplete");

        // Beats are reported once per distinct level. Beating the same level again skips the event
        // and keeps lastLevelTries running.
        if (!MyGameSettings.Instance.bEditorMode 
            && MyGameSettings.Instance.lastLevel != VM_Level.current.globalNum.Value)
        {
            MyGameSettings.Instance.GoogleAnalytics.LogEvent("Beat Level",
                                                             "Level " + VM_Level.current.globalNum,
                                                             "Num tries",
                                                             MyGameSettings.Instance.lastLevelTries);

            Analytics.CustomEvent("Beat level", new Dictionary<string, object>
            {
                { "level_num", VM_Level.current.globalNum.Value },
                { "Num tries", MyGameSettings.Instance.lastLevelTries }
            });

            MyGameSettings.Instance.lastLevel = VM_Level.current.globalNum.Value;
            MyGameSettings.Instance.lastLevelTries = 0;
        }
    }

    /// <summary>
    /// Sets the score to the chosen star's threshold, then forces the Win phase. Values other than
    /// 1, 2 or 3 leave the score unchanged.
    /// </summary>
    private void CheatWin(int numStars)
    {
        if (!MyGameSettings.Instance.bEditorMode)
        {
            MyGameSettings.Instance.GoogleAnalytics.LogEvent("Cheats",
                                                             "Level " + VM_Level.current.globalNum,
                                                             "Instant win",
                                                             guiVM.score.Value);

            Analytics.CustomEvent("Cheating", new Dictionary<string, object>
            {
                { "level_num", VM_Level.current.globalNum.Value },
                { "cheat_type", "Instant win" }
            });
        }

        bCheated = true;

        if (numStars == 1)
        {
            guiVM.score.Value = guiVM.star1Score.Value;
        }

        if (numStars == 2)
        {
            guiVM.score.Value = guiVM.star2Score.Value;
        }

        if (numStars == 3)
        {
            guiVM.score.Value = guiVM.star3Score.Value;
        }

        State = "Win";
    }

    //-------------------------
    // Listeners
    //-------------------------
    private void RegisterFieldGameListeners()
    {
        // The GUI and other EventManager listeners register their own game listeners alongside the
        // field turn and shuffle hooks below.
        guiVM.RegisterFieldGameListeners();
        EventManager.TriggerEvent("RegisterFieldGameListeners");

        field.onTurnStarted.AddListener(OnTurnStartedListener);
        field.onTurnFinished.AddListener(OnTurnFinishedListener);
        field.onShuffleStarted.AddListener(OnShuffleStartedListener);
        field.onShuffleFinished.AddListener(OnShuffleFinishedListener);
    }

    /// <summary>
    /// Removes the same set added in RegisterFieldGameListeners, so the normal-play turn routing
    /// stops.
    /// </summary>
    private void UnregisterFieldGameListeners()
    {
        guiVM.UnregisterFieldGameListeners();
        EventManager.TriggerEvent("UnregisterFieldGameListeners");

        field.onTurnStarted.RemoveListener(OnTurnStartedListener);
        field.onTurnFinished.RemoveListener(OnTurnFinishedListener);
        field.onShuffleStarted.RemoveListener(OnShuffleStartedListener);
        field.onShuffleFinished.RemoveListener(OnShuffleFinishedListener);
    }

    /// <summary>
    /// Any field turn moves play into Turn, which spends a move when the turn counts.
    /// </summary>
    private void OnTurnStartedListener()
    {
        EventManager.TriggerEvent("OnTurnStarted");
        State = "Turn";
    }

    /// <summary>
    /// After a turn, play waits for flying tweens before Idle re-checks the goals, so a win is not
    /// decided while collectables are still counting.
    /// </summary>
    private void OnTurnFinishedListener()
    {
        EventManager.TriggerEvent("OnTurnFinished");
        if (tweensAmount > 0)
        {
            State = "Wait";
        }
        else
        {
            State = "Idle";
        }
    }

    private void OnShuffleStartedListener()
    {
        DisableInput();
    }

    private void OnShuffleFinishedListener()
    {
        EnableInput();
    }

    /// <summary>
    /// Registers the bonus-stage counterparts: coin payouts on element destruction and chaining to
    /// the next detonation when a turn ends.
    /// </summary>
    private void RegisterFieldBonusListeners()
    {
        guiVM.RegisterFieldBonusListeners();
        EventManager.TriggerEvent("RegisterFieldBonusListeners");

        field.onElementDestroyed.AddListener(OnElementDestroyedBonusListener);
        field.onTurnFinished.AddListener(OnTurnFinishedBonusListener);
    }

    private void UnregisterFieldBonusListeners()
    {
        guiVM.UnregisterFieldBonusListeners();
        EventManager.TriggerEvent("UnregisterFieldBonusListeners");

        field.onElementDestroyed.RemoveListener(OnElementDestroyedBonusListener);
        field.onTurnFinished.RemoveListener(OnTurnFinishedBonusListener);
    }

    /// <summary>
    /// Pays the element type's reward, if it has one, through a flying coin. The coins are added
    /// when the tween lands, and the counter keeps AwaitCoinTweens waiting until then.
    /// </summary>
    private void OnElementDestroyedBonusListener(IElement element)
    {
        if (element == null || element.ElementType == null)
            return;

        int coins = 0;
        if (elementTypeCoinRewardsDictionary.TryGetValue(element.ElementType, out coins))
        {
            tweensAmount++; 
            guiVM.AddTargetTween(coinTweenObjectPrefab, null, field.ParentTransform, element.Transform.position, guiVM.coinsGridObject.Value.transform.position, 1.0f, coinEase, () =>
            {
                tweensAmount--;
                guiVM.levelCoins.Value += coins;
                soundType_CoinsCollected.Play(-1.0f, -1.0f);
            });
        }
    }

    private void OnTurnFinishedBonusListener()
    {
        Debug.Log("Execution turn finished");
        ActivateNextBonus();
    }

    //-------------------------
    // Buttons
    //-------------------------
    private void RegisterButtonListeners()
    {
        // Each button is cleared before a handler is added, so running this again on the same GUI
        // does not stack handlers.
        guiVM.onRotateLeft.RemoveAllListeners();
        guiVM.onRotateLeft.AddListener((x) =>
        {
            EventManager.TriggerEvent("OnRotateFieldLeft");
        });

        guiVM.onRotateRight.RemoveAllListeners();
        guiVM.onRotateRight.AddListener((x) =>
        {
            EventManager.TriggerEvent("OnRotateFieldRight");
        });

        // Level complete
        guiVM.levelComplete_Continue.RemoveAllListeners();
        guiVM.levelComplete_Continue.AddListener((x) =>
        {
            guiVM.Quit();
        });

        guiVM.levelComplete_Restart.RemoveAllListeners();
        guiVM.levelComplete_Restart.AddListener((x) =>
        {
            // Restart reloads the level scene in single mode, which replaces the current scene.
            Manager<SceneLoader>.Instance.LoadSceneAsync(Config.Instance.match3Data.levelScene.scenePath, LoadSceneMode.Single);
        });

        guiVM.levelComplete_Skip.RemoveAllListeners();
        guiVM.levelComplete_Skip.AddListener((x) =>
        {
            guiVM.menuStateAnimator.SetTriggerCached("OnLevelComplete_Skip");
        });

        // Out of turns
        guiVM.confirmOutOfTurns.RemoveAllListeners();
        guiVM.confirmOutOfTurns.AddListener((x) =>
        {
            // The purchase check uses a fixed 900-coin threshold. The amount actually charged is
            // additionalMovesPrice, deducted in OutOfTurnsConfirm_Complete.
            if (MyGameSettings.Instance.coins.Value < 900)
            {
                Debug.Log(this + " not enough coins. Show Shop?");
                VM_Shop.Instance.ShowCoinsGUI();
            }
            else
            {
                guiVM.menuStateAnimator.SetTriggerCached("OnOutOfTurnsConfirm");
            }
        });

        guiVM.cancelOutOfTurns.RemoveAllListeners();
        // Declining extra moves logs how many moves were used, for example "20 / 20" with 20
        // maximum moves and none left. The life itself is taken in OutOfTurnsCancel_Complete once
        // the animation ends.
        guiVM.cancelOutOfTurns.AddListener((x) =>
        {
            if (!MyGameSettings.Instance.bEditorMode)
            {
                MyGameSettings.Instance.GoogleAnalytics.LogEvent("Level abandoned",
                                                                 "Level " + VM_Level.current.globalNum,
                                                                 "Turns performed: " + (VM_Level.current.levelData.maxMoves - guiVM.moves.Value) + " / " + VM_Level.current.levelData.maxMoves,
                                                                 guiVM.moves.Value);

                Analytics.CustomEvent("Level abandoned", new Dictionary<string, object>
                {
                    { "level_num", VM_Level.current.globalNum.Value },
                    { "turns_performed", (VM_Level.current.levelData.maxMoves - guiVM.moves.Value) + " / " + VM_Level.current.levelData.maxMoves },
                    { "turns_left", guiVM.moves.Value }
                });
            }

            DisableInput();
            guiVM.menuStateAnimator.SetTriggerCached("OnOutOfTurnsCancel");
        });

        // Quiting to levels menu
        guiVM.onExit.RemoveAllListeners();
        // Quitting from the editor, or before any move is spent, leaves at once. Otherwise a
        // confirmation dialogue opens with the field frozen.
        guiVM.onExit.AddListener((x) =>
        {
            if (MyGameSettings.Instance.bEditorMode)
            {
                guiVM.Quit();
                return;
            }

            // Moves equal to the maximum means no move has been spent, so leaving skips the
            // confirmation dialogue.
            if (guiVM.moves.Value == VM_Level.current.levelData.maxMoves)
            {
                guiVM.Quit();
                return;
            }

            guiVM.menuStateAnimator.SetTriggerCached("OnQuitDialogue");
            fieldController.DisableSystems();
        });

        guiVM.quitDialogue_Continue.RemoveAllListeners();
        guiVM.quitDialogue_Continue.AddListener((x) =>
        {
            guiVM.menuStateAnimator.SetTriggerCached("OnQuitDialogueContinue");
        });

        guiVM.quitDialogue_Quit.RemoveAllListeners();
        guiVM.quitDialogue_Quit.AddListener((x) =>
        {
            guiVM.menuStateAnimator.SetTriggerCached("OnQuitDialogueQuit");
        });
        
        guiVM.replayDialogue_Quit.RemoveAllListeners();
        guiVM.replayDialogue_Quit.AddListener((x) =>
        {
            // Quit is deferred until the save callback fires.
            SaveGameManager.Save((successful) =>
            {
                guiVM.Quit();
            });
        });
    }

    private void UnregisterButtonListeners()
    {

    }

    /// <summary>
    /// Animator state events are mapped to handlers here. Several of them advance the phases:
    /// LevelTargets_Complete, AllTargetsDone_Complete and OutOfTurnsConfirm_Complete.
    /// </summary>
    private void RegisterAnimatorListeners()
    {
        EventManager.StartListening("LevelTargets_Complete", LevelTargets_Complete);
        EventManager.StartListening("OutOfTurns_Complete", OutOfTurns_Complete);
        EventManager.StartListening("OutOfTurnsConfirm_Complete", OutOfTurnsConfirm_Complete);
        EventManager.StartListening("OutOfTurnsCancel_Complete", OutOfTurnsCancel_Complete);
        EventManager.StartListening("AllTargetsDone_Enter", AllTargetsDone_Enter);
        EventManager.StartListening("AllTargetsDone_Complete", AllTargetsDone_Complete);
        EventManager.StartListening("LevelCompleteEnter_Enter", LevelCompleteEnter_Enter);
        EventManager.StartListening("LevelCompleteEnter_Complete", LevelCompleteEnter_Complete);
        EventManager.StartListening("QuitDialogue_Enter_Complete", QuitDialogue_Enter_Complete);
        EventManager.StartListening("QuitDialogue_Exit_Complete", QuitDialogue_Exit_Complete);
        EventManager.StartListening("QuitDialogue_Quit_Complete", QuitDialogue_Quit_Complete);
        EventManager.StartListening("OnRatingStar1", OnRatingStar1);
        EventManager.StartListening("OnRatingStar2", OnRatingStar2);
        EventManager.StartListening("OnRatingStar3", OnRatingStar3);

    }

    private void LevelTargets_Complete()
    {
        State = "WaitForDialogue";
    }

    private void OutOfTurns_Complete()
    {
        Debug.Log("OutOfTurns_Complete");
    }

    /// <summary>
    /// Finalises the purchase of extra moves: the price is charged and saved, five moves are
    /// granted, and play resumes in Idle, which re-checks the goals.
    /// </summary>
    private void OutOfTurnsConfirm_Complete()
    {
        Debug.Log("OutOfTurnsConfirm_Complete");
        EventManager.TriggerEvent("OnAdditionalMoves");

        MyGameSettings.Instance.coins.Value -= MyGameSettings.Instance.additionalMovesPrice;
        SaveGameManager.Save();

        guiVM.moves.Value += 5;
        guiVM.targetsGridObject.Value.SetActive(true);

        fieldController.EnableSystems();

        State = "Idle";
    }

    /// <summary>
    /// Abandoning costs one life, and clearing bGameIsOn prevents a second charge on application
    /// quit. With lives left, a replay is offered; with none, the level is exited.
    /// </summary>
    private void OutOfTurnsCancel_Complete()
    {
        Debug.Log("OutOfTurnsCancel_Complete");

        MyGameSettings.Instance.DecreaseLives();
        bGameIsOn = false;

        if (MyGameSettings.Instance.lives.Value > 0)
        {
            guiVM.menuStateAnimator.SetTriggerCached("OnReplayLevel");
        }
        else
        {
            guiVM.Quit();
        }
      }

    private void AllTargetsDone_Enter()
    {
        Debug.Log("AllTargetsDone_Enter");
        EventManager.TriggerEvent("OnAllTargetsDoneEnter");
    }

    private void AllTargetsDone_Complete()
    {
        Debug.Log("AllTargetsDone_Complete");
        State = "DropBonuses";
    }

    /// <summary>
    /// Without a current level, only the star count is set for the animator, and no coins are paid.
    /// </summary>
    private void LevelCompleteEnter_Enter()
    {
        if (VM_Level.current == null)
        {
            guiVM.menuStateAnimator.SetIntegerCached("NumStars", guiVM.GetRating() - 1);
            return;
        }

        // The previous rating must be read before BeatLevel raises it, or no star would count as
        // new.
        levelPrevRating = VM_Level.current.rating.Value;

        // Star coins double on non-normal difficulty. For example, a rating reward of 10 gives 20
        // per star on other difficulties.
        int starReward = MyGameSettings.Instance.ratingStarReward * ((VM_Level.current.difficulty == LevelDifficulty.NORMAL) ? 1 : 2);
        // Only stars above the stored rating pay. For example, a stored rating of 2 and a current
        // rating of 4 give 2 new stars; replaying at or below the stored rating gives 0.
        int newStars = Mathf.Max(0, guiVM.GetRating() - VM_Level.current.rating.Value);
        // This is the total paid this run. For example, 30 level coins plus 2 stars × 20 gives 70.
        int totalCoins = guiVM.levelCoins.Value + newStars * starReward;

        // The balance is credited and saved immediately, so the reward is not lost if the
        // animation is interrupted.
        MyGameSettings.Instance.coins.Value += totalCoins;

        BeatLevel();

        SaveGameManager.Save();

        // The displayed coins start at the old balance and count up as each tween lands, until
        // they match the real balance.
        guiVM.fakeCoins.Value = MyGameSettings.Instance.coins.Value - totalCoins;

        guiVM.coinsGridObject.Value.SetActive(false);
        guiVM.AddTargetTween(coinTweenObjectPrefab, null, field.ParentTransform, guiVM.coinsGridObject.Value.transform.position, guiVM.coinsPanelObject.Value.transform.position, 0.9f, coinEase, () =>
        {
            guiVM.ShowAwardedCoins(guiVM.levelCoins.Value);
            guiVM.fakeCoins.Value += guiVM.levelCoins.Value;

            soundType_CoinsCollected.Play(-1.0f, -1.0f);
        });

        guiVM.menuStateAnimator.SetIntegerCached("NumStars", guiVM.GetRating() - 1);

        // One entry per new star. AwardStar pays them out front first, and
        // LevelCompleteEnter_Complete pays the rest.
        starRewards = new List<int>();
        for (int i = 0; i < newStars; i++)
        {
            starRewards.Add(starReward);
        }
    }

    /// <summary>
    /// Handles one star animation event. The star sound plays for every earned star, but coins fly
    /// only for stars that are new this run.
    /// </summary>
    private void AwardStar(int star, GameObject starGameObject)
    {
        Debug.Log("AwardStar " + star);

        // Star N requires a rating of N plus one. For example, star 2 requires a rating of 3.
        int requiredRating = star + 1;
        bool isNewStar = levelPrevRating < requiredRating;

        if (guiVM.GetRating() >= requiredRating)
        {
            if (isNewStar)
            {
                guiVM.coinsGridObject.Value.SetActive(false);
                guiVM.AddTargetTween(coinTweenObjectPrefab, null, field.ParentTransform, starGameObject.transform.position, guiVM.coinsPanelObject.Value.transform.position, 0.65f, coinEase, () =>
                {
                    // Payment takes the front entry. An empty list means
                    // LevelCompleteEnter_Complete already paid the rest, so the tween then adds
                    // nothing.
                    if (starRewards.Count > 0)
                    {
                        guiVM.ShowAwardedCoins(starRewards[0]);
                        guiVM.fakeCoins.Value += starRewards[0];
                        soundType_CoinsCollected.Play(-1.0f, -1.0f);
                        starRewards.RemoveAt(0);
                    }
                });
            }

            soundType_AwardStar.Play(soundType_AwardStar.volume.RangedValue, starPitch[star - 1]);
        }
    }

    private void OnRatingStar1()
    {
        AwardStar(1, guiVM.star1GameObject.Value);
    }

    private void OnRatingStar2()
    {
        AwardStar(2, guiVM.star2GameObject.Value);
    }

    private void OnRatingStar3()
    {
        AwardStar(3, guiVM.star3GameObject.Value);
    }

    /// <summary>
    /// Any star rewards not yet paid by tweens are added to the display in one lump, so the shown
    /// balance matches the credited total.
    /// </summary>
    private void LevelCompleteEnter_Complete()
    {
        int remainingCoins = 0;
        while (starRewards.Count > 0)
        {
            remainingCoins += starRewards[0];
            starRewards.RemoveAt(0);
        }

        if (remainingCoins > 0)
        {
            guiVM.ShowAwardedCoins(remainingCoins);
            guiVM.fakeCoins.Value += remainingCoins;
        }
    }

    private void QuitDialogue_Enter_Complete()
    {
        Debug.Log("QuitDialogue_Enter_Complete");
    }

    /// <summary>
    /// Continuing from the quit dialogue restarts the field systems that onExit stopped.
    /// </summary>
    private void QuitDialogue_Exit_Complete()
    {
        Debug.Log("QuitDialogue_Exit_Complete");
        fieldController.EnableSystems();
    }

    /// <summary>
    /// Quitting mid-level costs one life, the same as abandoning after running out of moves, and
    /// clears bGameIsOn so the application-quit hook does not take another.
    /// </summary>
    private void QuitDialogue_Quit_Complete()
    {
        Debug.Log("QuitDialogue_Quit_Complete");
        DisableInput();

        MyGameSettings.Instance.DecreaseLives();
        bGameIsOn = false;

        if (MyGameSettings.Instance.lives.Value > 0)
        {
            guiVM.menuStateAnimator.SetTriggerCached("OnReplayLevel");
        }
        else
        {
            guiVM.Quit();
        }
    }
}
