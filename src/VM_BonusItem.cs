/*
 * ScriptableObject view models that copy game data (bonus items, boosters, characters, daily
 * rewards, dialogue) into UniRx reactive properties for UI binding, and forward button events back
 * to that data. The usual sequence is that SetData stores the model and OnEnable wires button
 * listeners. OnPresent then subscribes to the model's reactive values and registers each
 * subscription with AddToDisposables. Shared state sits in the MyGameSettings singleton: the
 * current character, the character saved during a lock, and the coin balance. Named EventManager
 * events switch input on and off and change the character's shown emotion.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mirrors one BonusItem; selected and deselected sprites come from the item, and available needs
/// both a positive amount and an unlocked item.
/// </summary>
[CreateAssetMenu(menuName = "Game/MVVM/VM_BonusItem")]
public class VM_BonusItem : ViewModel
{
	[HideInInspector]
	public BoolReactiveProperty bInputEnabled;
	[HideInInspector]
	public ButtonEvent select;
	[HideInInspector]
	public ButtonEvent deselect;
	public IntReactiveProperty amount;
	public BoolReactiveProperty available;
	public BoolReactiveProperty selected;
	public BoolReactiveProperty unlocked;
	public SpriteReactiveProperty sprite;
	public SpriteReactiveProperty spriteSelected;

	public BonusItem data;

	protected override void OnEnable()
	{
		base.OnEnable();

		// The listener checks data when the click happens rather than when it is added, because
		// OnEnable can run before SetData assigns a model.
		select.AddListener((Button button) => { 

			if(data != null)
			{
				data.Select();
			}
		});

		deselect.AddListener((Button button) => {

			if(data != null)
			{
				data.Deselect();
			}
		});
	}

	public override void OnPresent()
	{
		base.OnPresent();

		// These events keep bInputEnabled in step with global input, so bound views can ignore
		// clicks while input is off.
		EventManager.StartListening("OnInputEnabled", OnInputEnabledListener);
		EventManager.StartListening("OnInputDisabled", OnInputDisabledListener);

		if(data != null)
		{
			// Presentation always starts the item unselected; since a UniRx ReactiveProperty sends
			// its current value on Subscribe, the subscription below pushes this false into
			// selected at once.
			data.bSelected.Value = false;

			// Availability needs both a positive amount and an unlocked item; it is recalculated
			// when either changes.
			AddToDisposables(data.amount.Subscribe((int x) => {
				amount.Value = x;
				available.Value = x > 0 && data.bUnlocked.Value;
			}));

			AddToDisposables(data.bSelected.Subscribe((bool x) => {
				selected.Value = x;
			}));

			// Sprites are copied once rather than subscribed, so a later change to the item's
			// sprites only shows after the next OnPresent.
			sprite.Value = data.sprite.Value;
			spriteSelected.Value = data.spriteSelected.Value;

			AddToDisposables(data.bUnlocked.Subscribe((bool x) => {
				unlocked.Value = x;
				available.Value = data.amount.Value > 0 && x;
			}));
		}
	}

	/// <summary>
	/// With the `as` cast, an argument that is not a BonusItem leaves data null, and OnPresent then
	/// binds nothing.
	/// </summary>
	public override void SetData<T>(T data)
	{
		this.data = data as BonusItem;
	}

	private void OnInputEnabledListener()
	{
		bInputEnabled.Value = true;
	}

	private void OnInputDisabledListener()
	{
		bInputEnabled.Value = false;
	}
}

/// <summary>
/// Mirrors one BoosterItem; selecting it raises "OnBoosterItemSelected", and running out of stock
/// deselects it.
/// </summary>
[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_Booster")]
public class VM_Booster : ViewModel
{
	public IntReactiveProperty amount;
	public BoolReactiveProperty available;
	public BoolReactiveProperty selected;
	public SpriteReactiveProperty sprite;
	public ButtonEvent select;
	public BoolReactiveProperty unlocked;

	private System.IDisposable disposable;

	public BoosterItem data;

	protected override void OnEnable()
	{
		base.OnEnable();

		select.AddListener((Button button) => { 

			if(data != null)
			{
				data.Select();
			}
		});
	}

	public override void OnPresent()
	{
		base.OnPresent();

		if(data != null)
		{
			AddToDisposables(data.amount.Subscribe((int x) => {
				amount.Value = x;
				available.Value = x > 0;

				// An empty stock clears the selection. For example, when amount drops from 1 to 0,
				// available becomes false and bSelected becomes false, which then sets selected to
				// false through the subscription below.
				if(x <= 0)
					data.bSelected.Value = false;
			}));

			AddToDisposables(data.bSelected.Subscribe((bool x) => {

				// The event fires on every true value, including the value sent immediately on
				// subscribe if the booster is already selected.
				if(x) {
					EventManager.TriggerEvent("OnBoosterItemSelected");
				}

				selected.Value = x;
			}));

			sprite.Value = data.sprite.Value;

			AddToDisposables(data.bUnlocked.Subscribe((bool x) => {
				unlocked.Value = x;
			}));
		}
	}

	public override void SetData<T>(T data)
	{
		// A non-BoosterItem argument gives null data, and OnPresent then skips all bindings.
		this.data = data as BoosterItem;
	}
}

[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_Character")]
public class VM_Character : ViewModel
{
	/// <summary>
	/// If no character is chosen, the default is written back into the settings, so every later
	/// read here and elsewhere gets the same character.
	/// </summary>
	public GameCharacter Character
	{
		get
		{
			if(GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter == null)
			{
				GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter = GenericCollectionSigleton<MyGameSettings>.Instance.defaultGameCharacter;
			}

			return GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter;
		}
	}

	public SkeletonAnimationPackType animationPackType;
	public SkeletonAnimationEmotionType emotionDefault;
	public SkeletonAnimationEmotionType emotionNeutral;
	public SkeletonAnimationEmotionType emotionSad;
	public SkeletonAnimationEmotionType emotionHappy;
	public SoundType soundType_skillActivated;

	[HideInInspector]
	public BoolReactiveProperty bSelectionLocked;
	[HideInInspector]
	public ButtonEvent previous;
	[HideInInspector]
	public ButtonEvent next;
	[HideInInspector]
	public ReactiveProperty<Spine.Unity.SkeletonDataAsset> skeletonDataAsset;
	[HideInInspector]
	public ReactiveProperty<Spine.Unity.AnimationReferenceAsset> animationReferenceAsset;
	[HideInInspector]
	public BoolReactiveProperty bInputEnabled;
	[HideInInspector]
	public ButtonEvent activationEvent;
	public BoolReactiveProperty bAvailable;
	public FloatReactiveProperty scoreNormalized;
	[HideInInspector]
	public GameObjectReactiveProperty go;

	/// <summary>
	/// Set in OnEnable, so it refers to the most recently enabled instance.
	/// </summary>
	public static VM_Character Instance { get; private set; }

	protected override void OnEnable()
	{
		base.OnEnable();

		previous.AddListener((Button x) => {
			SwitchCharacter(false);
		});

		next.AddListener((Button x) => {
			SwitchCharacter(true);
		});

		// The Spine properties are created here, so anything that writes to them
		// (UpdateCharacterStats, the listeners) depends on OnEnable having run first.
		skeletonDataAsset = new ReactiveProperty<Spine.Unity.SkeletonDataAsset>();
		animationReferenceAsset = new ReactiveProperty<Spine.Unity.AnimationReferenceAsset>();

		activationEvent.AddListener((Button x) => {
			Debug.Log("Character activation " + Character.BarScore);
			// Activation takes its position from go.Value, so the bound GameObject has to be
			// assigned before the button can be used.
			Character.Activate(go.Value.transform.position);

			soundType_skillActivated.Play();
		});

		Instance = this;
	}

	public override void OnPresent()
	{
		base.OnPresent();

		EventManager.StartListening("OnInputEnabled", OnInputEnabledListener);
		EventManager.StartListening("OnInputDisabled", OnInputDisabledListener);

		EventManager.StartListening("OnAllTargetsDone", OnAllTargetsDoneListener);
		EventManager.StartListening("OnOutOfTurns", OnOutOfTurnsListener);
		EventManager.StartListening("OnAdditionalMoves", OnAdditionalMovesListener);

		bSelectionLocked.Value = false;
		UpdateCharacterStats();
		// This is called on whichever character UpdateCharacterStats has just resolved.
		Character.InvalidateStartValues();

		// Every character's score is followed, so the bar keeps up with the one set after a lock or
		// unlock; each change shows the current character's score.
		foreach (var character in GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacters)
			AddToDisposables(character.curScore.Subscribe((int x) => {

				// The ratio is clamped to 0..1. For example, curScore 30 with FullBarScore 60
				// gives 0.5, and 90 gives 1.
				scoreNormalized.Value = Mathf.Clamp((float)Character.curScore.Value / Character.FullBarScore, 0, 1);

				UpdateAvailability(bInputEnabled.Value);
			}));

		// Availability is recomputed here with the current input state after all subscriptions are
		// in place.
		UpdateAvailability(bInputEnabled.Value);
	}

	/// <summary>
	/// Only the first lock saves the previous character. Example: with A selected, locking B and
	/// then C keeps A as forcedGameCharacter, so a single UnlockCharacter goes back to A.
	/// </summary>
	internal void LockCharacter(GameCharacter character)
	{
		if(GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter == null)
		{
			GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter = GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter;
		}

		GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter = character;
		bSelectionLocked.Value = true;
		UpdateCharacterStats();
	}

	/// <summary>
	/// Does nothing unless a lock is active, so calling it twice is harmless.
	/// </summary>
	internal void UnlockCharacter()
	{
		if(GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter != null)
		{
			GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter = GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter;
			GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter = null;

			bSelectionLocked.Value = false;
			UpdateCharacterStats();
		}
	}

	private void UpdateCharacterStats()
	{
		// Clearing the animation first means the skeleton change is seen with no animation set,
		// and the new animation is set only after its skeleton.
		animationReferenceAsset.Value = null;
		skeletonDataAsset.Value = Character.SkeletonDataAsset;
		animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionDefault);
	}

	private void SwitchCharacter(bool next)
	{
		GenericCollectionSigleton<MyGameSettings>.Instance.SwitchCharacter(next);
		UpdateCharacterStats();
	}

	/// <summary>
	/// The skill counts as available only while the character is scoring, input is enabled and the
	/// character reports activation is possible; otherwise it is false.
	/// </summary>
	private void UpdateAvailability(bool bInputEnabled)
	{
		if(Character.IsScoring)
		{
			bAvailable.Value = bInputEnabled ? Character.IsActivationAvailable() : false;
		}
		else
		{
			bAvailable.Value = false;
		}
	}

	private void OnInputEnabledListener()
	{
		bInputEnabled.Value = true;
		UpdateAvailability(bInputEnabled.Value);
	}

	private void OnInputDisabledListener()
	{
		bInputEnabled.Value = false;
		UpdateAvailability(bInputEnabled.Value);
	}

	private void OnAllTargetsDoneListener()
	{
		animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionHappy);

		// Stopping scoring and disabling input here means bAvailable stays false until scoring is
		// turned back on elsewhere.
		Character.IsScoring = false;
		bInputEnabled.Value = false;
		UpdateAvailability(bInputEnabled.Value);
	}

	private void OnOutOfTurnsListener()
	{
		animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionSad);
	}

	private void OnAdditionalMovesListener()
	{
		animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionNeutral);
	}
}

[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_CharacterInTransitions")]
public class VM_CharacterInTransitions : ViewModel
{
	/// <summary>
	/// Unlike VM_Character there is no fallback to the default, so Character can be null here.
	/// </summary>
	public GameCharacter Character
	{
		get
		{
			return GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter;
		}
	}


	public SkeletonAnimationPackType animationPackType;
	public SkeletonAnimationEmotionType emotionDefault;
	public SkeletonAnimationEmotionType emotionNeutral;
	public SkeletonAnimationEmotionType emotionSad;
	public SkeletonAnimationEmotionType emotionHappy;

	[HideInInspector]
	public ReactiveProperty<Spine.Unity.SkeletonDataAsset> skeletonDataAsset;
	[HideInInspector]
	public ReactiveProperty<Spine.Unity.AnimationReferenceAsset> animationReferenceAsset;


	protected override void OnEnable()
	{
		base.OnEnable();

		skeletonDataAsset = new ReactiveProperty<Spine.Unity.SkeletonDataAsset>();
		animationReferenceAsset = new ReactiveProperty<Spine.Unity.AnimationReferenceAsset>();
	}

	public override void OnPresent()
	{
		base.OnPresent();

		EventManager.StartListening("OnAllTargetsDoneEnter", OnAllTargetsDoneEnterListener, LandeLor.EventType.SceneEvent, true);


		// The animation is shown only for a set, unlocked character; otherwise both Spine
		// properties are cleared so the view shows nothing.
		bool bHasCharacter = Character != null && Character.bUnlocked;

		if(bHasCharacter)
		{
			animationReferenceAsset.Value = null;
			skeletonDataAsset.Value = Character.SkeletonDataAsset;
			animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionDefault);
		}
		else
		{
			skeletonDataAsset.Value = null;
			animationReferenceAsset.Value = null;
		}


	}

	private void OnAllTargetsDoneEnterListener()
	{
		// Only null is checked here, not bUnlocked, so an event can set the happy animation on a
		// character that OnPresent left hidden.
		if(Character != null)
		{
			animationReferenceAsset.Value = Character.GetAnimationReferenceAsset(animationPackType, emotionHappy);
		}
	}
}

[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_CharacterSelection")]
public class VM_CharacterSelection : ViewModel
{
	public SkeletonAnimationPackType animationPackType;
	public SkeletonAnimationEmotionType emotionDefault;
	public SkeletonAnimationEmotionType emotionNeutral;
	public SkeletonAnimationEmotionType emotionSad;
	public SkeletonAnimationEmotionType emotionHappy;
	
	public BoolReactiveProperty bUnlocked;

	[HideInInspector]
	public ButtonEvent previous;
	[HideInInspector]
	public ButtonEvent next;

	[HideInInspector]
	public ReactiveProperty<Spine.Unity.SkeletonDataAsset> skeletonDataAsset;
	[HideInInspector]
	public ReactiveProperty<Spine.Unity.AnimationReferenceAsset> animationReferenceAsset;

	public StringReactiveProperty characterName;
	public StringReactiveProperty description;

	public IntReactiveProperty level;
	public IntReactiveProperty percentage;
	public FloatReactiveProperty normalizedPercentage;

	public IntReactiveProperty cost;

	public SpriteReactiveProperty skillSprite;
	public StringReactiveProperty skillName;
	public StringReactiveProperty skillRefill;
	public StringReactiveProperty skillRefillUpgrade;
	public StringReactiveProperty skillDescription;
	public StringReactiveProperty skillDescriptionAmount;
	public StringReactiveProperty skillDescriptionUpgrade;

	[HideInInspector]
	public BoolReactiveProperty canUpgrade;
	[HideInInspector]
	public BoolReactiveProperty bMaximumUpgrade;
	[HideInInspector]
	public ButtonEvent upgrade;

	[HideInInspector]
	public ColorReactiveProperty color;

	/// <summary>
	/// Can differ from the settings' gameCharacter while the player browses locked characters.
	/// </summary>
	GameCharacter displayedCharacter;

	protected override void OnEnable()
	{
		base.OnEnable();

		upgrade.AddListener((Button x) => {
			UpgradeCharacter();
		});

		previous.AddListener((Button x) => {
			SwitchCharacter(false);
		});

		next.AddListener((Button x) => {
			SwitchCharacter(true);
		});


		skeletonDataAsset = new ReactiveProperty<Spine.Unity.SkeletonDataAsset>();
		animationReferenceAsset = new ReactiveProperty<Spine.Unity.AnimationReferenceAsset>();
	}

	public override void OnPresent()
	{
		base.OnPresent();

		displayedCharacter = GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter;

		UpdateCharacterStats();

		EventManager.TriggerEvent("OnCharacterSelectionPanel");
	}

	private void UpdateCharacterStats()
	{
		bUnlocked.Value = displayedCharacter.bUnlocked;

		
		animationReferenceAsset.Value = null;
		skeletonDataAsset.Value = displayedCharacter.SkeletonDataAsset;
		// Locked characters get the neutral emotion, a black color and masked texts; unlocked ones
		// get the default emotion and white.
		animationReferenceAsset.Value = displayedCharacter.GetAnimationReferenceAsset(animationPackType, bUnlocked.Value ? emotionDefault : emotionNeutral);
		color.Value = bUnlocked.Value ? Color.white : Color.black;

		description.Value = bUnlocked.Value ? displayedCharacter.description : MaskString(displayedCharacter.description, "*");
		characterName.Value = bUnlocked.Value ? displayedCharacter.CharacterName : MaskString(displayedCharacter.CharacterName, "*");


		skillSprite.Value = displayedCharacter.skillSprite;

		skillName.Value = displayedCharacter.SkillName;
		skillRefill.Value = displayedCharacter.SkillRefill;
		skillRefillUpgrade.Value = displayedCharacter.SkillRefillUpgrade;
		skillDescription.Value = displayedCharacter.SkillDescription;
		skillDescriptionAmount.Value = displayedCharacter.SkillDescriptionAmount;
		skillDescriptionUpgrade.Value = displayedCharacter.SkillDescriptionUpgrade;

		// Levels come in blocks of ten. For example, curLevelNum 23 gives level 3, percentage 30
		// and normalizedPercentage 0.3; curLevelNum 30 gives level 4, percentage 0 and
		// bMaximumUpgrade true.
		level.Value = (int)(Mathf.Floor(displayedCharacter.curLevelNum/10f) + 1);
		percentage.Value = (displayedCharacter.curLevelNum - (int)(Mathf.Floor(displayedCharacter.curLevelNum/10f) *10)) * 10;
		normalizedPercentage.Value = (displayedCharacter.curLevelNum - (int)(Mathf.Floor(displayedCharacter.curLevelNum/10f)*10))/10f;

		bMaximumUpgrade.Value = displayedCharacter.curLevelNum >= 30;
		cost.Value = displayedCharacter.UpgradePrice;
		// Upgrading is offered only for unlocked characters, even when the character itself
		// reports CanUpgrade.
		canUpgrade.Value = displayedCharacter.CanUpgrade && bUnlocked.Value;
	}

	private void SwitchCharacter(bool next)
	{
		// Moves one index forward or back from the displayed character. Only an unlocked character
		// becomes the game's selected character, so locked ones can be viewed without being
		// chosen.
		displayedCharacter = GenericCollectionSigleton<MyGameSettings>.Instance.GetGameCharacter(GenericCollectionSigleton<MyGameSettings>.Instance.GetCharacterIndex(displayedCharacter) + (next ? 1 : -1));
		if(displayedCharacter.bUnlocked)
		{
			GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter = displayedCharacter;
		}

		UpdateCharacterStats();
	}

	private void UpgradeCharacter()
	{
		// A price equal to the balance is accepted. Coins are deducted before Upgrade, the panel
		// is refreshed to show the new level and price, and the game is saved last.
		int price = displayedCharacter.UpgradePrice;

		if(price <= GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value)
		{
			GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value -= price;
			displayedCharacter.Upgrade();
			UpdateCharacterStats();

			EventManager.TriggerEvent("OnCharacterUpgrade");

			SaveGameManager.Save();
		}
		else
		{
			Debug.Log("Not enough money. Show shop? ...");
			// With too few coins nothing changes, and the shop's coin screen is opened instead.
			VM_Shop.Instance.ShowCoinsGUI();
		}
	}

	/// <summary>
	/// Replaces every character except spaces with maskWith, so word lengths stay visible. Example:
	/// "Big Cat" with "*" becomes "*** ***".
	/// </summary>
	private string MaskString(string str, string maskWith)
	{
		string result = string.Empty;

		for (int i = 0; i < str.Length; ++i)
		{
			result += str[i].ToString() == " " ? " " : maskWith;
		}

		return result;
	}
}


/// <summary>
/// Holds only bindable data: a color, a toggle event and a GameObject.
/// </summary>
[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_ColorTypeSelection")]
public class VM_ColorTypeSelection : ViewModel
{
	public ColorReactiveProperty color;
	public ToggleEvent onValueChange;
	public GameObjectReactiveProperty gameObject;
}

/// <summary>
/// One daily reward slot that may hold a bonus item, a booster and a coin amount. The sprite shows
/// the bonus item first, then the booster, then the shop's default coin sprite.
/// </summary>
[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_DailyBonusElement")]
public class VM_DailyBonusElement : ViewModel
{
	[HideInInspector]
	public BoolReactiveProperty bActive;
	[HideInInspector]
	public BoolReactiveProperty bCurrent;
	[HideInInspector]
	public BoolReactiveProperty bNext;
	[HideInInspector]
	public SpriteReactiveProperty sprite;

	public BonusItem bonusItem;
	public BoosterItem boosterItem;
	public int coins;

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	public override void OnPresent()
	{
		base.OnPresent();

		if(bonusItem != null)
		{
			sprite.Value = bonusItem.shopSprite;
		}
		else if(boosterItem != null)
		{
			sprite.Value = boosterItem.shopSprite;
		}
		else
		{
			sprite.Value = VM_Shop.Instance.defaultCoinsSprite;
		}
	}

	/// <summary>
	/// Adds one of each item that is set plus the coin amount, which may be zero. The game is saved
	/// before the reward screen opens, and the screen shows a count of 1 for each item.
	/// </summary>
	public void AwardBonus()
	{
		if(bonusItem != null)
		{
			bonusItem.amount.Value++;
		}

		if(boosterItem != null)
		{
			boosterItem.amount.Value++;
		}

		GenericCollectionSigleton<MyGameSettings>.Instance.coins.Value += coins;
		SaveGameManager.Save();

		VM_Shop.Instance.ShowBoosterRewardGUI(boosterItem, 1, bonusItem, 1, coins);
	}
}

[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_Dialogue")]
public class VM_Dialogue : ViewModel 
{
	[HideInInspector]
	public GameObjectReactiveProperty dialogueGO;
	[HideInInspector]
	public StringReactiveProperty message;
	public float messagePresentTime;
	public float secondsPerSymbol;

	CallbackHelper callbackHelper;

	[HideInInspector]
	public ReactiveProperty<Spine.Unity.SkeletonDataAsset> skeletonDataAsset;
	[HideInInspector]
	public ReactiveProperty<Spine.Unity.AnimationReferenceAsset> animationReferenceAsset;

	public SkeletonAnimationPackType defaultPackType;
	public SkeletonAnimationEmotionType defaultEmotionType;


	protected override void OnEnable()
	{
		base.OnEnable();


		skeletonDataAsset = new ReactiveProperty<Spine.Unity.SkeletonDataAsset>();
		animationReferenceAsset = new ReactiveProperty<Spine.Unity.AnimationReferenceAsset>();
	}

	public override void OnPresent()
	{
		base.OnPresent();

		// Every presentation creates a new helper object that drives the per-frame typing
		// callback; the one of the last presentation goes.
		if (callbackHelper != null) Destroy(callbackHelper.gameObject);
		GameObject go = new GameObject();
		go.name = this + " CallbackHelper";

		callbackHelper = go.AddComponent<CallbackHelper>();
	}

	/// <summary>
	/// Types the message one symbol at a time. With a deltaTime of 0.02 and secondsPerSymbol of
	/// 0.05, the timer passes 0.05 on the third frame (0.06), so one symbol appears about every
	/// three frames. The reset to 0 drops the extra time, and at most one symbol is added per
	/// frame.
	/// </summary>
	public void ShowMessage(string message, System.Action callback, bool bWaitForInput = false)
	{
		this.message.Value = string.Empty;
		dialogueGO.Value.SetActive(true);

		int messageLength = 0;
		float symbolTimer = 0;

		callbackHelper.SetCallback(() => {
			symbolTimer += Time.deltaTime;

			if(symbolTimer > secondsPerSymbol)
			{
				symbolTimer = 0;
				messageLength ++;

				// The clamp keeps Substring inside the message even when messageLength runs past
				// its end.
				this.message.Value = message.Substring(0, Mathf.Clamp(messageLength, 0, message.Length));
			}

			// Either typing finishes or a click skips it. The full text is then set and the
			// callback moves to a completion phase that either waits for a click or finishes at
			// once, depending on bWaitForInput.
			if(messageLength >= message.Length || Input.GetMouseButtonDown(0))
			{
				this.message.Value = message;

				callbackHelper.SetCallback(() => {

					if(bWaitForInput)
					{
						if(Input.GetMouseButtonDown(0))
						{
							// The callback is emptied before the user callback runs, so it fires
							// only once, and a ShowMessage called from inside it keeps its own new
							// callback.
							callbackHelper.SetCallback(() => {});

							if(callback != null)
							{
								callback();
							}
						}
					}
					else
					{
						callbackHelper.SetCallback(() => {});

						if(callback != null)
						{
							callback();
						}
					}
				});
			}
		});
	}

	public void HideMessage()
	{
		// Hiding also empties the helper callback, which stops any typing or completion phase
		// still pending.
		dialogueGO.Value.SetActive(false);

		callbackHelper.SetCallback(() => {});
	}

	public void SetCharacter(GameCharacter character, SkeletonAnimationPackType pack, SkeletonAnimationEmotionType emotion)
	{
		// A null character falls back to the game's current character.
		GameCharacter ch = character != null ? character : GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter;

		skeletonDataAsset.Value = ch.SkeletonDataAsset;
		animationReferenceAsset.Value = ch.GetAnimationReferenceAsset(pack != null ? pack : defaultPackType, emotion != null ? emotion : defaultEmotionType);
	}
}

/// <summary>
/// Holds only an element name and a toggle event for binding.
/// </summary>
[CreateAssetMenuAttribute(menuName = "Game/MVVM/VM_ElementPrefabSelection")]
public class VM_ElementPrefabSelection : ViewModel
{
	public StringReactiveProperty elementName;
	public ToggleEvent onValueChange;


}
