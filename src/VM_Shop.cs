/*
 * Scriptable-object view model for the shop GUI scene. It loads that scene additively once, fills
 * reactive properties that the scene's views bind to, and turns on one panel while hiding the
 * others. A panel can be shown only after its view has bound a GameObject, so showing retries on a
 * timer until that happens. Button events lead back into the buy, reward, daily-bonus and rate-us
 * handlers. The daily-bonus part keeps seven day view models, rolls a reward for the current chain
 * day through RewardChances, and saves or restores those rewards by item name.
 */
using UniRx;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using Spine.Unity;
using UnityEngine.Analytics;
using System.Collections.Generic;
using DG.Tweening;
using LandeLor.ReactiveUI;
using LandeLor;
using EventType = LandeLor.EventType;

[CreateAssetMenu(menuName="Game/MVVM/VM_Shop")]
public class VM_Shop : LandeLor.ReactiveUI.ViewModel
{
	public ScenePicker sourceScene;

	/// <summary>
	/// True once LoadGUI has asked for the GUI scene. It is reset on enable and on the main-scene
	/// unload event, so the next Show call loads the scene again.
	/// </summary>
	bool bGUIInstantiated;

	[HideInInspector]
	public FloatReactiveProperty groupAlpha					= new FloatReactiveProperty();

	[HideInInspector]
	public ButtonEvent onHideGUI;
	[HideInInspector]
	public GameObjectReactiveProperty coinsShop				= new GameObjectReactiveProperty();
	[HideInInspector]
	public GameObjectReactiveProperty itemShop				= new GameObjectReactiveProperty();

	[HideInInspector]
	public SpriteReactiveProperty itemSprite				= new SpriteReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty itemDescription			= new StringReactiveProperty();
    [HideInInspector]
    public StringReactiveProperty itemName                  = new StringReactiveProperty();
    [HideInInspector]
	public IntReactiveProperty itemCost						= new IntReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty itemAmount				= new StringReactiveProperty();
	[HideInInspector]
	public BoolReactiveProperty bItemCoinsVisible			= new BoolReactiveProperty(false);
	public ScenePicker sceneRequiresCoinsVisible;
	[HideInInspector]
	public ButtonEvent onBuyItem;
	public SoundType soundType_itemBought;

	[HideInInspector]
	public GameObjectReactiveProperty collectedCoinsPanel	= new GameObjectReactiveProperty();
	public IntReactiveProperty collectedCoins				= new IntReactiveProperty();

	[HideInInspector]
	public ButtonEvent onContinue;

	/// <summary>
	/// The item last passed to ShowShopItemGUI. The onBuyItem handler buys this item.
	/// </summary>
	IShopItem shopItem;
	
	[HideInInspector]
	public GameObjectReactiveProperty rewardBoosterPanel	= new GameObjectReactiveProperty();
	[HideInInspector]
	public GameObjectReactiveProperty bonuses				= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty bonusesAmountString		= new StringReactiveProperty();
	[HideInInspector]
	public GameObjectReactiveProperty stars					= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty starsAmountString			= new StringReactiveProperty();
	[HideInInspector]
	public GameObjectReactiveProperty charboosts			= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty charboostsAmountString	= new StringReactiveProperty();

	/// <summary>
	/// ShowBoosters rebuilds these maps on each call, keyed by the first three configured booster
	/// items.
	/// </summary>
	Dictionary<BoosterItem, GameObjectReactiveProperty> boosterItemToGameObject;
	Dictionary<BoosterItem, StringReactiveProperty> boosterItemToStringReactiveProperty;

	[HideInInspector]
	public GameObjectReactiveProperty ufos					= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty ufosAmountString			= new StringReactiveProperty();
	[HideInInspector]
	public GameObjectReactiveProperty torpedos				= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty torpedosAmountString		= new StringReactiveProperty();

	private Dictionary<BonusItem, GameObjectReactiveProperty> bonusItemToGameObject;
	private Dictionary<BonusItem, StringReactiveProperty> bonusItemToStringReactiveProperty;

	[HideInInspector]
	public GameObjectReactiveProperty coinsGo 				= new GameObjectReactiveProperty();
	[HideInInspector]
	public StringReactiveProperty coinsAmountString 		= new StringReactiveProperty();

	public SoundType soundType_itemAwarded;
	
	[HideInInspector]
	public GameObjectReactiveProperty rewardHeroPanel		= new GameObjectReactiveProperty();
	[HideInInspector]
	public ReactiveProperty<SkeletonDataAsset> skeletonDataAsset = new ReactiveProperty<SkeletonDataAsset>();
	[HideInInspector]
	public ReactiveProperty<AnimationReferenceAsset> animationReferenceAsset = new ReactiveProperty<AnimationReferenceAsset>();

	public SkeletonAnimationPackType skeletonPackType;
	public SkeletonAnimationEmotionType skeletonEmotionType;
	public SoundType soundType_heroAwarded;

	[HideInInspector]
	public GameObjectReactiveProperty dailyBonusPanel		= new GameObjectReactiveProperty();
	[HideInInspector]
	public ButtonEvent onCollectDailyBonus;
	
	public VM_DailyBonusElement Day1VM;
	public VM_DailyBonusElement Day2VM;
	public VM_DailyBonusElement Day3VM;
	public VM_DailyBonusElement Day4VM;
	public VM_DailyBonusElement Day5VM;
	public VM_DailyBonusElement Day6VM;
	public VM_DailyBonusElement Day7VM;
	private Dictionary<int,VM_DailyBonusElement> _dayToVM;
	/// <summary>
	/// Built on first read, mapping day numbers 1 to 7 to the seven assigned day view models. Once
	/// the map is built, later changes to the Day1VM to Day7VM fields do not show up in it.
	/// </summary>
	public Dictionary<int,VM_DailyBonusElement> DayToVM
	{
		get
		{
			if(_dayToVM == null)
			{
				_dayToVM = new Dictionary<int,VM_DailyBonusElement>();
				_dayToVM.Add(1, Day1VM);
				_dayToVM.Add(2, Day2VM);
				_dayToVM.Add(3, Day3VM);
				_dayToVM.Add(4, Day4VM);
				_dayToVM.Add(5, Day5VM);
				_dayToVM.Add(6, Day6VM);
				_dayToVM.Add(7, Day7VM);
			}

			return _dayToVM;
		}
	}

	private VM_DailyBonusElement[] _dayToVM_OrderedArray;
	/// <summary>
	/// Holds each day at index day minus one, so day 3 sits at index 2. It is built once from
	/// DayToVM and cached, and it fixes the order used for saving and restoring.
	/// </summary>
	public VM_DailyBonusElement[] DayToVM_OrderedArray
	{
		get
		{
			if ( _dayToVM_OrderedArray == null )
			{
				_dayToVM_OrderedArray = new VM_DailyBonusElement[DayToVM.Count];

				foreach( KeyValuePair<int,VM_DailyBonusElement> p in DayToVM ) _dayToVM_OrderedArray[p.Key-1] = p.Value;
			}

			return _dayToVM_OrderedArray;
		}
	}
	/// <summary>
	/// Indexed by chainDay minus one, so ShowDailyBonusGUI needs at least seven entries here to
	/// reach day 7.
	/// </summary>
	public RewardChances[] rewardChancesPerDay;
	public int defaultDailyRewardCoins;
	public Sprite defaultCoinsSprite;

	[HideInInspector]
	public GameObjectReactiveProperty rateUsPanel			= new GameObjectReactiveProperty();
	[HideInInspector]
	public ButtonEvent onRateUsConfirm;
	[HideInInspector]
	public ButtonEvent onRateUsCancel;

	static VM_Shop _instance;
    /// <summary>
    /// Returns any VM_Shop asset already in memory, or else loads it from Resources. It marks the
    /// asset DontDestroyOnLoad so it persists when scenes change.
    /// </summary>
    public static VM_Shop Instance
    {
		get
		{
			if( !_instance )
			{
				_instance = Resources.FindObjectsOfTypeAll<VM_Shop>().FirstOrDefault();

				if( !_instance ) _instance = Resources.Load( "Data/ViewModel/Shop/VM_Shop" ) as VM_Shop;

				DontDestroyOnLoad( _instance );
			}

			return _instance;
		}
    }

    /// <summary>
    /// Listeners are added each time the asset is enabled.
    /// </summary>
    protected override void OnEnable()
    {
		base.OnEnable();

		bGUIInstantiated = false;

		onHideGUI.AddListener((x)=>{ HideGUI(); });

		onBuyItem.AddListener( (x)=>{ 
			Debug.Log( "Buying item");
			
			if( shopItem != null )
			{
				// If BuyShopItem returns false, the coins shop opens in place of the item panel. A
				// successful purchase plays the bought sound and closes the GUI.
				if( shopItem.BuyShopItem() == false ) ShowCoinsGUI();
				else
				{
					soundType_itemBought.Play();
					HideGUI();
				}
			}
		});

		onContinue.AddListener( (x)=>{ HideGUI(); });

		// These are fresh objects on each enable, so hero values from an earlier session do not
		// carry over.
		skeletonDataAsset = new ReactiveProperty<SkeletonDataAsset>();
		animationReferenceAsset = new ReactiveProperty<AnimationReferenceAsset>();
	}

	public override void OnPresent ()
	{
		base.OnPresent ();

		// Listens for the main-scene unload so the loaded flag can be reset when the GUI scene
		// goes away with it.
		EventManager.StartListening( "OnMainSceneUnload", OnMainSceneUnloadListener, EventType.GlobalEvent );
	}

    /// <summary>
    /// Requests the scene only while the flag is false, so repeated Show calls load it just once.
    /// </summary>
    private void LoadGUI()
    {
		if( !bGUIInstantiated )
		{
			Manager<SceneLoader>.Instance.LoadScene( sourceScene.scenePath, UnityEngine.SceneManagement.LoadSceneMode.Additive );
			bGUIInstantiated = true;
		}
    }

    public void HideGUI()
    {
		groupAlpha.Value = 0;

		// Panels are hidden only after the GUI is loaded, because before that the panel properties
		// may hold no GameObject.
		if( bGUIInstantiated )HidePanels();

		EventManager.TriggerEvent("OnHideShopGUI");
	}

	/// <summary>
	/// Reads Value on all seven panel properties, so every panel must already be bound when this
	/// runs.
	/// </summary>
	private void HidePanels()
	{
		coinsShop.Value.SetActive(false);
		itemShop.Value.SetActive(false);
		collectedCoinsPanel.Value.SetActive(false);
		rewardBoosterPanel.Value.SetActive(false);
		rewardHeroPanel.Value.SetActive(false);
		dailyBonusPanel.Value.SetActive(false);
		rateUsPanel.Value.SetActive(false);
	}

	public void ShowCoinsGUI()
	{
		LoadGUI();

		ShowPanel( coinsShop );

		Analytics.CustomEvent("LogScreen", 
				new Dictionary<string, object>
				{
					{ "screen_name", "Coins Shop" }
				});
    }

	public void ShowShopItemGUI( IShopItem shopItem )
	{
		this.shopItem = shopItem;

		itemSprite.Value 		= shopItem.GetShopSprite();
		itemDescription.Value 	= shopItem.GetShopDescription();
        itemName.Value          = shopItem.GetShopName();
        itemCost.Value 			= shopItem.GetShopCost();
		// An amount of 3 gives the text "x3".
		itemAmount.Value 		= "x" + shopItem.GetShopAmount();
		bItemCoinsVisible.Value = true;

		LoadGUI();

		ShowPanel( itemShop );
	}

	public void ShowCollectedCoinsGUI( int coins )
    {
		collectedCoins.Value = coins;

		LoadGUI();

		ShowPanel( collectedCoinsPanel );		
	}

	/// <summary>
	/// LoadGUI and ShowPanel run on every call, retries included. The sound plays only on the pass
	/// where the icons are filled.
	/// </summary>
	public void ShowBoosterRewardGUI( BoosterItem boosterAward, int boosterAmount, BonusItem bonusAward, int bonusAmount, int coinsAmount )
    {
		// If any reward icon is not bound yet, the scene is still loading, so filling the panel
		// waits about five frames, and again until the icons are bound.
		if( bonuses.Value == null || stars.Value == null || charboosts.Value == null || 
			ufos.Value == null || torpedos.Value == null )
		{
			Sequence sequence = DOTween.Sequence();
			sequence.AppendInterval(Time.deltaTime * 5).OnComplete( ()=>{
				ShowBoosterRewardGUI(boosterAward, boosterAmount, bonusAward, bonusAmount, coinsAmount);
			});
		}
		else
		{
			ShowBoosters(boosterAward, boosterAmount, bonusAward, bonusAmount, coinsAmount);
			soundType_itemAwarded.Play();
		}

		LoadGUI();

		ShowPanel( rewardBoosterPanel );
	}

	/// <summary>
	/// Shows only the icon that matches each award and sets its count text: a booster amount of 2
	/// gives "x 2". An award that is null or not among the configured items leaves every icon of
	/// that kind hidden. The coins icon and text appear only for a positive amount.
	/// </summary>
	private void ShowBoosters(BoosterItem boosterAward, int boosterAmount, BonusItem bonusAward, int bonusAmount, int coinsAmount)
	{
		boosterItemToGameObject = new Dictionary<BoosterItem, GameObjectReactiveProperty>()
			{
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[0], bonuses },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[1], stars },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[2], charboosts }
			};
		boosterItemToStringReactiveProperty = new Dictionary<BoosterItem, StringReactiveProperty>()
			{
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[0], bonusesAmountString },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[1], starsAmountString },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[2], charboostsAmountString },
			};

		bonusItemToGameObject = new Dictionary<BonusItem, GameObjectReactiveProperty>()
			{
				{ GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[0], ufos },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[1], torpedos }
			};
		bonusItemToStringReactiveProperty = new Dictionary<BonusItem, StringReactiveProperty>()
			{
				{ GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[0], ufosAmountString },
				{ GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[1], torpedosAmountString },
			};

		foreach (KeyValuePair<BoosterItem, StringReactiveProperty> entry in boosterItemToStringReactiveProperty)
		{
			boosterItemToGameObject[entry.Key].Value.SetActive( entry.Key == boosterAward );
			if(entry.Key == boosterAward) boosterItemToStringReactiveProperty[entry.Key].Value = "x " + boosterAmount;
		}
		foreach (KeyValuePair<BonusItem, StringReactiveProperty> entry in bonusItemToStringReactiveProperty)
		{
			bonusItemToGameObject[entry.Key].Value.SetActive( entry.Key == bonusAward );
			if(entry.Key == bonusAward) bonusItemToStringReactiveProperty[entry.Key].Value = "x " + bonusAmount;
		}

		coinsGo.Value.SetActive(coinsAmount > 0);
		if( coinsAmount > 0) coinsAmountString.Value = "x " + coinsAmount;
	}

	/// <summary>
	/// Hands the hero's skeleton data and the animation chosen by the configured pack and emotion
	/// types to the bound views, plays the award sound, then shows the hero panel.
	/// </summary>
	public void ShowHeroRewardGUI( GameCharacter hero )
    {
		skeletonDataAsset.Value = hero.SkeletonDataAsset;
		animationReferenceAsset.Value = hero.GetAnimationReferenceAsset( skeletonPackType, skeletonEmotionType );

		soundType_heroAwarded.Play();

		LoadGUI();

		ShowPanel( rewardHeroPanel );	
	}

	public void ShowDailyBonusGUI( int chainDay )
	{
		// With chainDay 3, days 1 to 3 are active, day 3 is current and day 4 is next. A value of
		// 9 clamps to 7, which leaves no day marked next.
		chainDay = Mathf.Clamp(chainDay, 1, 7);

		LoadGUI();

		VM_DailyBonusElement dayVM = null;

		foreach (KeyValuePair<int,VM_DailyBonusElement> entry in DayToVM)
		{
			entry.Value.bActive.Value = entry.Key <= chainDay;
			entry.Value.bCurrent.Value = entry.Key == chainDay;
			entry.Value.bNext.Value = entry.Key == chainDay + 1;
			
			if( entry.Key == chainDay ) dayVM = entry.Value;
		}

		if( dayVM != null )
		{
			// Writes the rolled reward straight into the day view model's fields. GetReward clears
			// all three first, and when it returns false the day falls back to
			// defaultDailyRewardCoins. The save then keeps the rolled reward.
			if( !rewardChancesPerDay[chainDay-1].GetReward(out dayVM.boosterItem, out dayVM.bonusItem, out dayVM.coins) ) dayVM.coins = defaultDailyRewardCoins;

			SaveGameManager.Save();
		}

		ShowPanel(dailyBonusPanel);

		// Old listeners are removed so that only this call's day is awarded when the button is
		// pressed.
		onCollectDailyBonus.RemoveAllListeners();
		onCollectDailyBonus.AddListener((button)=>{ HidePanels();
			if(dayVM!=null)
			{
				dayVM.AwardBonus();
			}
		});
	}

	/// <summary>
	/// Each call replaces the confirm and cancel listeners. Confirm opens the app rating. Cancel
	/// sets a new rate-us date and saves. Both then hide the GUI.
	/// </summary>
	public void ShowRateUsPanelGUI()
	{
		LoadGUI();

		ShowPanel( rateUsPanel );

		onRateUsConfirm.RemoveAllListeners();
		onRateUsConfirm.AddListener((button)=>{
			GenericCollectionSigleton<MyGameSettings>.Instance.RateApp();
			HideGUI();
		});

		onRateUsCancel.RemoveAllListeners();
		onRateUsCancel.AddListener((button)=>{
			GenericCollectionSigleton<MyGameSettings>.Instance.SetNewRateUsDate();
			SaveGameManager.Save();
			HideGUI();
		});
	}

	/// <summary>
	/// When the panel is bound, all panels are hidden and only this one is turned on.
	/// </summary>
	private void ShowPanel( GameObjectReactiveProperty panelGO )
	{
		if( panelGO.Value != null )
		{
			HidePanels();
			panelGO.Value.SetActive(true);
		}
		else
		{
			// The panel has no view bound yet because the GUI scene is still loading; showing it
			// waits about five frames, and again until the panel is bound.
			Sequence sequence = DOTween.Sequence();
			sequence.AppendInterval(Time.deltaTime * 5).OnComplete( ()=>{
				ShowPanel( panelGO );
			});
		}
	}

	/// <summary>
	/// The GUI scene goes away with the main scene, so the next Show call must load it again.
	/// </summary>
	void OnMainSceneUnloadListener()
	{
		bGUIInstantiated = false;
		coinsShop.Value = null;
	}

	/// <summary>
	/// Writes one entry per day, in day order, with each item's name or an empty string when there
	/// is no item.
	/// </summary>
	public DailyRewardsData SerializeDailyRewards()
	{
		DailyRewardsData dailyRewardsData = new DailyRewardsData();
		dailyRewardsData.rewards = new List<DailyReward>();
		for( int i=0; i < DayToVM_OrderedArray.Length; ++i)
		{
			VM_DailyBonusElement VM = DayToVM_OrderedArray[i];
			dailyRewardsData.rewards.Add( new DailyReward( 
				VM.boosterItem != null ? VM.boosterItem.name : string.Empty,
				VM.bonusItem != null ? VM.bonusItem.name : string.Empty,
				VM.coins ) );
		}

		return dailyRewardsData;
	}

	public void DeserializeDailyRewards( DailyRewardsData data )
	{
		// Null data or a null list leaves the day rewards unchanged.
		if( data == null || data.rewards == null ) return;

		for( int i = 0; i < DayToVM_OrderedArray.Length; i++ )
		{
			// Days beyond the saved entries keep their current values, and saved entries past the
			// seventh are ignored. Items are looked up again by name through the game settings.
			if( i < data.rewards.Count )
			{
				DailyReward reward = data.rewards[i];
				DayToVM_OrderedArray[i].boosterItem = GenericCollectionSigleton<MyGameSettings>.Instance.GetBoosterItem(reward.boosterItem);
				DayToVM_OrderedArray[i].bonusItem = GenericCollectionSigleton<MyGameSettings>.Instance.GetBonusItem(reward.bonusItem);
				DayToVM_OrderedArray[i].coins = reward.coins;
			}
		}
	}
}

[Serializable]
public class DailyRewardsData
{
	public List<DailyReward> rewards;
}

[Serializable]
public class DailyReward
{
	public string boosterItem;
	public string bonusItem;
	public int coins;

	public DailyReward(string boosterItem, string bonusItem, int coins)
	{
		this.boosterItem = boosterItem;
		this.bonusItem = bonusItem;
		this.coins = coins;
	}
}

[Serializable]
public class RewardChances
{
	public int coins;
	public ShopItemChance[] shopItemChances;

	/// <summary>
	/// A nonzero coins value always wins. Otherwise one unlocked booster or bonus item is chosen,
	/// weighted by the chance entry whose item has the same name. With weights 1 and 3 the total is
	/// 4, and a roll of 2.5 passes the first sum of 1 and stops at the second sum of 4, so the
	/// second item is picked.
	/// </summary>
	public bool GetReward(out BoosterItem boosterItem, out BonusItem bonusItem, out int coins)
	{
		boosterItem = null;
		bonusItem = null;
		coins = 0;

		if( this.coins != 0 )
		{
			coins = this.coins;
			return true;
		}

		List<ScriptableObject> availableItems = new List<ScriptableObject>();
		for( int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems.Length; i++)
		{
			if( GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i].bUnlocked.Value == false) continue;
			availableItems.Add( GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i] );
		}

		for( int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems.Length; i++)
		{
			if( GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[i].bUnlocked.Value == false) continue;
			availableItems.Add( GenericCollectionSigleton<MyGameSettings>.Instance.bonusItems[i] );
		}

		// Returns false when no item is unlocked.
		if( availableItems.Count == 0 ) return false;

		float totalChances = 0;
		List<ShopItemChance> mixedShopItemChances = new List<ShopItemChance>();
		for( int i = 0; i < availableItems.Count; i++ )
		{
			for( int j = 0; j < this.shopItemChances.Length; j++ )
			{
				// Items match by asset name, and only the first matching chance entry counts.
				if( availableItems[i].name == this.shopItemChances[j].shopItem.name )
				{
					mixedShopItemChances.Add( new ShopItemChance( availableItems[i], this.shopItemChances[j].chance) );
					totalChances += this.shopItemChances[j].chance;
					break;
				}
			} 
		}

		ScriptableObject shopItem = null;
		// Unity's float Random.Range can return either end. With a total of 0, the roll is 0 and
		// the first candidate is picked, since 0 <= 0.
		float val = UnityEngine.Random.Range( 0, totalChances );
		float s = 0;
		for( int i = 0; i < mixedShopItemChances.Count; i++)
		{
			s += mixedShopItemChances[i].chance;
			if( val <= s )
			{
				shopItem = mixedShopItemChances[i].shopItem;
				break;
			}
		}

		
		if( shopItem is BoosterItem )
		{
			boosterItem = shopItem as BoosterItem;
			return true;
		}
		else if( shopItem is BonusItem )
		{
			bonusItem = shopItem as BonusItem;
			return true;
		}

		// Reached when no unlocked item had a chance entry, so the candidate list is empty.
		return false;
	}
}

[Serializable]
public class ShopItemChance
{
	public ScriptableObject shopItem;
	public float chance;

	public ShopItemChance( ScriptableObject shopItem, float chance)
	{
		this.shopItem = shopItem;
		this.chance = chance;
	}
}
