using System.Collections.Generic;
using System.Linq;
using Example;
using GameUI;
using Match3Framework;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// A scene script holding the value that a toggle list edits.
public class ChoiceHolder : MonoBehaviour
{
    public IntReactiveProperty choice = new IntReactiveProperty(1);
}

public class HelperTests : GameTest
{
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
        Build<ToggleList>("ToggleList", l => { l.toggles = toggles; l.updateTarget = holder; l.updateProperty = "choice"; });
        Assert.Equal(new[] { false, true, false }, toggles.Select(t => t.isOn));
        toggles[2].isOn = true;
        Assert.Equal(2, holder.choice.Value);
        Assert.Equal(new[] { false, false, true }, toggles.Select(t => t.isOn));
        holder.choice.Value = 0;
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
        button.SetState(1);
        Assert.Equal(("S1", "T1", Color.red), (button.image.sprite.name, button.text.text, button.image.color));
        button.SwitchState();
        Assert.Equal(("S0", "T0", Color.green), (button.image.sprite.name, button.text.text, button.image.color));
        button.SetState(false);
        Assert.Equal("T1", button.text.text);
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
        toSprite.dependency = new[] { new ColorTypeSprite { colorType = red, sprite = new Sprite { name = "RedSpark" } } };
        prefab.AddComponent<DestroyOnTimer>().timeout = 0.2f;

        var holder = new GameObject("FXHolder");
        var fx = Build<GameObjectSpawner>("FX", s => s.spawns = new[] { new GameObjectSpawnerStruct { go = prefab, bRelative = true, position = new Vector3(1, 0, 0) } }, holder.transform);
        fx.transform.position = new Vector3(2, 3, 0);
        fx.SendMessage("SetColorType", red);
        fx.SendMessage("SpawnObjects");
        var spark = holder.transform.Cast<Transform>().Single(t => t.name == "Spark(Clone)");
        Assert.Equal(new Vector3(3, 3, 0), spark.position);
        Assert.Equal("RedSpark", spark.GetComponent<SpriteRenderer>().sprite.name);
        Host.Frames(6);
        Assert.True(spark.gameObject);
        Host.Frames(10);
        Assert.False(spark.gameObject);

        var hint = Build<DisableOnTimer>("Hint", d => d.timeout = 0.2f);
        Host.Frames(16);
        Assert.False(hint.gameObject.activeSelf);
        hint.gameObject.SetActive(true);
        Host.Frames(6);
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
        var rects = Build<RectTransformTweenConteiner>("Panels", c => c.rectTransformTweenElements = tweens.Select(t => new RectTransformTweenConteiner.RectTransformTweenElement { element = t, delay = 0.1f }).ToList());
        Host.Frames(1);
        rects.Show();
        Host.Frames(10);
        Assert.Equal(new[] { "show0" }, shown);
        Host.Frames(20);
        Assert.Equal(new[] { "show0", "show1", "show2" }, shown);
        Assert.All(tweens, t => Assert.Equal(new Vector2(0, 100), ((RectTransform)t.transform).anchoredPosition));
        rects.Hide();
        Host.Frames(30);
        Assert.Equal(new[] { "hide2", "hide1", "hide0" }, shown.Skip(3));
        Assert.All(tweens, t => Assert.Equal(Vector2.zero, ((RectTransform)t.transform).anchoredPosition));

        var end = new GameObject("End").transform;
        end.position = new Vector3(4, 0, 0);
        end.localScale = new Vector3(2, 2, 2);
        var mover = Build<TweenTransforms>("Mover", t => { t.startTransform = new GameObject("Start").transform; t.endTransform = end; t.duration = 0.2f; });
        Build<TransformsTweenerConteiner>("Movers", c => c.transformsTweenElements.Add(new TransformsTweenerConteiner.TransformsTweenElement { element = mover }));
        var value = Build<TweenValue>("Value", v => v.duration = 0.2f);
        Host.Frames(1);
        Object.FindObjectOfType<TransformsTweenerConteiner>().Show();
        value.Begin(0f, 10f);
        Host.Frames(7);
        Assert.InRange(mover.transform.position.x, 1f, 3f);
        Assert.InRange(value.getValueResults(), 2.5f, 7.5f);
        Host.Frames(10);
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
        var grid = Build<GridLayoutCellSizeSetter>("Grid", g => { g.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300); g.GetComponent<GridLayoutGroup>().cellSize = new Vector2(50, 100); g.cellSizeWidthPercent = 0.25f; });
        var scaled = Build<HeightToScale>("Scaled", h => { h.GetComponent<RectTransform>().sizeDelta = new Vector2(50, 200); h.heightToScaleY = 0.01f; });
        var beam = Build<ResizeWithPivots>("Beam", r => { r.originPivot = r.transform; r.targetPivot = new GameObject("Target").transform; r.targetPivot.position = new Vector3(0, 4, 0); r.spriteHeight = 2; });
        var walker = Build<LocalMovement>("Walker", m => { m.to = new Vector3(3, 0, 0); m.duration = 0.2f; });
        Host.Frames(20);

        Assert.Equal(new Vector2(180, 180), fit.target.sizeDelta);
        Assert.Equal(new Vector2(100, 200), grid.GetComponent<GridLayoutGroup>().cellSize);
        Assert.Equal(new Vector3(2, 2, 0), scaled.transform.localScale);
        Assert.Equal(2f, beam.transform.localScale.y, 3);
        Assert.Equal(new Vector3(3, 0, 0), walker.transform.localPosition);
    }
}
