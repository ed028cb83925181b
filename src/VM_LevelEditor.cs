/*
 * Backs the match-3 level editor screen with reactive state: file name and validity flags, mission
 * settings, four collectable targets, and palettes of element prefabs, paint colors and active
 * level colors. OnEnable creates the view-model pools and wires the reactions to the file name and
 * the modified flag. Init then reads the game config to fill the prefab and color lists and
 * rebuilds each palette from its pool. Reset relies on those lists to restore the mission
 * defaults. Each palette rebuild strips the listeners from the previous entries, resets the pool,
 * takes one entry per item, and publishes a fresh array to its reactive property.
 */
using LandeLor.ReactiveUI;
using UniRx;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using LandeLor;
using Match3Framework;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A concrete, non-generic subclass lets Unity serialize an event that carries a ColorType.
/// </summary>
[System.Serializable]
public class ColorTypeEvent : UnityEvent<ColorType> {}

[CreateAssetMenu(menuName = "Game/MVVM/VM_LevelEditor")]
// VM_LevelEditor
public class VM_LevelEditor : ViewModel
{
	// bLevelWasModified ==============================	
	[HideInInspector] public BoolReactiveProperty bLevelWasModified = new BoolReactiveProperty(false);	
    // =========================================

	// bFilenameIsWrong ==============================	
	[HideInInspector] public BoolReactiveProperty bFilenameIsWrong = new BoolReactiveProperty(true);	
    // =========================================

	// bMissionParametersAreWrong ==============================	
	[HideInInspector] public BoolReactiveProperty bMissionParametersAreWrong = new BoolReactiveProperty(true);	
    // =========================================

	// input enabled ==============================	
	[HideInInspector] public BoolReactiveProperty bInputEnabled = new BoolReactiveProperty(true);	
    // ============================================

	// overwrite file dialog ==============================	
	[HideInInspector] public BoolReactiveProperty bOverwriteFileDialog = new BoolReactiveProperty(false);	
    // =======================================

    // filename ==============================	
    [HideInInspector] public StringReactiveProperty filename = new StringReactiveProperty("");	
    // =========================================================================

    public System.Action<string, bool> toolsToggleAction;
    /// <summary>
    /// Set by another object to hear about tool group selections; toolsToggleAction calls it only
    /// when a toggle turns on and a handler is assigned.
    /// </summary>
    public System.Action<string> onToolsGroupSelection;

    // buttons
    [HideInInspector] public ButtonEvent saveButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent browseButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent clearButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent prevFileButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent nextFileButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent playButtonEvent = new ButtonEvent();
    [HideInInspector] public ButtonEvent overwriteFileNo = new ButtonEvent();
    [HideInInspector] public ButtonEvent overwriteFileYes = new ButtonEvent();
    [HideInInspector] public ButtonEvent overwriteExchangeFileNo = new ButtonEvent();
    [HideInInspector] public ButtonEvent overwriteExchangeFileYes = new ButtonEvent();

    /// <summary>
    /// Template handed to the file pool in OnEnable; every entry in the file list is taken from
    /// that pool.
    /// </summary>
    public VM_FileSelection fileSelectionVM;
    UnityObjectOneWayPool<VM_FileSelection> fileSelectionVM_pool;
    /// <summary>
    /// OnEnable replaces this with a new property, so anything subscribed to the old instance stops
    /// receiving updates.
    /// </summary>
    public ReactiveProperty<ViewModel[]> fileSelectionVMs = new ReactiveProperty<ViewModel[]>();

    // Exchange Dialog and Buttons
    
    [HideInInspector] public ButtonEvent exchangeFilesNo = new ButtonEvent();
    [HideInInspector] public ButtonEvent exchangeFilesYes = new ButtonEvent();
    [HideInInspector] public StringReactiveProperty filename1 = new StringReactiveProperty("");
	[HideInInspector] public StringReactiveProperty filename2 = new StringReactiveProperty("");
    /// <summary>
    /// Holds the dialog object itself; Reset hides it if one is set.
    /// </summary>
    [HideInInspector] public GameObjectReactiveProperty exchangeFilesDialog = new GameObjectReactiveProperty();

	// LevelMission Data
	[HideInInspector] public IntReactiveProperty maxMoves = new IntReactiveProperty(0);
	[HideInInspector] public IntReactiveProperty star1Score = new IntReactiveProperty(0);
	[HideInInspector] public IntReactiveProperty star2Score = new IntReactiveProperty(0);
	[HideInInspector] public IntReactiveProperty star3Score = new IntReactiveProperty(0);

    /// <summary>
    /// Copied from the config in Init.
    /// </summary>
    [HideInInspector] public MissionType[] missionTypes;
    [HideInInspector] public ScriptableObjectReactiveProperty missionType = new ScriptableObjectReactiveProperty(null);	

    /// <summary>
    /// Built in Init. Entry 0 is an empty placeholder with no prefab, and Reset selects it for
    /// every target.
    /// </summary>
    [HideInInspector] public ElementPrefabData[] collectableElementPrefabs;

	/// <summary>
	/// Each of the four targets pairs a color, a collectable element and an amount; Reset sets them
	/// to colorTypes[0], collectableElementPrefabs[0] and 0.
	/// </summary>
	[HideInInspector] public ScriptableObjectReactiveProperty target1_colorType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public ScriptableObjectReactiveProperty target1_elementType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public IntReactiveProperty target1_amount = new IntReactiveProperty();

	[HideInInspector] public ScriptableObjectReactiveProperty target2_colorType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public ScriptableObjectReactiveProperty target2_elementType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public IntReactiveProperty target2_amount = new IntReactiveProperty();

	[HideInInspector] public ScriptableObjectReactiveProperty target3_colorType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public ScriptableObjectReactiveProperty target3_elementType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public IntReactiveProperty target3_amount = new IntReactiveProperty();

	[HideInInspector] public ScriptableObjectReactiveProperty target4_colorType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public ScriptableObjectReactiveProperty target4_elementType_selection = new ScriptableObjectReactiveProperty();
	[HideInInspector] public IntReactiveProperty target4_amount = new IntReactiveProperty();

    [HideInInspector] public IntReactiveProperty scoreToGet = new IntReactiveProperty(0);

    [HideInInspector] public ButtonEvent estimateScoreButtonEvent = new ButtonEvent();
    
    [HideInInspector] public IntReactiveProperty specialsFirstSpawnDelay = new IntReactiveProperty(0);
    [HideInInspector] public IntReactiveProperty specialsSpawnDelay = new IntReactiveProperty(0);

    public UnityObjectOneWayPool<VM_ColorTypeSelection> activeColorTypesSelectionVM_pool;
    public ReactiveProperty<ViewModel[]> colorTypeSelectionVMs_ActiveColors = new ReactiveProperty<ViewModel[]>();

    /// <summary>
    /// Maps each valid color to whether it is active. SetupActiveColorTypes rebuilds it with every
    /// color set to true, and the toggle listeners update it afterwards.
    /// </summary>
    public Dictionary<ColorType, bool> activeColorsDictionary;
    // =========================================================
    

    [HideInInspector] public ButtonEvent fillEmptyCellsButtonEvent = new ButtonEvent();

    /// <summary>
    /// Every placeable prefab, wrapped by GetAllElementPrefabDataList in this order: background,
    /// token, then each of the config arrays.
    /// </summary>
    [HideInInspector] public ElementPrefabData[] elementPrefabs;
    /// <summary>
    /// The valid colors followed by the random color, so its length is validColors.Count + 1.
    /// </summary>
    [HideInInspector] public ColorType[] colorTypes;

    [HideInInspector] public BoolReactiveProperty bPaintPrefabs = new BoolReactiveProperty(false);
	/// <summary>
	/// The prefab chosen in the prefab palette; it becomes null when that toggle turns off and
	/// after Reset.
	/// </summary>
	[HideInInspector] public ScriptableObjectReactiveProperty elementPrefabSelection = new ScriptableObjectReactiveProperty(null);	


    public VM_ElementPrefabSelection elementPrefabSelectionVM;
    UnityObjectOneWayPool<VM_ElementPrefabSelection> elementPrefabSelectionVM_pool;
    public ReactiveProperty<ViewModel[]> elementPrefabSelectionVMs = new ReactiveProperty<ViewModel[]>();

    /// <summary>
    /// Set together with colorTypeSelectionName by the color palette listeners. Unlike the prefab
    /// selection, it is not cleared when a toggle turns off.
    /// </summary>
    [HideInInspector] public ScriptableObjectReactiveProperty colorTypeSelection = new ScriptableObjectReactiveProperty(null);	
    [HideInInspector] public StringReactiveProperty colorTypeSelectionName = new StringReactiveProperty("");	

    public VM_ColorTypeSelection colorTypeSelectionVM;
    UnityObjectOneWayPool<VM_ColorTypeSelection> colorTypeSelectionVM_pool;
    public ReactiveProperty<ViewModel[]> colorTypeSelectionVMs = new ReactiveProperty<ViewModel[]>();


    /// <summary>
    /// The random color is always last: with three valid colors the list has four entries and the
    /// random color sits at index 3.
    /// </summary>
    public List<ColorType> GetColorTypeList()
    {
        List<ColorType> list = new List<ColorType>();
        list.AddRange(Config.Instance.match3Data.validColors);
        list.Add(Config.Instance.match3Data.randomColor);
        return list;
    }

    /// <summary>
    /// Each source prefab gets a new ElementPrefabData instance named after it. A null prefab in
    /// any source throws, because AddElementPrefab reads its name.
    /// </summary>
    public List<ElementPrefabData> GetAllElementPrefabDataList()
    {
        List<ElementPrefabData> list = new List<ElementPrefabData>();
        
        AddElementPrefab(Config.Instance.match3Data.backgroundPrefab, list);
        AddElementPrefab(Config.Instance.match3Data.tokenPrefab, list);
        AddElementPrefab(Config.Instance.match3Data.objectPrefabs, list);
        AddElementPrefab(Config.Instance.match3Data.modifierPrefabs, list);
        AddElementPrefab(Config.Instance.match3Data.bonusPrefabs, list);
        AddElementPrefab(Config.Instance.match3Data.borderPrefabs, list);
        AddElementPrefab(Config.Instance.match3Data.specialPrefabs, list);

        return list;
    }

    /// <summary>
    /// Index 0 is an unnamed entry with no prefab, which lets a target select no element; the
    /// collectables start at index 1.
    /// </summary>
    public List<ElementPrefabData> GetCollectableElementPrefabDataList()
    {
        List<ElementPrefabData> list = new List<ElementPrefabData>();

        AddEmptyElementPrefab(string.Empty, list);
        AddElementPrefab(Config.Instance.match3Data.collectablePrefabs, list);

        return list;
    }

	protected override void OnEnable()
	{
		base.OnEnable();
        
        // The pools are created here from the template view models, so Init, Reset and
        // CompileFileSelection must run after OnEnable.
        fileSelectionVM_pool = new UnityObjectOneWayPool<VM_FileSelection>(fileSelectionVM);
        fileSelectionVMs = new ReactiveProperty<ViewModel[]>();

        // An empty name is replaced by the placeholder. That assignment fires this handler again
        // with a non-empty value, so it stops after one pass.
        filename.Subscribe((x) =>
        {
            if(string.IsNullOrEmpty(x))
                filename.Value = "Untitled *";
        });

        // The handler ignores the new flag value and only checks the name. It appends the marker
        // once, and leaves alone any name that already contains an asterisk.
        bLevelWasModified.Subscribe((x) =>
        {
            if(!filename.Value.Contains("*"))
                filename.Value += " *";
        });

        // Only selections reach onToolsGroupSelection; a toggle turning off is dropped here.
        toolsToggleAction = (name, value) => {
            if(onToolsGroupSelection != null && value)
                onToolsGroupSelection(name);
        };

        // The active-color pool and the paint-color pool are built from the same template but are
        // separate pools, each reset on its own.
        activeColorTypesSelectionVM_pool = new UnityObjectOneWayPool<VM_ColorTypeSelection>(colorTypeSelectionVM);
        colorTypeSelectionVMs_ActiveColors = new ReactiveProperty<ViewModel[]>();

        elementPrefabSelectionVM_pool = new UnityObjectOneWayPool<VM_ElementPrefabSelection>(elementPrefabSelectionVM);
        elementPrefabSelectionVMs = new ReactiveProperty<ViewModel[]>();

        colorTypeSelectionVM_pool = new UnityObjectOneWayPool<VM_ColorTypeSelection>(colorTypeSelectionVM);
        colorTypeSelectionVMs = new ReactiveProperty<ViewModel[]>();
	}

	public void Init()
	{
        // These lists are built first because the palette loops below, SetupActiveColorTypes and
        // Reset all index into them.
        this.colorTypes = GetColorTypeList().ToArray();
        this.elementPrefabs = GetAllElementPrefabDataList().ToArray();
        this.collectableElementPrefabs = GetCollectableElementPrefabDataList().ToArray();

        this.missionTypes = Config.Instance.match3Data.missionTypes;

        // Turns prefab painting on whenever the editor is initialised.
        bPaintPrefabs.Value = true;

        // Called with no preset, so every valid color starts active.
        SetupActiveColorTypes();

        // Listeners added by an earlier Init are removed before the pool is reset, so a second
        // Init does not stack a second listener on an entry.
        if(elementPrefabSelectionVMs.Value != null)
        {
            for(int i = 0; i < elementPrefabSelectionVMs.Value.Length; i++)
            {
                ((VM_ElementPrefabSelection)elementPrefabSelectionVMs.Value[i]).onValueChange.RemoveAllListeners();
            }
        }
        elementPrefabSelectionVM_pool.Reset();
        ViewModel[] tempPrefabSelectionVMs = new ViewModel[elementPrefabs.Length];
        for(int i = 0; i < elementPrefabs.Length; i++)
        {
            tempPrefabSelectionVMs[i] = elementPrefabSelectionVM_pool.GetNext();
            var prefabData = elementPrefabs[i];
            ((VM_ElementPrefabSelection)tempPrefabSelectionVMs[i]).elementName.Value = prefabData.prefab.name;
            ((VM_ElementPrefabSelection)tempPrefabSelectionVMs[i]).onValueChange.AddListener((toggle) => {
                // prefabData is declared inside the loop, so each listener captures its own entry.
                // Turning the toggle off sets the selection back to null.
                elementPrefabSelection.Value = toggle.isOn ? prefabData : null;
            });
        }
        elementPrefabSelectionVMs.Value = tempPrefabSelectionVMs;


        if(colorTypeSelectionVMs.Value != null)
        {
            for(int i = 0; i < colorTypeSelectionVMs.Value.Length; i++)
            {
                ((VM_ColorTypeSelection)colorTypeSelectionVMs.Value[i]).onValueChange.RemoveAllListeners();
            }
        }
        colorTypeSelectionVM_pool.Reset();
        // Sized validColors.Count + 1 to match colorTypes, which holds the valid colors plus the
        // random color; the loop fills every slot.
        ViewModel[] tempColorTypeSelectionVMs = new ViewModel[Config.Instance.match3Data.validColors.Count + 1];
        for(int i = 0; i < colorTypes.Length; i++)
        {
            tempColorTypeSelectionVMs[i] = colorTypeSelectionVM_pool.GetNext();
            var colorType = colorTypes[i];
            ((VM_ColorTypeSelection)tempColorTypeSelectionVMs[i]).color.Value = colorType.color;
            ((VM_ColorTypeSelection)tempColorTypeSelectionVMs[i]).onValueChange.AddListener((toggle) => {
                // The name is written before the selection, so subscribers to colorTypeSelection
                // read a name that already matches.
                colorTypeSelectionName.Value = colorType.name;
                colorTypeSelection.Value = colorType;
            });
        }
        colorTypeSelectionVMs.Value = tempColorTypeSelectionVMs;
	}

    /// <summary>
    /// Needs Init to have run first, since it reads colorTypes[0] and collectableElementPrefabs[0];
    /// before Init those arrays are null and this throws.
    /// </summary>
    public void Reset()
    {
        maxMoves.Value = 0;
        star1Score.Value = 0;
        star2Score.Value = 0;
        star3Score.Value = 0;

        target1_colorType_selection.Value = colorTypes[0];
        target1_elementType_selection.Value = collectableElementPrefabs[0];
        target1_amount.Value = 0;

        target2_colorType_selection.Value = colorTypes[0];
        target2_elementType_selection.Value = collectableElementPrefabs[0];
        target2_amount.Value = 0;

        target3_colorType_selection.Value = colorTypes[0];
        target3_elementType_selection.Value = collectableElementPrefabs[0];
        target3_amount.Value = 0;

        target4_colorType_selection.Value = colorTypes[0];
        target4_elementType_selection.Value = collectableElementPrefabs[0];
        target4_amount.Value = 0;

        // Clears the painting selection but leaves bPaintPrefabs and the paint color unchanged.
        elementPrefabSelection.Value = null;
        if(exchangeFilesDialog.Value != null)
            exchangeFilesDialog.Value.SetActive(false);

        
        // Rebuilds the active-color palette with no preset, which turns every valid color back on.
        SetupActiveColorTypes();
    }

    /// <summary>
    /// Rebuilds the active-color palette from validColors and resets every entry in
    /// activeColorsDictionary to true. It then sets each toggle from preset: a null or empty preset
    /// turns all of them on, otherwise only colors whose name appears in the preset. For example,
    /// with four valid colors and a preset naming two of them, two toggles end up on and two off.
    /// </summary>
    public void SetupActiveColorTypes(List<string> preset = null)
    {
        if(colorTypeSelectionVMs_ActiveColors.Value != null)
        {
            for(int i = 0; i < colorTypeSelectionVMs_ActiveColors.Value.Length; i++)
            {
                ((VM_ColorTypeSelection)colorTypeSelectionVMs_ActiveColors.Value[i]).onValueChange.RemoveAllListeners();
            }
        }
        activeColorTypesSelectionVM_pool.Reset();
        activeColorsDictionary = new Dictionary<ColorType, bool>();

        // Holds only the valid colors; the random color never appears in this palette.
        ViewModel[] tempColorTypeSelectionVMs = new ViewModel[Config.Instance.match3Data.validColors.Count];

        for(int i = 0; i < Config.Instance.match3Data.validColors.Count; i++)
        {
            tempColorTypeSelectionVMs[i] = activeColorTypesSelectionVM_pool.GetNext();
            var colorType = Config.Instance.match3Data.validColors[i];
            // Dictionary.Add throws if the same color appears twice in validColors.
            activeColorsDictionary.Add(colorType, true);

            ((VM_ColorTypeSelection)tempColorTypeSelectionVMs[i]).color.Value = colorType.color;
            ((VM_ColorTypeSelection)tempColorTypeSelectionVMs[i]).onValueChange.AddListener((toggle) => {
                // After the rebuild, this listener is the only shown code that changes the
                // dictionary's values.
                activeColorsDictionary[colorType] = toggle.isOn;
            });
        }
        colorTypeSelectionVMs_ActiveColors.Value = tempColorTypeSelectionVMs;

        for(int i = 0; i < Config.Instance.match3Data.validColors.Count; i++)
        {
            bool bActive = false;
            // Names are compared exactly, and a preset name that matches no valid color is
            // ignored.
            if(preset != null && preset.Count > 0)
            {
                for(int j = 0; j < preset.Count; j++)
                {
                    if(Config.Instance.match3Data.validColors[i].name == preset[j])
                    {
                        bActive = true;
                        break;
                    }
                }
            }
            else
                bActive = true;

            // Each toggle is set after a tween interval of three times the current frame time
            // rather than at once. The entry's gameObject value must hold an object with a Toggle
            // by then, or the lookup throws.
            var s = DOTween.Sequence();
            var vm = (VM_ColorTypeSelection)tempColorTypeSelectionVMs[i];
            s.AppendInterval(Time.deltaTime * 3f).OnComplete(() => {
                vm.gameObject.Value.GetComponent<Toggle>().isOn = bActive;
            });
        }
    }

    /// <summary>
    /// Creates the wrapper at runtime with ScriptableObject.CreateInstance, so it exists only in
    /// memory, and names it after the prefab.
    /// </summary>
    void AddElementPrefab(GameObject prefab, List<ElementPrefabData> list)
    {
        list.Add(ScriptableObject.CreateInstance<ElementPrefabData>());
        list[list.Count - 1].prefab = prefab;
        list[list.Count - 1].name = prefab.name;
    }

    void AddElementPrefab(GameObject[] prefabs, List<ElementPrefabData> list)
    {
        for(int i = 0; i < prefabs.Length; i++)
        {
            AddElementPrefab(prefabs[i], list);
        }
    }

    /// <summary>
    /// Like AddElementPrefab but with no prefab, so the name comes from the caller.
    /// </summary>
    void AddEmptyElementPrefab(string name, List<ElementPrefabData> list)
    {
        list.Add(ScriptableObject.CreateInstance<ElementPrefabData>());
        list[list.Count - 1].prefab = null;
        list[list.Count - 1].name = name;
    }

    /// <summary>
    /// Rebuilds the file list with one entry per name in the given order; clicking an entry passes
    /// its filename to buttonCallback. An empty list publishes an empty array.
    /// </summary>
    public void CompileFileSelection(List<string> filenames, System.Action<string> buttonCallback)
    {
        if(fileSelectionVMs.Value != null)
        {
            for(int i = 0; i < fileSelectionVMs.Value.Length; i++)
            {
                ((VM_FileSelection)fileSelectionVMs.Value[i]).onClick.RemoveAllListeners();
            }
        }
        fileSelectionVM_pool.Reset();
        ViewModel[] tempFileSelectionVMs = new ViewModel[filenames.Count];
        for(int i = 0; i < filenames.Count; i++)
        {
            tempFileSelectionVMs[i] = fileSelectionVM_pool.GetNext();
            ((VM_FileSelection)tempFileSelectionVMs[i]).filename.Value = filenames[i];
            // Copied into a local variable so that each click listener captures its own filename
            // instead of the shared loop index.
            var _filename = filenames[i];
            ((VM_FileSelection)tempFileSelectionVMs[i]).onClick.AddListener((button) => {
                buttonCallback(_filename);
            });
        }
        fileSelectionVMs.Value = tempFileSelectionVMs;
    }
}
