/*
 * Drives the match-3 level HUD as a ScriptableObject view model. OnPresent sizes the HUD to the
 * screen ratio, listens for input and GUI-mask events, fills the target and bonus-item view model
 * arrays from the current level data and game settings, and picks a random background. Score rises
 * through the field's reward event. Each change is mapped through the star intervals built in
 * InvalidateStartValues to a normalized bar value and a radial position, so those intervals must
 * exist before score changes while scoreMax is nonzero. Target slots call back into the static
 * Instance to run their fly-to-HUD tween.
 */
using UnityEngine;
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.Events;
using System.Collections.Generic;
using System;
using Match3Framework;
using Match3Framework.Core;
using DG.Tweening;

[CreateAssetMenu(menuName = "Game/MVVM/VM_LevelHUD")]
public class VM_LevelHUD : ViewModel
{
	/// <summary>
	/// Set in OnEnable, so it points at whichever asset was enabled last; VM_LevelTarget reaches
	/// the HUD through it to start target tweens.
	/// </summary>
	public static VM_LevelHUD Instance { get; private set; }

	public BoolReactiveProperty bInputEnabled;
	[HideInInspector] public ButtonEvent onRotateRight;
	[HideInInspector] public ButtonEvent onRotateLeft;
	[HideInInspector] public ButtonEvent onExit;

	public IntReactiveProperty 					levelNum;
	public IntReactiveProperty 					moves;
	public IntReactiveProperty					levelCoins;

	[SerializeField] static ReactiveProperty<ViewModel[]> _levelTargetVMs_cached = null;
	/// <summary>
	/// Four target slots, or one per target of a level with more objectsToGather, shared by all
	/// instances; built again when the level needs another number.
	/// </summary>
	ReactiveProperty<ViewModel[]> LevelTargetVMs_cached { get { return _levelTargetVMs_cached == null || _levelTargetVMs_cached.Value.Length != Mathf.Max(4, LevelTargetsCount) ? _levelTargetVMs_cached = BuildViewModelArray<VM_LevelTarget>(Mathf.Max(4, LevelTargetsCount)) : _levelTargetVMs_cached; } }
	/// <summary>
	/// Returns 0 when no level data is loaded, which keeps the shared cache at four slots. For
	/// example, a level with 6 targets rebuilds the cache with 6 slots, and a following level with
	/// 3 targets rebuilds it back to Max(4, 3) = 4.
	/// </summary>
	int LevelTargetsCount { get { LevelData levelData = Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>(); return levelData != null ? levelData.objectsToGather.Count : 0; } }
	/// <summary>
	/// Holds only the targets whose starting amount was above zero, in objectsToGather order, so an
	/// index here can differ from the same target's index in the level data or in the cache.
	/// </summary>
	public ReactiveProperty<ViewModel[]> 		levelTargetVMs { get; private set; }
	[HideInInspector] public GameObjectReactiveProperty		targetsGridObject;
	[HideInInspector] public GameObjectReactiveProperty 	coinsGridObject;
	[HideInInspector] public GameObjectReactiveProperty 	coinsPanelObject;
	[HideInInspector] public GameObjectReactiveProperty 	coinsLevelCompleteObject;

	[HideInInspector] public IntReactiveProperty				fakeCoins;
	[HideInInspector] public IntReactiveProperty 				fakeCoinsAddition;
	[HideInInspector] public GameObjectReactiveProperty			addCoinsGO;

	public IntReactiveProperty					score;
	public IntReactiveProperty					scoreMax;
	[HideInInspector] public FloatReactiveProperty				scoreNormalized;
	public IntReactiveProperty					star1Score;
	public IntReactiveProperty					star2Score;
	public IntReactiveProperty					star3Score;
	public BoolReactiveProperty					star1Reached;
	public BoolReactiveProperty					star2Reached;
	public BoolReactiveProperty					star3Reached;
	[HideInInspector] public GameObjectReactiveProperty 	star1GameObject;
	[HideInInspector] public GameObjectReactiveProperty 	star2GameObject;
	[HideInInspector] public GameObjectReactiveProperty 	star3GameObject;

	public IntReactiveProperty					scoreRadial;
	public IntReactiveProperty					star1RadialPosition;
	public IntReactiveProperty					star2RadialPosition;
	public IntReactiveProperty					star3RadialPosition;
	public IntReactiveProperty					maxRadialPosition;
	/// <summary>
	/// Four chained segments, created only in InvalidateStartValues, that map score ranges onto
	/// radial positions; the score subscription reads them on every change.
	/// </summary>
	private RangedIntervalsSequence				rangedIntervals;
	public BoolReactiveProperty					ratingIsNew;

	[HideInInspector] public GameObjectReactiveProperty menuStateAnimatorObject;
	[HideInInspector] public Animator menuStateAnimator;
	[HideInInspector] public ButtonEvent confirmOutOfTurns;
	[HideInInspector] public ButtonEvent cancelOutOfTurns;
	[HideInInspector] public ButtonEvent quitDialogue_Continue;
	[HideInInspector] public ButtonEvent quitDialogue_Quit;
	[HideInInspector] public ButtonEvent replayDialogue_Quit;
	[HideInInspector] public ButtonEvent levelComplete_Continue;
	[HideInInspector] public ButtonEvent levelComplete_Restart;
	[HideInInspector] public ButtonEvent levelComplete_Skip;

	[HideInInspector] public GameObjectReactiveProperty bonusSpawnStartObject;
	static ReactiveProperty<ViewModel[]> _bonusItemVMs_cached = null;
	/// <summary>
	/// Built on first use only, sized by the bonusItems length at that moment, and shared by every
	/// instance through the static field.
	/// </summary>
	ReactiveProperty<ViewModel[]> BonusItemVMs_cached { get { return _bonusItemVMs_cached == null ? _bonusItemVMs_cached = BuildViewModelArray<VM_BonusItem>(MyGameSettings.Instance.bonusItems.Length) : _bonusItemVMs_cached; } }
	public ReactiveProperty<ViewModel[]> 		bonusItemVMs { get; private set; }
	public IntReactiveProperty					turnsCost;

	[SortingLayer][SerializeField] public int	sortingLayerForMaskedContainer = 0;
	[SortingLayer][SerializeField] public int	sortingLayerForMask = 0;

	[HideInInspector] public GameObjectReactiveProperty 	maskedContainer;
	[HideInInspector] public GameObjectReactiveProperty 	mask;

	[HideInInspector] public ReactiveProperty<Sprite> 	backgroundSprite;
	public Sprite[] 					levelBackgrounds;

	public Vector3ReactiveProperty screenRatioBasedScale;
	public Vector2ReactiveProperty screenRatioBasedPivot;

	public string guiFieldContainerTag;
	/// <summary>
	/// Scratch vectors reused by AddTargetTween; their z is never written and stays 0, so tweened
	/// objects move in the z = 0 plane.
	/// </summary>
	Vector3 fromZ0;
	Vector3 toZ0 = Vector3.zero;

	/// <summary>
	/// False while the array is missing or empty; otherwise true only when every listed target has
	/// amount 0 or below.
	/// </summary>
	public bool AreGoalsComplete 
	{ 
		get 
		{
            if (levelTargetVMs.Value == null || levelTargetVMs.Value.Length == 0)
                return false;

			for (int i = 0; i < levelTargetVMs.Value.Length; i++) 
			{
				if ((levelTargetVMs.Value[i] as VM_LevelTarget).amount.Value > 0)
					return false;
			}

			return true;
		}
	}

	/// <summary>
	/// Indexes the filtered levelTargetVMs array and checks only the upper bound, returning 0 past
	/// the end.
	/// </summary>
	public int GetTargetAmount (int i)
	{
		if (i < levelTargetVMs.Value.Length)
			return (levelTargetVMs.Value[i] as VM_LevelTarget).amount.Value;

		return 0;
	}

	/// <summary>
	/// Writes past the end are ignored; the write also updates the target's reached flag through
	/// its amount subscription.
	/// </summary>
	public void SetTargetAmount (int i, int value)
	{
		if (i < levelTargetVMs.Value.Length)
			(levelTargetVMs.Value[i] as VM_LevelTarget).amount.Value = value;
	}

	/// <summary>
	/// Instance is assigned before base.OnEnable, and the array and sprite properties are created
	/// fresh on every enable.
	/// </summary>
	protected override void OnEnable()
	{
		Instance = this;
		base.OnEnable ();

		levelTargetVMs 	= new ReactiveProperty<ViewModel[]>();
		bonusItemVMs 	= new ReactiveProperty<ViewModel[]>();
		backgroundSprite = new ReactiveProperty<Sprite>();
	}

	private float GetFullNormalizedValueUntil (int star)
	{
		return 0;
	}

	public override void OnPresent ()
	{
		base.OnPresent ();

		// "isNarrow" is true for ratios under 1.5, e.g. 1024x768 gives 1.33 and scales the HUD to
		// 0.8 with a middle-left pivot.
		var isNarrow = (float)Screen.width / (float)Screen.height < 1.5f;
		// Example: a 1024x768 screen has ratio 1.33, which is under 1.5, so the HUD scales to 0.8
		// with pivot (0, 0.5); at 1920x1080 the ratio is 1.78, giving scale 1 and pivot (0, 1).
		screenRatioBasedScale.Value = Vector3.one * (isNarrow ? 0.8f : 1f);
		screenRatioBasedPivot.Value = isNarrow ? new Vector2(0, 0.5f) : new Vector2(0, 1);

		// Input and mask events are subscribed here; the score subscription is added to the
		// disposables, but these EventManager listeners are not removed in the shown code.
		EventManager.StartListening("OnInputEnabled",   OnInputEnabledListener, LandeLor.EventType.GlobalEvent);
		EventManager.StartListening("OnInputDisabled",  OnInputDisabledListener, LandeLor.EventType.GlobalEvent);

		EventManager.StartListening("OnMaskGUI", OnMaskGUIListener, LandeLor.EventType.SceneEvent);
		EventManager.StartListening("OnUnmaskGUI", OnUnmaskGUIListener, LandeLor.EventType.SceneEvent);

		// Input starts disabled and stays so until the OnInputEnabled event arrives.
		bInputEnabled.Value = false;

		// UniRx ReactiveProperty pushes its current value on Subscribe, so this body runs at once
		// as well as on every later change. Both outputs are 0 while scoreMax is 0, and they are
		// capped at 1 and at maxRadialPosition.
		AddToDisposables(score.Subscribe (x => 
		{
			scoreNormalized.Value = scoreMax.Value != 0 ?  Mathf.Min(rangedIntervals.GetNewCombinedNormalizedValue(score.Value), 1) : 0;
			scoreRadial.Value = (int)(scoreMax.Value != 0 ? Mathf.Min(rangedIntervals.GetNewCombinedValue(score.Value), maxRadialPosition.Value) : 0);
		}));

		turnsCost.Value = MyGameSettings.Instance.additionalMovesPrice;

		// OnLevelStarted fires before the level number and targets are filled in; levelNum is -1
		// when no current level is set.
		EventManager.TriggerEvent("OnLevelStarted");
		levelNum.Value = VM_Level.current != null ? VM_Level.current.globalNum.Value : -1;

		LevelData levelData = Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>();
		if (levelData != null)
		{
			List<ViewModel> viewModelsList = new List<ViewModel>();
			for (int i = 0; i < levelData.objectsToGather.Count; ++i)
			{
				// The cache always has at least objectsToGather.Count slots, so index i is valid;
				// a target whose amount is 0 or below after SetData is left out of levelTargetVMs.
				var viewModel = LevelTargetVMs_cached.Value[i] as VM_LevelTarget;
				viewModel.SetData(levelData.objectsToGather[i]);

				if (viewModel.amount.Value > 0)
					viewModelsList.Add(viewModel);
			}

			levelTargetVMs.Value = viewModelsList.ToArray();
		}

		List<ViewModel> bonusItemViewModelsList = new List<ViewModel>();
		for (int i = 0; i < MyGameSettings.Instance.bonusItems.Length; ++i)
		{
			var bonusItemViewModel = BonusItemVMs_cached.Value[i] as VM_BonusItem;
			bonusItemViewModel.SetData(MyGameSettings.Instance.bonusItems[i]);
			bonusItemViewModelsList.Add(bonusItemViewModel);
		}
		bonusItemVMs.Value = bonusItemViewModelsList.ToArray();

        // Random.Range with int bounds excludes the upper bound, so any background in the array
        // can be picked.
        backgroundSprite.Value = levelBackgrounds[UnityEngine.Random.Range(0, levelBackgrounds.Length)];
	}

	/// <summary>
	/// Registers the reward listener and then every cached target slot, including slots beyond this
	/// level's targets; those slots ignore field events while their elementType is null. Pair each
	/// call with UnregisterFieldGameListeners, since RegisterFieldBonusListeners adds the same
	/// reward listener.
	/// </summary>
	public void RegisterFieldGameListeners ()
	{
		FieldController.Instance.GetField().OnRewardAwarded.AddListener(OnRewardAwardedListener);

		for (int i = 0; i < LevelTargetVMs_cached.Value.Length; ++i)
			(LevelTargetVMs_cached.Value[i] as VM_LevelTarget).RegisterFieldGameListeners();
	}

	public void UnregisterFieldGameListeners ()
	{
		FieldController.Instance.GetField().OnRewardAwarded.RemoveListener(OnRewardAwardedListener);

		for (int i = 0; i < LevelTargetVMs_cached.Value.Length; ++i)
			(LevelTargetVMs_cached.Value[i] as VM_LevelTarget).UnregisterFieldGameListeners();
	}

	public void RegisterFieldBonusListeners ()
	{
		FieldController.Instance.GetField().OnRewardAwarded.AddListener(OnRewardAwardedListener);
	}

	public void UnregisterFieldBonusListeners ()
	{
		FieldController.Instance.GetField().OnRewardAwarded.RemoveListener(OnRewardAwardedListener);
	}

	void OnRewardAwardedListener (int reward)
	{
		// Raising score runs the subscription from OnPresent, which updates scoreNormalized and
		// scoreRadial.
		score.Value += reward;
        Debug.Log("Score: " + score.Value);
	}

	/// <summary>
	/// Reads the star thresholds and radial positions current at the time of the call, so set those
	/// before calling it. menuStateAnimatorObject must already hold an object with an Animator.
	/// </summary>
	public void InvalidateStartValues()
	{
		levelCoins.Value = 0;
		menuStateAnimator = menuStateAnimatorObject.Value.GetComponent<Animator>();

		rangedIntervals = new RangedIntervalsSequence();
		// Each interval starts where the previous one ends, chaining score from 0 to scoreMax and
		// radial position from 0 to maxRadialPosition.
		rangedIntervals.AddRangeDescription(new RangedInterval(0, star1Score.Value, 0, star1RadialPosition.Value));
		rangedIntervals.AddRangeDescription(new RangedInterval(star1Score.Value, star2Score.Value, star1RadialPosition.Value, star2RadialPosition.Value));
		rangedIntervals.AddRangeDescription(new RangedInterval(star2Score.Value, star3Score.Value, star2RadialPosition.Value, star3RadialPosition.Value));
		rangedIntervals.AddRangeDescription(new RangedInterval(star3Score.Value, scoreMax.Value, star3RadialPosition.Value, maxRadialPosition.Value));
	}

	/// <summary>
	/// Returns 1 below the first star and 4 at or above the third. For example, with thresholds
	/// 100, 200 and 300, a score of 250 fails the star3 check, passes star2 and returns 3.
	/// </summary>
	public int GetRating ()
	{
		if (score.Value >= star3Score.Value)
			return 4;
		else if (score.Value >= star2Score.Value)
			return 3;
		else if (score.Value >= star1Score.Value)
			return 2;
		else
			return 1;
	}

	/// <summary>
	/// Editor mode goes straight back to the editor scene without firing OnQuitLevel; otherwise the
	/// event fires, and the episode scene loads only when a current level exists.
	/// </summary>
	public void Quit ()
	{
		if (MyGameSettings.Instance.bEditorMode)
		{
			SceneLoader.Instance.LoadScene(Config.Instance.match3Data.editorScene.scenePath);
		}
		else 
		{
			Debug.Log("Quit async call");
			EventManager.TriggerEvent("OnQuitLevel");

			if (VM_Level.current != null)
				SceneLoader.Instance.LoadSceneAsync(VM_Level.current.episode.scene.scenePath);
		}
	}

	public void AddTargetTween(GameObject tweenObjectPrefab, Sprite sprite, Transform parent, Vector3 from, Vector3 to, float time, Ease ease, System.Action callback)
	{
        GameObject go = GameObjectFactory.Instantiate(tweenObjectPrefab);

		var sr = go.GetComponentInChildren<SpriteRenderer>();

		if (sprite != null)
		{
			sr.sprite = sprite;
		}

		sr.enabled = true;
		// Parenting with worldPositionStays false, followed by setting the world position, starts
		// the object exactly at the source point.
		go.transform.SetParent(parent, false);

		fromZ0.x = from.x;
		fromZ0.y = from.y;
		toZ0.x = to.x;
		toZ0.y = to.y;

		go.transform.position = fromZ0;

		// A random delay of up to 0.15 s staggers tweens that start together.
		go.transform.DOMove(toZ0, time)
			 .SetDelay(UnityEngine.Random.Range(0f, 0.15f))
			 .SetEase(ease)
			 .OnComplete(() => 
				{	
					// The renderer is hidden and the callback runs as soon as the move ends; the
					// object itself is destroyed 2 s later by a separate sequence.
					sr.enabled = false;
					Sequence seq = DOTween.Sequence();
					seq.AppendInterval(2).OnComplete(() => 
					{
                        GameObjectFactory.Destroy(go);
					});

					callback();
				});
	}

	public void ShowAwardedCoins (int value)
	{
		fakeCoinsAddition.Value = value;

		// Turning the object off and on again restarts its enable-time behaviour even when it is
		// already active.
		addCoinsGO.Value.SetActive(false);
		addCoinsGO.Value.SetActive(true);
	}

	void OnInputEnabledListener()
	{
		bInputEnabled.Value = true;
	}

	void OnInputDisabledListener()
	{
		bInputEnabled.Value = false;
	}

	void OnMaskGUIListener()
	{
		// The masked container gets sorting order 1 and the mask order 2 on their configured
		// layers, both with override sorting; a Canvas is added to either one when missing.
		var canvas = maskedContainer.Value.GetComponent<Canvas>();
		if (canvas == null)
		{
			canvas = maskedContainer.Value.AddComponent<Canvas>();
		}

		canvas.overrideSorting = true;
		canvas.sortingLayerID = sortingLayerForMaskedContainer;
        canvas.sortingOrder = 1;

        mask.Value.SetActive(true);

        canvas = mask.Value.GetComponent<Canvas>();
		if (canvas == null)
		{
			canvas = mask.Value.AddComponent<Canvas>();
		}

		canvas.overrideSorting = true;
		canvas.sortingLayerID = sortingLayerForMask;
		canvas.sortingOrder = 2;
	}

	/// <summary>
	/// Removes any Canvas on the container and on the mask, whether or not OnMaskGUIListener added
	/// it, then hides the mask.
	/// </summary>
	void OnUnmaskGUIListener()
	{
		var canvas = maskedContainer.Value.GetComponent<Canvas>();
		if (canvas != null)
		{
			GameObject.Destroy(canvas);
		}

		canvas = mask.Value.GetComponent<Canvas>();
		if (canvas != null)
		{
			GameObject.Destroy(canvas);
		}

		mask.Value.SetActive(false);
	}
}
