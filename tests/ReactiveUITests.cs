/*
 * Tests of the reactive UI views. Each test builds a canvas panel of views in code and binds each
 * view to a view model field by name. It then hands the view model to a ContextProvider on the
 * panel, activates the panel and runs Host.Frames before checking. Checks go both ways: a change
 * to a reactive property must show at once in the Unity control, and for two-way controls a change
 * made on the control must reach the property. Views stay inactive until their field names and the
 * context are set, so setup is complete before they can bind.
 */
using Example;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ReactiveUITests : GameTest
{
    [Fact]
    public void TextFollowsTheViewModelValue()
    {
        // The view model holds level_1 before any view exists, so the first check covers the value
        // read when binding, and the later change to level_2 covers the subscription.
        var vm = ScriptableObject.CreateInstance<VM_FileSelection>();
        vm.filename.Value = "level_1";
        var panel = new GameObject("Panel");
        panel.AddComponent<Canvas>();
        var label = new GameObject("Label");
        label.transform.SetParent(panel.transform);
        // The label is deactivated while its field name and the panel's context are set, and
        // activated only after both, so it binds with the context already in place.
        label.SetActive(false);
        // text holds the name of the view model field to show, not the shown text; the Text read
        // below is the Unity component on the same object.
        label.AddComponent<ReactiveText>().text = "filename";
        panel.AddComponent<ContextProvider>().context = vm;
        label.SetActive(true);
        Host.Frames(2);
        Assert.Equal("level_1", label.GetComponent<Text>().text);

        // No frames run between this change and the check, so the Text must follow the property
        // within the same call.
        vm.filename.Value = "level_2";
        Assert.Equal("level_2", label.GetComponent<Text>().text);
    }
}

/// <summary>
/// A view model with one reactive property of each kind the views bind to, whose starting values
/// the tests check against: volume 0.5, on true, label "a", count 2, and an empty array of child
/// view models.
/// </summary>
public class VM_Panel : ViewModel
{
    public UniRx.FloatReactiveProperty volume = new UniRx.FloatReactiveProperty(0.5f);
    public UniRx.BoolReactiveProperty on = new UniRx.BoolReactiveProperty(true);
    public UniRx.StringReactiveProperty label = new UniRx.StringReactiveProperty("a");
    public UniRx.IntReactiveProperty count = new UniRx.IntReactiveProperty(2);
    public UniRx.ReactiveProperty<ViewModel[]> items = new UniRx.ReactiveProperty<ViewModel[]>();
    /// <summary>
    /// Counts calls of OnPresent, so a test can check that activating the panel presented this
    /// model exactly once.
    /// </summary>
    public int presents;

    /// <summary>
    /// The base call comes first so its behaviour is kept, then the count goes up.
    /// </summary>
    public override void OnPresent() { base.OnPresent(); presents++; }
}

public class ReactiveBindingTests : GameTest
{
    /// <summary>
    /// Adds a child named name under panel, with a RectTransform and a component T, and returns the
    /// component so the caller can set which view model field it binds to.
    /// </summary>
    static T View<T>(GameObject panel, string name) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(panel.transform);
        return go.AddComponent<T>();
    }

    // A canvas panel, inactive until its views are set up and its context is given.
    static GameObject Panel()
    {
        var panel = new GameObject("Panel");
        panel.AddComponent<Canvas>();
        panel.SetActive(false);
        return panel;
    }

    [Fact]
    public void ViewsShowTheirFieldsAndTwoWayControlsWriteBack()
    {
        // The slider and the canvas group both read volume, and the input field and the text field
        // both read count, so one property change is checked through two views.
        var vm = ScriptableObject.CreateInstance<VM_Panel>();
        var panel = Panel();
        View<ReactiveSlider>(panel, "Slider").normalizedValue = "volume";
        View<ReactiveToggle>(panel, "Toggle").bToggleVar = "on";
        View<ReactiveInputFieldString>(panel, "Name").stringValue = "label";
        View<ReactiveInputFieldInt>(panel, "Count").intValue = "count";
        View<ReactiveTextfieldInt>(panel, "CountText").intValue = "count";
        View<ReactiveCanvasGroup>(panel, "Fade").alpha = "volume";
        var shown = new GameObject("Shown");
        var setActive = View<ReactiveSetActive>(panel, "SetActive");
        setActive.booleanValue = "on";
        setActive.objects = new[] { shown };
        panel.AddComponent<ContextProvider>().context = vm;
        // Activating the panel after the context is given starts the binding; presents must then
        // be exactly 1.
        panel.SetActive(true);
        Host.Frames(2);
        Assert.Equal(1, vm.presents);
        Assert.Equal(0.5f, panel.GetComponentInChildren<Slider>().normalizedValue);
        Assert.True(panel.GetComponentInChildren<Toggle>().isOn);
        // The int count of 2 is shown as the string "2".
        Assert.Equal("2", GameObject.Find("CountText").GetComponent<Text>().text);
        Assert.Equal(0.5f, panel.GetComponentInChildren<CanvasGroup>().alpha);

        // Changed with no frames run, so the slider and the Count input field must follow at once:
        // 0.75 and "5".
        vm.volume.Value = 0.75f;
        vm.count.Value = 5;
        Assert.Equal(0.75f, panel.GetComponentInChildren<Slider>().normalizedValue);
        Assert.Equal("5", GameObject.Find("Count").GetComponent<InputField>().text);

        // Writes on the controls themselves to check the way back: slider to volume, toggle to on,
        // input field text to label, and "9" parsed into count as the int 9.
        panel.GetComponentInChildren<Slider>().normalizedValue = 0.25f;
        panel.GetComponentInChildren<Toggle>().isOn = false;
        GameObject.Find("Name").GetComponent<InputField>().text = "b";
        GameObject.Find("Count").GetComponent<InputField>().text = "9";
        Assert.Equal(0.25f, vm.volume.Value);
        Assert.False(vm.on.Value);
        // shown is listed in the ReactiveSetActive bound to on, so the toggle's false reaches it
        // through the view model: toggle, then on, then SetActive.
        Assert.False(shown.activeSelf);
        Assert.Equal("b", vm.label.Value);
        Assert.Equal(9, vm.count.Value);
    }

    [Fact]
    public void ValidationAloneSetsWhetherButtonsAndTogglesTakeClicks()
    {
        var vm = ScriptableObject.CreateInstance<VM_Panel>();
        var panel = Panel();
        // Each of the three views gets only a validation field and no value field, so its
        // interactable state can come only from on.
        View<ReactiveButton>(panel, "Button").bValidationVar = "on";
        View<ReactiveToggle>(panel, "Toggle").bValidationVar = "on";
        View<ReactiveToggleEvent>(panel, "ToggleEvent").bValidationVar = "on";
        panel.AddComponent<ContextProvider>().context = vm;
        panel.SetActive(true);
        Host.Frames(2);
        // on starts true; setting it false after binding must make all three controls refuse
        // clicks.
        vm.on.Value = false;
        Assert.False(GameObject.Find("Button").GetComponent<Button>().interactable);
        Assert.False(GameObject.Find("Toggle").GetComponent<Toggle>().interactable);
        Assert.False(GameObject.Find("ToggleEvent").GetComponent<Toggle>().interactable);
    }

    [Fact]
    public void ViewsShowEmptyNegativeAndUnboundValuesWithoutErrors()
    {
        // Starts from awkward values: a null label and a count of -1, below any star rating or
        // panel index.
        var vm = ScriptableObject.CreateInstance<VM_Panel>();
        vm.label.Value = null;
        vm.count.Value = -1;
        var panel = Panel();
        // With label null, the TextMeshPro text must stay null rather than raise an error.
        View<ReactiveTMP>(panel, "Name").stringValue = "label";
        var shownState = new GameObject("Shown");
        var rating = View<ReactiveStarRatingSimple>(panel, "Rating");
        rating.rating = "count";
        // A single rating state, whose objects must stay inactive when the rating is -1.
        rating.ratingStates = new[] { new RatingState { objects = new[] { shownState } } };
        var star = View<ReactiveRatingStar>(panel, "Star");
        // Score and star score both read count, so both are -1 and equal, and the star's
        // active-state object must end up shown.
        star.scoreValue = star.starScore = "count";
        star.starActiveState = new GameObject("StarOn");
        var list = View<ReactiveArray>(panel, "List");
        list.dataArray = "items";
        // Three ContextProvider children sit under the list before it binds; with a one-item
        // array, the first child must then be named "Element".
        foreach (var n in new[] { "A", "B", "C" }) View<ContextProvider>(list.gameObject, n);
        vm.items.Value = new ViewModel[] { ScriptableObject.CreateInstance<VM_Panel>() };
        panel.AddComponent<ContextProvider>().context = vm;
        panel.SetActive(true);
        // A second object with no ContextProvider above it carries views that name fields but have
        // no context to read them from; activating it must log nothing.
        var unbound = new GameObject("Unbound");
        unbound.SetActive(false);
        unbound.AddComponent<ReactiveBoolEvent>().booleanValue = "on";
        var unboundSetActive = unbound.AddComponent<ReactiveSetActive>();
        unboundSetActive.booleanValue = "on";
        unboundSetActive.objects = new[] { shownState };
        var unboundToggler = unbound.AddComponent<ReactivePanelToggler>();
        unboundToggler.panelIndexIntValue = "count";
        unboundToggler.objects = new[] { shownState };
        var unboundStar = unbound.AddComponent<ReactiveRatingStar>();
        unboundStar.scoreValue = unboundStar.starScore = "count";
        unbound.SetActive(true);
        Host.Frames(2);
        // No error may be logged by any of the null, negative or unbound cases above.
        Assert.Empty(Debug.errors);
        Assert.Null(GameObject.Find("Name").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.False(shownState.activeSelf);
        Assert.True(star.starActiveState.activeSelf);
        Assert.Equal("Element", list.transform.GetChild(0).name);
    }
}
