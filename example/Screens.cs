/*
 * Builds the title, chapter map and shop scenes as code, registering each builder under its scene
 * path. Each screen is made of children that carry a ContextProvider holding a view model loaded
 * from Resources, and the helpers at the end attach reactive views that name the view-model
 * members by string. Bind sends scene objects back into view-model properties, Panel creates
 * hidden panels, and Template creates the element a ReactiveArray copies. The level and editor
 * scenes reuse Child, Camera and the same ContextProvider approach.
 */
using LandeLor.ReactiveUI;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // The screens around the levels: title, chapter map and the additive shop scene, each a
    // canvas of ContextProviders with the views that bind their ViewModels' buttons and values.
    public static partial class Scenes
    {
        /// <summary>
        /// Resources path prefix joined to every view-model name below, such as
        /// "Data/ViewModel/VM_Title".
        /// </summary>
        const string VM = "Data/ViewModel/";

        static void RegisterScreens()
        {
            // As with the level scene, each lambda ignores the scene argument and builds a fresh
            // set of objects.
            SceneManager.Register(Title, s => BuildTitle());
            SceneManager.Register(Map, s => BuildMap());
            SceneManager.Register(Shop, s => BuildShop());
        }

        static void BuildTitle()
        {
            Camera();
            var canvas = Canvas("MainCanvas");
            // The Title subtree binds against VM_Title, and the next lines publish its Container
            // object into the "container" property.
            var title = Provider(canvas, "Title", VM + "VM_Title");
            var container = Child(title, "Container");
            Bind(title, "container", container);
            Child(title, "LoadingBar").AddComponent<ReactiveSlider>().normalizedValue = "loadingNormalizedValue";
            Button(container, "PlayButton", "onPlay");
            Child(container, "PlayLabel").AddComponent<LocalizedText>().localizedKey = "TITLE_PLAY";
            new GameObject("DeviceLanguagePreloader").AddComponent<DeviceLanguagePreloader>();
            Audio(canvas);
            // The title and map pass false to Widgets, while the level scene passes true.
            Widgets(canvas, false);
        }

        static void BuildMap()
        {
            Camera();
            var canvas = Canvas("MainCanvas");
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();

            // Each chapter map shows its episode; loaded on its own it shows the first.
            var episode = VM_Episode.current ?? VM_Episode.List[0];
            var map = Child(canvas, "Episode");
            map.AddComponent<ContextProvider>().context = episode;
            var scroll = Child(map, "ScrollRect");
            scroll.AddComponent<ScrollRect>();
            Bind(map, "scrollRect", scroll);
            var content = Child(scroll, "Content");
            Bind(map, "content", content);
            ((RectTransform)Child(content, "Path").transform).sizeDelta = new Vector2(200f * episode.numLevels, 100f);
            for (int i = 1; i <= episode.numLevels; i++)
            {
                // Each level button is validated against isLocked with the inverse flag set.
                var level = Button(content, "Level" + i, "onButton", "isLocked", true);
                // Level i is centred in its 200-wide slot: level 1 at 100, level 2 at 300.
                level.transform.localPosition = new Vector3(200f * i - 100f, 0f, 0f);
                // This ContextProvider is given no context here, unlike the map's own.
                level.AddComponent<ContextProvider>();
                level.AddComponent<LevelButtonController>();
                Number(level, "Number", "globalNum");
                Number(level, "Rating", "rating");
            }
            Button(map, "NextChapter", "onNextEpisode", "bNextEpisodeAvailable");
            Button(map, "PrevChapter", "onPrevEpisode", "bPrevEpisodeAvailable");

            var hud = Provider(canvas, "MapHUD", VM + "VM_MapHUD");
            Button(hud, "VideoButton", "onVideo", "bVideoAdsAvailable");
            Button(hud, "LanguageButton", "onLanguage");
            Button(hud, "RateButton", "onRateApp");
            Button(hud, "SupportButton", "onSupport");
            Bind(hud, "mask", Panel(hud, "Mask"));

            var playLevel = Panel(hud, "PlayLevelPanel");
            Bind(hud, "playLevelPanel", playLevel);
            // The panel has its own provider, so its children bind to VM_PlayLevel rather than to
            // the HUD's VM_MapHUD.
            playLevel.AddComponent<ContextProvider>().context = Resources.Load<ViewModel>(VM + "VM_PlayLevel");
            Number(playLevel, "LevelNum", "levelNum");
            var targets = Child(playLevel, "Targets");
            targets.AddComponent<ReactiveArray>().dataArray = "levelTargetVMs";
            // Each copy made from the Target template shows its own item's amount.
            Number(Template(targets, "Target"), "Amount", "amount");
            var boosters = Child(playLevel, "Boosters");
            boosters.AddComponent<ReactiveArray>().dataArray = "boosterVMs";
            var booster = Button(Template(boosters, "BoosterSlot"), "Booster", "select", "unlocked");
            Number(booster, "Amount", "amount");
            Button(playLevel, "PlayLevel", "onPlayLevel");
            // Closing the panel happens through a listener added in code, on top of the button's
            // view-model event.
            Close(Button(playLevel, "ClosePlayLevel", "onClosePanel"), playLevel);

            var livesPanel = Panel(hud, "LivesPanel");
            Bind(hud, "livesPanel", livesPanel);
            livesPanel.AddComponent<ContextProvider>().context = Resources.Load<ViewModel>(VM + "VM_PlayerLives");
            Button(livesPanel, "RefillLives", "onRefillLives", "bCanBuy");
            Number(livesPanel, "RefillPrice", "refillLivesPrice");
            // This close button is a plain Button with no view-model event, so closing depends
            // only on the listener.
            Close(Child(livesPanel, "CloseLives").AddComponent<Button>().gameObject, livesPanel);

            var lives = Provider(canvas, "Lives", VM + "VM_PlayerLives");
            Number(lives, "NumLives", "numLives");
            Label(lives, "TimeTillNextLife", "timeTillNextLife");
            Button(lives, "LivesButton", "onNumLives");
            var coins = Provider(canvas, "Coins", VM + "VM_PlayerCoins");
            // The coin count is a child of the coins button.
            Number(Button(coins, "CoinsButton", "onNumCoins"), "NumCoins", "numCoins");
            Audio(canvas);

            var characters = Panel(canvas, "CharacterPanel");
            Open(Child(canvas, "CharacterButton").AddComponent<Button>().gameObject, characters);
            characters.AddComponent<ContextProvider>().context = Resources.Load<ViewModel>(VM + "VM_CharacterSelection");
            Button(characters, "PrevCharacter", "previous");
            Button(characters, "NextCharacter", "next");
            Button(characters, "UpgradeCharacter", "upgrade", "canUpgrade");
            Label(characters, "CharacterName", "characterName");
            Number(characters, "CharacterLevel", "level");
            Number(characters, "UpgradeCost", "cost");
            Close(Child(characters, "CloseCharacters").AddComponent<Button>().gameObject, characters);

            var cheats = Provider(canvas, "Cheats", VM + "VM_GameCheats");
            foreach (var c in new[] { "onClearSaveData", "unlockAllEpisodes", "unlockNextLevel", "unlockEpisode", "getBoosters", "getBonuses", "getCoins", "getLives", "decreaseLives", "onStartCleanWithLevel" })
                Button(cheats, "Cheat_" + c, c);
            Child(cheats, "StartLevel").AddComponent<ReactiveInputFieldInt>().intValue = "startLevel";
            Widgets(canvas, false);
            Tutorials.AddTo(Map);
        }

        static void BuildShop()
        {
            // The shop builds no camera and no event system; its untagged ShopCanvas is the only
            // root.
            var shop = Provider(Canvas("ShopCanvas"), "Shop", VM + "Shop/VM_Shop");

            var coinsShop = Panel(shop, "CoinsShop");
            Bind(shop, "coinsShop", coinsShop);
            foreach (var pack in new[] { "Small", "Medium", "Large" })
            {
                // Each coin pack has its own view-model asset, for example
                // Shop/VM_ShopItem_Coins_Small.
                var item = Provider(coinsShop, "Coins" + pack, VM + "Shop/VM_ShopItem_Coins_" + pack);
                Button(item, "BuyCoins" + pack, "onBuy");
                Number(item, "Coins", "coins");
                Label(item, "Price", "realPrice");
            }
            Button(coinsShop, "CloseCoinsShop", "onHideGUI");

            var itemShop = Panel(shop, "ItemShop");
            Bind(shop, "itemShop", itemShop);
            // These labels take the same names as the properties they show.
            foreach (var v in new[] { "itemName", "itemDescription", "itemAmount" }) Label(itemShop, v, v);
            Number(itemShop, "itemCost", "itemCost");
            Button(itemShop, "BuyItem", "onBuyItem");
            Button(itemShop, "CloseItemShop", "onHideGUI");

            var collected = Panel(shop, "CollectedCoinsPanel");
            Bind(shop, "collectedCoinsPanel", collected);
            Number(collected, "CollectedCoins", "collectedCoins");
            Button(collected, "ContinueCoins", "onContinue");

            var reward = Panel(shop, "RewardBoosterPanel");
            Bind(shop, "rewardBoosterPanel", reward);
            foreach (var r in new[] { "bonuses", "stars", "charboosts", "ufos", "torpedos", "coins" })
            {
                var go = Child(reward, r);
                // The coins object is published as "coinsGo" and the others under their own names;
                // each label shows a property such as "starsAmountString".
                Bind(shop, r == "coins" ? "coinsGo" : r, go);
                Label(go, r + "Amount", r + "AmountString");
            }
            Button(reward, "ContinueReward", "onContinue");

            var hero = Panel(shop, "RewardHeroPanel");
            Bind(shop, "rewardHeroPanel", hero);
            Button(hero, "ContinueHero", "onContinue");

            var daily = Panel(shop, "DailyBonusPanel");
            Bind(shop, "dailyBonusPanel", daily);
            var shopVM = Resources.Load<VM_Shop>(VM + "Shop/VM_Shop");
            for (int d = 1; d <= 7; d++)
            {
                var day = Child(daily, "Day" + d);
                // DayToVM is indexed by day number, from 1 to 7.
                day.AddComponent<ContextProvider>().context = shopVM.DayToVM[d];
                // "Today" is a plain GameObject without a RectTransform, and the ReactiveSetActive
                // below shows it only while the day's bCurrent is true.
                var current = new GameObject("Today");
                current.transform.SetParent(day.transform, false);
                var mark = day.AddComponent<ReactiveSetActive>();
                mark.booleanValue = "bCurrent";
                mark.objects = new[] { current };
            }
            Button(daily, "CollectDailyBonus", "onCollectDailyBonus");

            var rateUs = Panel(shop, "RateUsPanel");
            Bind(shop, "rateUsPanel", rateUs);
            Button(rateUs, "RateUsConfirm", "onRateUsConfirm");
            Button(rateUs, "RateUsCancel", "onRateUsCancel");
        }

        static void Audio(GameObject canvas)
        {
            var audio = Provider(canvas, "AudioSettings", "ViewModels/VM_AudioManager");
            Button(audio, "SoundButton", "toggleAudio");
            Button(audio, "MusicButton", "toggleMusic");
        }

        static GameObject Provider(GameObject parent, string name, string viewModel)
        {
            var go = Child(parent, name);
            // The loaded view model becomes the context of this child and of the views beneath it.
            go.AddComponent<ContextProvider>().context = Resources.Load<ViewModel>(viewModel);
            return go;
        }

        // A hidden panel (its views bind when it is first shown).
        static GameObject Panel(GameObject parent, string name)
        {
            var go = Child(parent, name);
            // The panel starts inactive, so its views stay unbound until something activates it.
            go.SetActive(false);
            return go;
        }

        // The first child of a ReactiveArray: the element that is copied for each item.
        static GameObject Template(GameObject array, string name)
        {
            var go = Child(array, name);
            // The template's ContextProvider is given no context here.
            go.AddComponent<ContextProvider>();
            return go;
        }

        // Publishes a GameObject of the scene to a GameObjectReactiveProperty of the context.
        static void Bind(GameObject view, string property, GameObject obj)
        {
            var bind = view.AddComponent<ReactiveGameObject>();
            // go names the view-model property, and obj is the scene object that is published to
            // it.
            bind.go = property;
            bind.obj = obj;
        }

        static GameObject Button(GameObject parent, string name, string onClick, string validation = null, bool inverse = false)
        {
            var button = Child(parent, name).AddComponent<ReactiveButtonEvent>();
            button.onClick = onClick;
            // Without a validation name, bValidationVar is left null.
            button.bValidationVar = validation;
            button.bInverseValidation = inverse;
            return button.gameObject;
        }

        static void Label(GameObject parent, string name, string value)
        {
            var go = Child(parent, name);
            go.AddComponent<ReactiveText>().text = value;
        }

        static void Number(GameObject parent, string name, string value)
        {
            // The value is shown as an integer text field.
            Child(parent, name).AddComponent<ReactiveTextfieldInt>().intValue = value;
        }

        // Buttons of the scene that show or hide a panel themselves (their onClick in the scene).
        static void Open(GameObject button, GameObject panel) { button.GetComponent<Button>().onClick.AddListener(() => panel.SetActive(true)); }
        /// <summary>
        /// Open and Close find a Button component on the object they are given and add their
        /// listener to its onClick.
        /// </summary>
        static void Close(GameObject button, GameObject panel) { button.GetComponent<Button>().onClick.AddListener(() => panel.SetActive(false)); }
    }
}
