/*
 * Builds single helper components on fresh objects and checks what each one does to its transform,
 * UI element, renderer, timer or bound property. Build keeps each object inactive while its fields
 * are set, so the component first runs with its settings in place; the host then advances frames
 * to let timers, tweens and layout updates act. Worked sizes, scales and colours in the assertions
 * follow from the inputs set in each setup.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using GameUI;
using Match3Framework;
using Spine.Unity;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A scene script holding the value that a toggle list edits.
public class ChoiceHolder : MonoBehaviour
{
    /// <summary>
    /// Starts at 1, so a bound toggle list first shows its second toggle on.
    /// </summary>
    public IntReactiveProperty choice = new IntReactiveProperty(1);
    /// <summary>
    /// Raised by name through ActionsCachePool, which adds one to the choice each call.
    /// </summary>
    public void Next() { choice.Value++; }
}

public class HelperTests : GameTest
{
    /// <summary>
    /// The RectTransform lets UI components work on the object, and keeping it inactive until setup
    /// is done defers the component's wake-up until its fields are set; a null parent leaves it at
    /// the root.
    /// </summary>
    static T Build<T>(string name, System.Action<T> setup, Transform parent = null) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        setup(c);
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void ToggleListAndMultiStateButtonFollowTheirStates()
    {
        var holder = new GameObject("Holder").AddComponent<ChoiceHolder>();
        var toggles = Enumerable.Range(0, 3).Select(i => new GameObject("Toggle" + i).AddComponent<Toggle>()).ToArray();
        // The list is bound by property name, so it reads and writes holder.choice both ways.
        Build<ToggleList>("ToggleList", l => { l.toggles = toggles; l.updateTarget = holder; l.updateProperty = "choice"; });
        Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.isOn));
        toggles[2].isOn = true;
        // Turning a toggle on writes its index into the bound property and turns the others off.
        Assert.Equal(2, holder.choice.Value);
        Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
        holder.choice.Value = 0;
        // Changing the property from code moves the toggles to match.
        Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.isOn));

        var clicked = new List<int>();
        var button = Build<MultiStateButton>("Multi", b =>
        {
            b.button = b.GetComponent<Button>();
            b.button.targetGraphic = b.image = b.gameObject.AddComponent<Image>();
            b.text = new GameObject("Label").AddComponent<Text>();
            for (int i = 0; i < 2; i++)
            {
                int n = i;
                var state = new MultiStateButton.MultiState { sprite = new Sprite { name = "S" + i }, color = i == 0 ? Color.green : Color.red, text = "T" + i, OnClick = new UnityEngine.Events.UnityEvent() };
                state.OnClick.AddListener(() => clicked.Add(n));
                b.states.Add(state);
            }
        });
        // SetState copies the chosen state's sprite, colour and text onto the button's image and
        // label.
        button.SetState(1);
        Assert.Equal(("S1", "T1", Color.red), (button.image.sprite.name, button.text.text, button.image.color));
        // With two states, switching from state 1 wraps round to state 0.
        button.SwitchState();
        Assert.Equal(("S0", "T0", Color.green), (button.image.sprite.name, button.text.text, button.image.color));
        // SetState(false) selects state 1, so the label reads "T1".
        button.SetState(false);
        Assert.Equal("T1", button.text.text);
        // Across these calls the states' OnClick events are recorded as 1 then 0.
        Assert.Equal(new[] { 1, 0 }, clicked);
    }

    [Fact]
    public void SpawnerPlacesColouredCopiesAndTimersRemoveAndHideObjects()
    {
        // The title screen starts the object factory (VM_Title preloads its prefabs).
        Assert.NotNull(LandeLor.Manager<LandeLor.GameObjectFactory>.Instance);
        var red = Resources.Load<ColorType>("Data/Colors/Red");
        var prefab = new GameObject("Spark");
        var toSprite = prefab.AddComponent<ColorTypeToSprite>();
        toSprite.spriteRenderer = prefab.AddComponent<SpriteRenderer>();
        // Maps the Red colour to a sprite named RedSpark, so a spawned copy shows which colour it
        // was given.
        toSprite.dependency = new[] { new ColorTypeSprite { colorType = red, sprite = new Sprite { name = "RedSpark" } } };
        prefab.AddComponent<DestroyOnTimer>().timeout = 0.2f;

        var holder = new GameObject("FXHolder");
        // The spawn is relative to the spawner: (2,3,0) plus (1,0,0) gives (3,3,0), and the copy
        // is placed under the spawner's parent holder.
        var fx = Build<GameObjectSpawner>("FX", s => s.spawns = new[] { new GameObjectSpawnerStruct { go = prefab, bRelative = true, position = new Vector3(1, 0, 0) } }, holder.transform);
        fx.transform.position = new Vector3(2, 3, 0);
        // The colour is passed on to the spawned copy's ColorTypeToSprite, which picks RedSpark.
        fx.SendMessage("SetColorType", red);
        fx.SendMessage("SpawnObjects");
        var spark = holder.transform.Cast<Transform>().Single(t => t.name == "Spark(Clone)");
        Assert.Equal(new Vector3(3, 3, 0), spark.position);
        Assert.Equal("RedSpark", spark.GetComponent<SpriteRenderer>().sprite.name);
        Host.Frames(6);
        Assert.True(spark.gameObject);
        Host.Frames(10);
        // The 0.2 second timeout falls between 6 and 16 frames, so the copy is destroyed by then.
        Assert.False(spark.gameObject);

        var hint = Build<DisableOnTimer>("Hint", d => d.timeout = 0.2f);
        Host.Frames(16);
        Assert.False(hint.gameObject.activeSelf);
        hint.gameObject.SetActive(true);
        Host.Frames(6);
        // Re-enabled, the object stays active six frames later, so the timer starts over on each
        // enable.
        Assert.True(hint.gameObject.activeSelf);
    }

    [Fact]
    public void TweenContainersShowInTurnAndHideInReverse()
    {
        var shown = new List<string>();
        var tweens = Enumerable.Range(0, 3).Select(i => Build<RectTransformTween>("Panel" + i, t =>
        {
            t.endValue = new Vector2(0, 100);
            t.duration = 0.1f;
            t.OnShow.AddListener(() => shown.Add("show" + i));
            t.OnHide.AddListener(() => shown.Add("hide" + i));
        })).ToList();
        // Each panel waits 0.1 s after the one before and tweens for 0.1 s, so after ten frames
        // only the first has shown.
        var rects = Build<RectTransformTweenConteiner>("Panels", c => c.rectTransformTweenElements = tweens.Select(t => new RectTransformTweenConteiner.RectTransformTweenElement { element = t, delay = 0.1f }).ToList());
        Host.Frames(1);
        rects.Show();
        Host.Frames(10);
        Assert.Equal(new[] { "show0" }, shown);
        Host.Frames(20);
        Assert.Equal(new[] { "show0", "show1", "show2" }, shown);
        // Showing moves each panel to endValue (0, 100).
        Assert.All(tweens, t => Assert.Equal(new Vector2(0, 100), ((RectTransform)t.transform).anchoredPosition));
        rects.Hide();
        Host.Frames(30);
        // Hiding runs the panels in reverse order and returns them to zero.
        Assert.Equal(new[] { "hide2", "hide1", "hide0" }, shown.Skip(3));
        Assert.All(tweens, t => Assert.Equal(Vector2.zero, ((RectTransform)t.transform).anchoredPosition));

        var end = new GameObject("End").transform;
        end.position = new Vector3(4, 0, 0);
        end.localScale = new Vector3(2, 2, 2);
        var mover = Build<TweenTransforms>("Mover", t => { t.startTransform = new GameObject("Start").transform; t.endTransform = end; t.duration = 0.2f; });
        Build<TransformsTweenerConteiner>("Movers", c => c.transformsTweenElements.Add(new TransformsTweenerConteiner.TransformsTweenElement { element = mover }));
        var value = Build<TweenValue>("Value", v => v.duration = 0.2f);
        Host.Frames(1);
        // The container is found by type because Build's result was not kept.
        Object.FindObjectOfType<TransformsTweenerConteiner>().Show();
        value.Begin(0f, 10f);
        Host.Frames(7);
        Assert.InRange(mover.transform.position.x, 1f, 3f);
        // Partway through the 0.2 s tweens, the mover's x is between its start at 0 and the end at
        // 4, and the value between 0 and 10.
        Assert.InRange(value.getValueResults(), 2.5f, 7.5f);
        Host.Frames(10);
        // When done, the mover matches the end transform's position and scale exactly and the
        // value reaches 10.
        Assert.Equal((end.position, end.localScale), (mover.transform.position, mover.transform.localScale));
        Assert.Equal(10f, value.getValueResults());
    }

    [Fact]
    public void LayoutHelpersFitScaleAndMoveTheirObjects()
    {
        var fit = Build<RectTransformConteiner>("Box", c =>
        {
            ((RectTransform)c.transform).sizeDelta = new Vector2(400, 200);
            c.target = new GameObject("Picture", typeof(RectTransform)).GetComponent<RectTransform>();
            c.target.SetParent(c.transform, false);
            c.target.offsetMin = new Vector2(-50, -50);
            c.target.offsetMax = new Vector2(50, 50);
            c.padding = 10;
        });
        var flat = Build<RectTransformConteiner>("FlatBox", c =>
        {
            ((RectTransform)c.transform).sizeDelta = new Vector2(400, 300);
            c.target = new GameObject("Strip", typeof(RectTransform)).GetComponent<RectTransform>();
            c.target.SetParent(c.transform, false);
            // A 100 by 20 strip in a 400 by 300 box is width bound: 400 wide and 400 / 5 = 80
            // high.
            c.target.offsetMin = new Vector2(-50, -10);
            c.target.offsetMax = new Vector2(50, 10);
        });
        // The grid's cell width becomes 25% of 400, or 100, and the height keeps the old 1:2
        // shape, giving 200.
        var grid = Build<GridLayoutCellSizeSetter>("Grid", g => { g.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300); g.GetComponent<GridLayoutGroup>().cellSize = new Vector2(50, 100); g.cellSizeWidthPercent = 0.25f; });
        // A height of 200 times 0.01 gives a scale of 2 on x and y.
        var scaled = Build<HeightToScale>("Scaled", h => { h.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 200); h.heightToScaleY = 0.01f; });
        // The target is 4 units from the origin pivot and the sprite is 2 high, so y is scaled by
        // 4 / 2 = 2.
        var beam = Build<ResizeWithPivots>("Beam", r => { r.originPivot = r.transform; r.targetPivot = new GameObject("Target").transform; r.targetPivot.position = new Vector3(0, 4, 0); r.spriteHeight = 2; });
        // The object ends exactly at `to` once its 0.2 s move has run.
        var walker = Build<LocalMovement>("Walker", m => { m.to = new Vector3(3, 0, 0); m.duration = 0.2f; });
        Host.Frames(20);

        Assert.Equal(new Vector2(180, 180), fit.target.sizeDelta);
        Assert.Equal(new Vector2(400, 80), flat.target.sizeDelta);
        Assert.Equal(new Vector2(100, 200), grid.GetComponent<GridLayoutGroup>().cellSize);
        Assert.Equal(new Vector3(2, 2, 0), scaled.transform.localScale);
        Assert.Equal(2f, beam.transform.localScale.y, 3);
        Assert.Equal(new Vector3(3, 0, 0), walker.transform.localPosition);
    }

    [Fact]
    public void UIHelpersSetSizesPivotsAnchorsSortingAndColours()
    {
        var hit = Build<GraphiclessButton>("Hit", b => { b.bOverrideRectTransform = true; b.customSize = new Vector2(120, 40); });
        // The sprite's pivot (16, 48) in a 64 by 64 rect becomes the normalized pivot (0.25,
        // 0.75).
        var icon = Build<SetImagePivotToSpritePivot>("Icon", i => i.GetComponent<Image>().sprite = new Sprite { rect = new Rect(0, 0, 64, 64), pivot = new Vector2(16, 48) });
        var blank = Build<SetImagePivotToSpritePivot>("Blank", i => { });
        // This sprite is set after the component is enabled, yet by the next frame the pivot
        // follows it to (0.75, 0.25).
        blank.GetComponent<Image>().sprite = new Sprite { rect = new Rect(0, 0, 64, 64), pivot = new Vector2(48, 16) };
        var frame = new GameObject("Frame", typeof(RectTransform)).GetComponent<RectTransform>();
        frame.sizeDelta = new Vector2(200, 100);
        var panel = Build<AnchorsSetter>("Panel", a =>
        {
            var t = (RectTransform)a.transform;
            t.anchorMin = t.anchorMax = Vector2.zero;
            t.offsetMin = new Vector2(50, 25);
            t.offsetMax = new Vector2(150, 75);
        }, frame);
        panel.SendMessage("SetAnchorsFromPosition");
        var popup = Build<CanvasSortingOverride>("Popup", c => { c.sortingLayer = 3; c.sortingOrder = 7; });
        var world = Build<UIInjectMainCamera>("WorldCanvas", c => { });
        var bar = Build<SliderGradient>("Bar", g =>
        {
            g.slider = g.GetComponent<Slider>();
            g.foreground = new GameObject("Fill").AddComponent<Image>();
            // The gradient runs from red at 0 to blue at 1, so a slider value of 0.25 gives (0.75,
            // 0, 0.25).
            JsonUtility.FromJsonOverwrite("{\"m_ColorKeys\":[{\"color\":{\"r\":1,\"a\":1},\"time\":0},{\"color\":{\"b\":1,\"a\":1},\"time\":1}]}", g.gradient);
            // The gradient is applied from the slider's change event, so the value set below
            // triggers it.
            g.slider.onValueChanged.AddListener(v => g.OnChanged());
        });
        bar.slider.value = 0.25f;
        var colors = new[] { Color.red, Color.green, new Color(0f, 0f, 1f), Color.white };
        // The four corner colours are written into the image material's four corner properties.
        var backdrop = Build<GradientShaderController>("Backdrop", g => { g.colorTopLeft = colors[0]; g.colorTopRight = colors[1]; g.colorBottomLeft = colors[2]; g.colorBottomRight = colors[3]; });
        Host.Frames(1);

        Assert.Equal(new Vector2(120, 40), ((RectTransform)hit.transform).sizeDelta);
        Assert.Equal(new Vector2(0.25f, 0.75f), ((RectTransform)icon.transform).pivot);
        Assert.Equal(new Vector2(0.75f, 0.25f), ((RectTransform)blank.transform).pivot);
        var rect = (RectTransform)panel.transform;
        Assert.Equal((new Vector2(0.25f, 0.25f), new Vector2(0.75f, 0.75f), Vector2.zero, Vector2.zero), (rect.anchorMin, rect.anchorMax, rect.offsetMin, rect.offsetMax));
        var canvas = popup.GetComponent<Canvas>();
        Assert.Equal((true, 3, 7), (canvas.overrideSorting, canvas.sortingLayerID, canvas.sortingOrder));
        Assert.Equal((Camera.main, 1f), (world.GetComponent<Canvas>().worldCamera, world.GetComponent<Canvas>().planeDistance));
        Assert.Equal(new Color(0.75f, 0f, 0.25f, 1f), bar.foreground.color);
        var material = backdrop.GetComponent<Image>().material;
        Assert.Equal(colors, new[] { "_ColorTopLeft", "_ColorTopRight", "_ColorBottomLeft", "_ColorBottomRight" }.Select(material.GetColor).ToArray());
    }

    [Fact]
    public void ObjectHelpersDestroyRestoreAndToggleTheirObjects()
    {
        Assert.NotNull(LandeLor.Manager<LandeLor.GameObjectFactory>.Instance);
        var popup = new GameObject("Popup");
        // UIDestroy destroys the object it is given, here the popup, and leaves itself in place.
        var close = Build<UIDestroy>("Close", u => u.gameObject = popup);
        var card = new GameObject("Card");
        // DestroyParent removes its parent, which takes this child with it.
        var closeCard = Build<DestroyParent>("CloseCard", d => { }, card.transform);
        close.Destroy();
        closeCard.DestroyParentGameObject();
        Host.Frames(1);
        Assert.Equal((false, true, false, false), ((bool)popup, (bool)close, (bool)card, (bool)closeCard));

        var token = Build<RestoreTransform>("Token", r =>
        {
            // The position and colour set here, while the object is inactive, are what the restore
            // helpers return to.
            r.transform.localPosition = new Vector3(1, 2, 0);
            r.gameObject.AddComponent<SpriteRenderer>().color = Color.red;
            r.gameObject.AddComponent<RestoreSpriteRenderer>();
        });
        token.transform.localPosition = new Vector3(5, 5, 0);
        token.transform.localScale = new Vector3(2, 2, 2);
        token.transform.localRotation = Quaternion.Euler(0, 0, 45);
        token.GetComponent<SpriteRenderer>().color = Color.green;
        // Disabling puts back the recorded position, unit scale, no rotation and the red colour.
        token.gameObject.SetActive(false);
        Assert.Equal((new Vector3(1, 2, 0), Vector3.one, Quaternion.identity, Color.red),
            (token.transform.localPosition, token.transform.localScale, token.transform.localRotation, token.GetComponent<SpriteRenderer>().color));

        // A player ignores the key; in the editor it flips the object.
        var debug = new GameObject("Debug");
        Build<ToggleOnKeyPress>("DebugKey", t => { t.go = debug; t.key = KeyCode.Space; });
        // Outside the editor the key is ignored, so the object stays active.
        Host.Key(KeyCode.Space);
        Host.Frames(1);
        Assert.True(debug.activeSelf);
        Application.isEditor = true;
        // isEditor is reset in finally so later code does not run as if in the editor.
        try { Host.Key(KeyCode.Space); } finally { Application.isEditor = false; }
        Assert.False(debug.activeSelf);
    }

    [Fact]
    public void WorldHelpersFitShiftAndSpinTheirSprites()
    {
        // The title's camera: size 5 on 720 x 1280 shows 5.625 x 10 units around (0, 0).
        var background = Build<FitSpriteInCamera>("Background", f => f.GetComponent<SpriteRenderer>().sprite = new Sprite { rect = new Rect(0, 0, 200, 100) });
        Transform Sprite(string name, Transform parent, Vector3 position, string tag = "Untagged")
        {
            var go = new GameObject(name) { tag = tag };
            go.AddComponent<SpriteRenderer>();
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            return go.transform;
        }
        Transform far = null, near = null;
        var parallax = Build<ZBasedParallax>("Parallax", p =>
        {
            p.origin = new GameObject("Origin").transform;
            p.zMovement = 0.5f;
            far = Sprite("Far", p.transform, new Vector3(1, 0, 10));
            near = Sprite("Near", new GameObject("Layer").transform, new Vector3(2, 0, 5));
            // Near sits under an extra Layer object, so the parallax reaches deeper descendants.
            near.parent.SetParent(p.transform, false);
        });
        Transform moon = null, sky = null;
        Build<AddRandomRotationByTag>("Planets", a =>
        {
            a.tags = new List<string> { "Planet" };
            a.rotationTime = new RangedFloat { minValue = 2f, maxValue = 2f };
            moon = Sprite("Moon", a.transform, Vector3.zero, "Planet");
            sky = Sprite("Sky", a.transform, Vector3.zero);
        });
        // Moving the origin 2 on x shifts the far sprite at z 10 by 1 and the near one at z 5 by
        // 1.5.
        parallax.origin.localPosition = new Vector3(2, 0, 0);
        Host.Frames(30);

        Assert.Equal((new Vector3(2.8125f, 10f, 0f), Vector3.zero), (background.transform.localScale, background.transform.position));
        Assert.Equal((2f, 3.5f), (far.position.x, near.position.x));
        // A quarter of the two-second turn, either way.
        Assert.Equal(90f, Mathf.Abs(moon.localRotation.eulerAngles.z - 180f), 1);
        // The untagged Sky does not turn; only objects tagged Planet do.
        Assert.Equal(Quaternion.identity, sky.localRotation);
    }

    [Fact]
    public void AnimatorStatesPlayTheirSpineAnimationAndTheGraphicIsFitted()
    {
        var male = Resources.Load<GameCharacter>("Data/Characters/GameCharacter_Male");
        var cheer = ScriptableObject.CreateInstance<AnimationStateMecanimState>();
        // The cheer state's behaviour plays the male character's happy animation from the in-game
        // pack.
        cheer.animation = male.GetAnimationReferenceAsset(Resources.Load<SkeletonAnimationPackType>("Data/Characters/Pack_InGame"), Resources.Load<SkeletonAnimationEmotionType>("Data/Characters/Emotion_Happy"));
        var controller = new RuntimeAnimatorController { parameters = new[] { new AnimatorControllerParameter { name = "Cheer" } }, defaultState = "Idle" };
        controller.states.Add(new AnimatorState { name = "Idle", length = 0f });
        controller.states.Add(new AnimatorState { name = "Cheer", parameter = "Cheer", speed = 2f, loop = true, behaviours = { cheer } });
        var hero = Build<SkeletonGraphic>("Hero", g =>
        {
            g.skeletonDataAsset = male.SkeletonDataAsset;
            g.gameObject.AddComponent<Animator>().runtimeAnimatorController = controller;
            g.gameObject.AddComponent<RestartAnimatorOnEnable>();
            g.gameObject.AddComponent<SkeletonGraphicFitter>().offsetY = 10f;
            g.transform.localScale = new Vector3(1f, 0.5f, 1f);
        });
        var animator = hero.GetComponent<Animator>();
        animator.SetTrigger(Animator.StringToHash("Cheer"));
        var track = hero.AnimationState.GetCurrent(0);
        // The triggered state's loop flag and speed of 2 are carried onto the Spine track.
        Assert.Equal(("male_happy", true, 2f), (track.Animation.Name, track.Loop, track.TimeScale));
        hero.gameObject.SetActive(false);
        hero.gameObject.SetActive(true);
        // RestartAnimatorOnEnable returns the animator to its default Idle state after a disable
        // and enable.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

        // The fitter hides the graphic until the new skeleton's mesh (500 high, at half scale) is built.
        Host.Frames(1);
        hero.skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
        hero.skeletonDataAsset.width = hero.skeletonDataAsset.height = 500f;
        hero.Initialize(true);
        hero.GetComponent<SkeletonGraphicFitter>().OnChangeSkeleton();
        // The fitter parks the graphic at (99999, 99999) while the new skeleton's mesh is pending.
        Assert.Equal(new Vector2(99999, 99999), hero.rectTransform.anchoredPosition);
        Host.Frames(2);
        // Half of the 500-unit height is 250, and the offset of 10 adds to it, giving y = -260.
        Assert.Equal(new Vector2(0, -260), hero.rectTransform.anchoredPosition);
    }

    // The pool of action caches works before any instance is made, and after one is.
    [Fact]
    public void ActionsCachePoolInvokesBeforeAndAfterAnInstanceIsMade()
    {
        var holder = new GameObject("Holder").AddComponent<ChoiceHolder>();
        // Static calls work with no instance made yet.
        ActionsCachePool.Invoke(holder, "Next");
        new ActionsCachePool();
        ActionsCachePool.Invoke(holder, "Next");
        ActionsCachePool.Clear();
        // Two calls raise the choice from 1 to 3, one before and one after an instance exists.
        Assert.Equal(3, holder.choice.Value);
    }
}
