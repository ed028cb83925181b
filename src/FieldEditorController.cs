/*
 * Drives an in-scene match-3 level editor: it wires the editor's view-model buttons and dialogs to
 * handlers, turns mouse clicks into element insertions, recolourings and deletions on the field,
 * and moves level data between the field, the view-model and level files. Start waits a few fixed
 * steps, then loads whatever level the level data manager holds and switches to the "Mode_Config"
 * state. Toolbar selections change the state name, and the Mode_Draw routines do the per-frame
 * editing. Saving, browsing and swapping neighbouring numbered files all go through the shared
 * levelDataManager, whose filename field tracks the file currently open. SerializeLevelData and
 * DeserializeLevelData are the two-way mapping between the view-model's mission fields and a
 * LevelData record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Match3Framework;
using Match3Framework.Components;
using Match3Framework.Core;
using LandeLor;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// Editor variant of the field controller; it reuses the base field, systems and state handling and
/// replaces level loading and field clearing with versions that also reset the editor UI.
/// </summary>
public class FieldEditorController : FieldController
{
    /// <summary>
    /// View-model behind the editor UI; it holds every editable level setting, the current
    /// filename, dialog flags and the button events this controller subscribes to in Awake.
    /// </summary>
    public VM_LevelEditor guiVM;

    #region Private methods

    /// <summary>
    /// Subscribes a handler to every view-model button and dialog event; OnDestroy removes the same
    /// set, so both lists have to be edited together.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        guiVM.Init();
        // Input starts disabled here; nothing in this class enables it.
        guiVM.bInputEnabled.Value = false;
        guiVM.onToolsGroupSelection += OnModeToggle;

        guiVM.saveButtonEvent.AddListener(SaveButtonEventListener);
        guiVM.browseButtonEvent.AddListener(BrowseButtonEventListener);
        guiVM.clearButtonEvent.AddListener(ClearButtonEventListener);
        guiVM.prevFileButtonEvent.AddListener(PrevFileButtonEventListener);
        guiVM.nextFileButtonEvent.AddListener(NextFileButtonEventListener);
        guiVM.playButtonEvent.AddListener(PlayButtonEventListener);

        guiVM.overwriteFileNo.AddListener(OverwriteFileNo);
        guiVM.overwriteFileYes.AddListener(OverwriteFileYes);
        guiVM.overwriteExchangeFileNo.AddListener(OverwriteExchangeFileNo);
        guiVM.overwriteExchangeFileYes.AddListener(OverwriteExchangeFileYes);
        guiVM.exchangeFilesNo.AddListener(ExchangeFilesNo);
        guiVM.exchangeFilesYes.AddListener(ExchangeFilesYes);

        guiVM.estimateScoreButtonEvent.AddListener(EstimateScoreButtonEventListener);
        guiVM.fillEmptyCellsButtonEvent.AddListener(FillEmptyCellsButtonEventListener);
    }

    protected override void Start()
    {
        // Clears the selection flag on every booster item in the game settings, so no booster
        // stays selected from another scene while editing.
        for (int i = 0; i < GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems.Length; i++)
        {
            if (GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i].bSelected.Value)
                GenericCollectionSigleton<MyGameSettings>.Instance.boosterItems[i].bSelected.Value = false;
        }

        Sequence seq = DOTween.Sequence(); //this is to wait for DB changes which can happen in other part of the game (Start part) just some time before directing to level selection
        seq.SetDelay(Time.fixedDeltaTime*3);
        seq.OnComplete(() =>
        {
            LoadLevelData();

            // Config mode is entered only after the level has been loaded, so the field exists
            // before any editing state can run.
            State = "Mode_Config";
        });
    }

    /// <summary>
    /// Unsubscribes exactly the handlers added in Awake, so a destroyed controller is not called
    /// back by a view-model that outlives it.
    /// </summary>
    private void OnDestroy()
    {
        guiVM.onToolsGroupSelection -= OnModeToggle;

        guiVM.saveButtonEvent.RemoveListener(SaveButtonEventListener);
        guiVM.browseButtonEvent.RemoveListener(BrowseButtonEventListener);
        guiVM.clearButtonEvent.RemoveListener(ClearButtonEventListener);
        guiVM.prevFileButtonEvent.RemoveListener(PrevFileButtonEventListener);
        guiVM.nextFileButtonEvent.RemoveListener(NextFileButtonEventListener);
        guiVM.playButtonEvent.RemoveListener(PlayButtonEventListener);

        guiVM.overwriteFileNo.RemoveListener(OverwriteFileNo);
        guiVM.overwriteFileYes.RemoveListener(OverwriteFileYes);
        guiVM.overwriteExchangeFileNo.RemoveListener(OverwriteExchangeFileNo);
        guiVM.overwriteExchangeFileYes.RemoveListener(OverwriteExchangeFileYes);
        guiVM.exchangeFilesNo.RemoveListener(ExchangeFilesNo);
        guiVM.exchangeFilesYes.RemoveListener(ExchangeFilesYes);

        guiVM.estimateScoreButtonEvent.RemoveListener(EstimateScoreButtonEventListener);
        guiVM.fillEmptyCellsButtonEvent.RemoveListener(FillEmptyCellsButtonEventListener);
    }

    #endregion

    #region States routines

    #region Clear

    /// <summary>
    /// Clears every system before the field, then drops the field reference; any later code that
    /// touches field must allow for it being null after this state.
    /// </summary>
    public void Clear_Enter()
    {
        for (int i = 0; i < systems.Length; i++) systems[i].Clear();

        if (field != null)
        {
            field.Clear();
            field = null;
        }
    }

    public void Clear_Update()
    {
    }

    public void Clear_Exit()
    {
    }

    #endregion

    #region Mode_Config

    public void Mode_Config_Enter()
    {
    }

    public void Mode_Config_Update()
    {
    }

    public void Mode_Config_Exit()
    {
    }

    #endregion

    #region Mode_Draw

    /// <summary>
    /// Cell hit by the last click in draw mode; it is reassigned on every click, so nothing relies
    /// on it between frames.
    /// </summary>
    private Cell selection = null;
    /// <summary>
    /// Reset to NONE at the start of every draw-mode frame, so an operation lasts only for the
    /// frame its click happened in.
    /// </summary>
    private DrawOperation drawOperation = DrawOperation.NONE;

    public void Mode_Draw_Enter()
    {
    }

    /// <summary>
    /// Converts the mouse position through the camera and the field's parent transform into
    /// field-local space, then edits the cell found there. Left click inserts or recolours; right
    /// click deletes. If both buttons go down in the same frame, DELETE is assigned last and wins.
    /// </summary>
    public void Mode_Draw_Update()
    {
        drawOperation = DrawOperation.NONE;

        if (Input.GetMouseButtonDown(0)) drawOperation = DrawOperation.INSERT;
        if (Input.GetMouseButtonDown(1)) drawOperation = DrawOperation.DELETE;

        switch (drawOperation)
        {
            case DrawOperation.INSERT:
                // With no prefab chosen, a left click only recolours the token of an active cell,
                // and only when that token already has a colour other than noColor.
                if (guiVM.elementPrefabSelection.Value == null)
                {
                    selection = field.GetActiveCell(field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));

                    if (selection != null)
                    {
                        if (selection.pToken != null && selection.pToken.ColorType != Config.Instance.match3Data.noColor)
                        {
                            selection.pToken.ColorType = guiVM.colorTypeSelection.Value as ColorType;
                            // The modified flag is flipped rather than set to true, so its value
                            // changes on every edit, not just the first one.
                            guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                        }
                    }
                }
                else
                {
                    if ((guiVM.elementPrefabSelection.Value as ElementPrefabData).prefab != null)
                    {
                        GameObject prefab = (guiVM.elementPrefabSelection.Value as ElementPrefabData).prefab;


                        // ActiveElement prefabs are placed in active cells; every other element
                        // type is looked up among border cells.
                        if (prefab.GetComponent<Element>() is ActiveElement)
                        {
                            selection = field.GetActiveCell(field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
                        }
                        else
                        {
                            selection = field.GetBorderCell(field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
                        }

                        if (selection != null)
                        {
                            if (selection is ActiveCell)
                            {
                                if (guiVM.bPaintPrefabs.Value)
                                {
                                    // Scans the cell's current elements once for two things: an
                                    // element with the same insertion type and element type (which
                                    // blocks insertion), and an existing background instance.
                                    bool bGood = true;
                                    bool bBackgroundExists = false;
                                    CellInsertion insertionType = prefab.GetComponent<ActiveElement>().InsertionType;
                                    Match3Framework.ElementType elementType = prefab.GetComponent<ActiveElement>().ElementType;
                                    selection.ForEveryElement(x =>
                                    {
                                        if (x.InsertionType == insertionType && x.ElementType == elementType)
                                        {
                                            bGood = false;
                                            Debug.Log("Can't insert the same object twice");
                                        }

                                        // A background is recognised by cutting the instance name
                                        // at "(Clone)" and comparing the rest with the background
                                        // prefab's name; for example an instance named
                                        // "Background(Clone)" matches a prefab named "Background".
                                        if (!bBackgroundExists && x.InsertionType == CellInsertion.Background &&
                                            x.Transform.name.Substring(0, x.Transform.name.IndexOf("(Clone)")) ==
                                            Config.Instance.match3Data.backgroundPrefab.name)
                                        {
                                            bBackgroundExists = true;
                                        }
                                    });
                                    if (bGood)
                                    {
                                        // Any element other than the background itself gets a
                                        // background inserted under it first, so a painted cell
                                        // always ends up with one.
                                        if (!bBackgroundExists && prefab != Config.Instance.match3Data.backgroundPrefab)
                                        {
                                            selection.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.backgroundPrefab, false));
                                        }
                                        // A Default-insertion element takes the token's place, so
                                        // the existing token is killed before the new element goes
                                        // in.
                                        if (insertionType == CellInsertion.Default && selection.pToken != null)
                                        {
                                            selection.pToken.Kill();
                                        }
                                        selection.InsertElementFromGameObject(GameObjectFactory.Instantiate(prefab, false));

                                        guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                                    }
                                }

                                // Recolouring runs even when prefab painting is off, so with
                                // painting disabled a click only changes the colour of a coloured
                                // token.
                                if (selection.pToken != null && selection.pToken.ColorType != Config.Instance.match3Data.noColor)
                                {
                                    selection.pToken.ColorType = guiVM.colorTypeSelection.Value as ColorType;
                                    guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                                }
                            }

                            if (selection is BorderCell)
                            {
                                // A border cell holds a single border element: any existing one is
                                // killed and replaced, then every unpaired connectable on the
                                // field is paired again.
                                if (guiVM.bPaintPrefabs.Value)
                                {
                                    if ((selection as BorderCell).pBorderElement != null)
                                    {
                                        (selection as BorderCell).pBorderElement.Kill();
                                    }

                                    selection.InsertElementFromGameObject(GameObjectFactory.Instantiate(prefab, false));
                                    AutoConnectConnectables();

                                    guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                                }

                                // Recolours the border element under the same rule as tokens: only
                                // an element that already has a colour other than noColor takes
                                // the selected colour.
                                if ((selection as BorderCell).pBorderElement != null && (selection as BorderCell).pBorderElement.ColorType != Config.Instance.match3Data.noColor)
                                {
                                    (selection as BorderCell).pBorderElement.ColorType = guiVM.colorTypeSelection.Value as ColorType;
                                    guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                                }
                            }
                        }
                    }
                }
                break;
            case DrawOperation.DELETE:
                // Deletion uses GetAppropriateCell, so one right click can reach either an active
                // or a border cell.
                selection = field.GetAppropriateCell(field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
                if (selection != null)
                {
                    if (selection is ActiveCell)
                    {
                        // Only the topmost element is removed, so stacked elements are peeled off
                        // one per click.
                        IElement element = (selection as ActiveCell).pTopElement;

                        if (element != null)
                        {
                            (selection as ActiveCell).RemoveElement(element);
                            
                            element.Kill();

                            guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                        }
                    }

                    if (selection is BorderCell)
                    {
                        IBorderElement element = (selection as BorderCell).pBorderElement;

                        if (element != null)
                        {
                            // Deleting one end of a connected pair also removes the element in the
                            // partner cell and clears the link in both cells, so no half-pair is
                            // left behind.
                            if (element.Transform.GetComponentInChildren<Connectable>() && (selection as BorderCell).pConnectedBorderCell != null)
                            {
                                IBorderElement conElement = ((BorderCell)(selection as BorderCell).pConnectedBorderCell).pBorderElement;
                                (selection as BorderCell).pConnectedBorderCell.RemoveElement(conElement);
                                
                                conElement.Kill();

                                ((BorderCell)(selection as BorderCell).pConnectedBorderCell).pConnectedBorderCell = null;
                                (selection as BorderCell).pConnectedBorderCell = null;
                            }

                            (selection as BorderCell).RemoveElement((selection as BorderCell).pBorderElement);
                            
                            element.Kill();

                            guiVM.bLevelWasModified.Value = !guiVM.bLevelWasModified.Value;
                        }
                    }
                }
                break;
        }
    }

    public void Mode_Draw_Exit()
    {
    }

    #endregion

    #endregion

    #region Utilities

    /// <summary>
    /// Resets the UI, then fills the field and the mission settings from the manager's loaded data;
    /// with nothing loaded it clears the level instead.
    /// </summary>
    protected override void LoadLevelData()
    {
        guiVM.Reset();
        if (Config.Instance.match3Data.levelDataManager.IsDataLoaded)
        {
            DeserializeField(Config.Instance.match3Data.levelDataManager.GetFieldData());
            DeserializeLevelData(Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>());
            // Keeps the UI filename in sync with the manager's file. If the UI name contains the
            // manager name and carries a "*" marker (for example UI "level_3*" with manager
            // "level_3"), it is left unchanged; otherwise it is replaced.
            if (Config.Instance.match3Data.levelDataManager.filename != string.Empty)
            {
                if (guiVM.filename.Value.Contains(Config.Instance.match3Data.levelDataManager.filename))
                {
                    if (!guiVM.filename.Value.Contains("*") && guiVM.filename.Value != Config.Instance.match3Data.levelDataManager.filename)
                    {
                        guiVM.filename.Value = Config.Instance.match3Data.levelDataManager.filename;
                    }
                }
                else
                {
                    guiVM.filename.Value = Config.Instance.match3Data.levelDataManager.filename;
                }
            }

            // Loaded border cells already carry their links, so only the connection lines need
            // drawing here, not new pairing.
            FindAndDrawConnections();
        }
        else
        {
            ClearLevel();
        }
    }

    /// <summary>
    /// Clears the field through the base class and then resets the view-model, so the UI does not
    /// show settings from the cleared level.
    /// </summary>
    protected override void ClearField()
    {
        base.ClearField();
        
        guiVM.Reset();
    }

    #region Borders and connections

    /// <summary>
    /// Visits every inner border cell holding an unpaired connectable and tries to pair it. A cell
    /// paired earlier in the same pass already has a partner, so it is skipped when reached.
    /// </summary>
    private void AutoConnectConnectables()
    {
        field.ForEveryBorderInnerCell(cell =>
        {
            if (cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() && cell.pConnectedBorderCell == null)
            {
                FindAndConnect(cell);
            }
        });
    }

    /// <summary>
    /// Links c1 to the first other unpaired connectable whose bConnectAbove differs from c1's, so
    /// only an above/below pair is ever made. The iteration cannot stop early, so bFound blocks any
    /// later match.
    /// </summary>
    private void FindAndConnect(BorderCell c1)
    {
        bool bFound = false;
        field.ForEveryBorderInnerCell(cell =>
        {
            if (!bFound && cell != c1 && cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() &&
                cell.pConnectedBorderCell == null)
            {
                Connectable conn1 = c1.pBorderElement.Transform.GetComponentInChildren<Connectable>();
                Connectable conn2 = (cell.pBorderElement.Transform.GetComponentInChildren<Connectable>());
                if (conn1.bConnectAbove != conn2.bConnectAbove)
                {
                    // The link is set both ways, so either cell can later reach its partner, for
                    // example when one end is deleted.
                    c1.pConnectedBorderCell = cell;
                    ((BorderCell) c1.pConnectedBorderCell).pConnectedBorderCell = c1;

                    DrawConnections(c1, cell);
                    bFound = true;
                }
            }
        });
    }

    /// <summary>
    /// Draws lines for pairs that are already linked. A pair linked both ways is drawn once from
    /// each end, and the later call sets the final colour.
    /// </summary>
    private void FindAndDrawConnections()
    {
        field.ForEveryBorderInnerCell(cell =>
        {
            if (cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() != null && cell.pConnectedBorderCell != null)
            {
                DrawConnections(cell, ((BorderCell)cell.pConnectedBorderCell));
            }
        });
    }

    /// <summary>
    /// The line renderer sits on the first child of a border element; c1's is used if present,
    /// otherwise c2's, so only one of the two elements needs one.
    /// </summary>
    private void DrawConnections(BorderCell c1, BorderCell c2)
    {
        LineRenderer lr = c1.pBorderElement.Transform.GetChild(0).gameObject.GetComponent<LineRenderer>();

        if (lr == null)
            lr = c2.pBorderElement.Transform.GetChild(0).gameObject.GetComponent<LineRenderer>();

        lr.SetPosition(0, c1.pBorderElement.Transform.position);
        lr.SetPosition(1, c2.pBorderElement.Transform.position);

        Color color = new Color();
        // Each channel is picked between 0.35 and 0.95, so separate pairs get distinct, fairly
        // light colours.
        color.r = UnityEngine.Random.Range(0.35f, 0.95f);
        color.g = UnityEngine.Random.Range(0.35f, 0.95f);
        color.b = UnityEngine.Random.Range(0.35f, 0.95f);
        color.a = 1.0f;

        lr.startColor = color;
        lr.endColor = color;

        lr.enabled = true;
    }

    #endregion

    #region Browsing and Saving

    /// <summary>
    /// Splits the filename at the last occurrence of prefix and shifts the number after it by dir.
    /// For example "level_7" with "_" and +1 gives "level_8". A name ending in the prefix, one
    /// without it, or one whose tail is not an integer (such as "level_7b") returns false with an
    /// empty result.
    /// </summary>
    private bool GetFilenameInDirection(string filename, string prefix, int dir, out string filenameInDirection)
    {
        filenameInDirection = string.Empty;
        int lastUnderscorePos = filename.LastIndexOf(prefix);

        if (lastUnderscorePos != -1 && filename.Length > lastUnderscorePos + 1)
        {
            string levelNumberString = filename.Substring(lastUnderscorePos + 1);
            int levelNumber;
            if (int.TryParse(levelNumberString, out levelNumber))
            {
                filenameInDirection = filename.Substring(0, lastUnderscorePos+1) + (levelNumber + dir);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Swaps the contents of two level files by loading both before writing either one, then opens
    /// filename2. After the swap, filename2 holds the level that was in filename1.
    /// </summary>
    private void ExchangeDataBetweenFiles(string filename1, string filename2)
    {
        LevelData ld1 = Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>(filename1);
        LevelData ld2 = Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>(filename2);

        Config.Instance.match3Data.levelDataManager.SaveLevelData<LevelData>(ld1, filename2);
        Config.Instance.match3Data.levelDataManager.SaveLevelData<LevelData>(ld2, filename1);

        FileSelectionButtonCallback(filename2);
    }

    #endregion

    #region Button callbacks

    /// <summary>
    /// Builds the state name from the toolbar group name, matching the Mode_* routines, so
    /// selecting "Draw" switches to "Mode_Draw".
    /// </summary>
    private void OnModeToggle(string name)
    {
        State = "Mode_" + name;
    }

    /// <summary>
    /// Only asks for a swap with the next-numbered file when that file exists; the swap itself
    /// waits for the exchange dialog's Yes button.
    /// </summary>
    private void NextFileButtonEventListener(Button button)
    {
        string filename = guiVM.filename.Value;
        string newFilename;
        if (GetFilenameInDirection(filename, "_", +1, out newFilename))
        {
            Debug.Log("Constructed newFilename: " + newFilename);

            if (Config.Instance.match3Data.levelDataManager.FileExists(newFilename))
            {
                Debug.Log("File exists: " + newFilename);

                guiVM.filename1.Value = filename;
                guiVM.filename2.Value = newFilename;

                guiVM.exchangeFilesDialog.Value.SetActive(true);
            }
            else
            {
                Debug.Log("File does not exist: " + newFilename);
            }
        }
        else
        {
            Debug.Log("Can't construct newFilename for: " + filename);
        }
    }

    /// <summary>
    /// Same as the next-file handler but with -1, so it offers a swap with the previous-numbered
    /// file.
    /// </summary>
    private void PrevFileButtonEventListener(Button button)
    {
        string filename = guiVM.filename.Value;
        string newFilename;
        if (GetFilenameInDirection(filename, "_", -1, out newFilename))
        {
            Debug.Log("Constructed newFilename: " + newFilename);
            if (Config.Instance.match3Data.levelDataManager.FileExists(newFilename))
            {
                Debug.Log("File exists: " + newFilename);

                guiVM.filename1.Value = filename;
                guiVM.filename2.Value = newFilename;

                guiVM.exchangeFilesDialog.Value.SetActive(true);
            }
            else
            {
                Debug.Log("File does not exist: " + newFilename);
            }
        }
        else
        {
            Debug.Log("Can't construct newFilename for: " + filename);
        }
    }

    /// <summary>
    /// Uses the two names stored when the dialog was opened, not the current UI filename.
    /// </summary>
    private void ExchangeFilesYes(Button button)
    {
        ExchangeDataBetweenFiles(guiVM.filename1.Value, guiVM.filename2.Value);
    }

    private void ExchangeFilesNo(Button button)
    {
        guiVM.exchangeFilesDialog.Value.SetActive(false);
    }

    private void ClearButtonEventListener(Button button)
    {
        ClearLevel();
    }

    private void BrowseButtonEventListener(Button button)
    {
        // Lists the level files in the view-model's file browser; picking one calls
        // FileSelectionButtonCallback with that name.
        guiVM.CompileFileSelection(Config.Instance.match3Data.levelDataManager.GetLevelFilenames(), FileSelectionButtonCallback);
    }

    /// <summary>
    /// Asks the manager to load the file first, because LoadLevelData reads whatever data the
    /// manager currently holds.
    /// </summary>
    private void FileSelectionButtonCallback(string filename)
    {
        Debug.Log(filename);
        Config.Instance.match3Data.levelDataManager.LoadLevelData<LevelData>(filename);
        LoadLevelData();
    }

    private void SaveButtonEventListener(Button button)
    {
        SaveLevel();
    }

    /// <summary>
    /// Refuses to play a level without positive max moves and a positive first target amount;
    /// flipping the flag lets the UI react to every refusal.
    /// </summary>
    private void PlayButtonEventListener(Button button)
    {
		if (guiVM.maxMoves.Value<=0 ||
		    guiVM.target1_amount.Value<=0)
		{
			guiVM.bMissionParametersAreWrong.Value = !guiVM.bMissionParametersAreWrong.Value;
			return;
		}

		// Switches the game into editor mode with no save slot, hands the unsaved level straight
		// to the manager and replaces this scene with the level scene.
		SaveGameManager.SetSaveGameSlot(null);
	    GenericCollectionSigleton<MyGameSettings>.Instance.bEditorMode = true;
		Config.Instance.match3Data.levelDataManager.SetLevelData<LevelData>(SerializeLevelData());
		Manager<SceneLoader>.Instance.LoadScene(Config.Instance.match3Data.levelScene.scenePath, LoadSceneMode.Single);
	}

	/// <summary>
	/// A name containing "*" is accepted only when it contains the manager's current, non-empty
	/// filename; it is then saved over that file and the UI name is reset to the plain filename.
	/// Any other name is saved as a new file, or opens the overwrite dialog when that file already
	/// exists.
	/// </summary>
	private bool SaveLevel()
	{
		bool sameFilename = false;
		if (guiVM.filename.Value.Contains("*"))
		{
			if (guiVM.filename.Value.Contains(Config.Instance.match3Data.levelDataManager.filename) && 
                !string.IsNullOrEmpty(Config.Instance.match3Data.levelDataManager.filename))
			{
				sameFilename = true;
			}
			else
			{
				guiVM.bFilenameIsWrong.Value = !guiVM.bFilenameIsWrong.Value;
				return false; //need some dialog
			}
		}
		else if (guiVM.filename.Value == Config.Instance.match3Data.levelDataManager.filename)
		{
			sameFilename = true;
		}

		LevelData ld = SerializeLevelData();

		if (sameFilename)
		{
			Debug.Log("overwriting existing file");
			Config.Instance.match3Data.levelDataManager.SaveLevelData<LevelData>(ld,
				Config.Instance.match3Data.levelDataManager.filename);
			guiVM.filename.Value = Config.Instance.match3Data.levelDataManager.filename;
		}
		else
		{
			if (Config.Instance.match3Data.levelDataManager.FileExists(guiVM.filename.Value))
			{
				Debug.Log("trying to overwrite existing file");
				guiVM.bOverwriteFileDialog.Value = true;
			}
			else
			{
				Debug.Log("writing new file");
				Config.Instance.match3Data.levelDataManager.SaveLevelData<LevelData>(ld,
					guiVM.filename.Value);
			}
		}

		return false;
	}

	/// <summary>
	/// Confirms the overwrite dialog: the level is serialized again at confirm time, so edits made
	/// while the dialog was open are included.
	/// </summary>
	private void OverwriteFileYes(Button button)
	{
		LevelData ld = SerializeLevelData();
		
		guiVM.bOverwriteFileDialog.Value = false;
		Debug.Log("rewriting a different file");
		Config.Instance.match3Data.levelDataManager.SaveLevelData<LevelData>(ld, guiVM.filename.Value);
	}

	private void OverwriteFileNo(Button button)
	{
		guiVM.bOverwriteFileDialog.Value = false;
	}

	/// <summary>
	/// Instead of overwriting, swaps the currently open file's data with that of the file named in
	/// the UI and then opens the latter.
	/// </summary>
	private void OverwriteExchangeFileYes(Button button)
	{
		guiVM.bOverwriteFileDialog.Value = false;
		Debug.Log("Exchanging files");
		ExchangeDataBetweenFiles(Config.Instance.match3Data.levelDataManager.filename, guiVM.filename.Value);
	}

	private void OverwriteExchangeFileNo(Button button)
	{
		guiVM.bOverwriteFileDialog.Value = false;
	}

	/// <summary>
	/// Clearing the manager's filename too means the next save is treated as a new file instead of
	/// an overwrite.
	/// </summary>
	private void ClearLevel()
	{
		ClearField();

		Config.Instance.match3Data.levelDataManager.filename = string.Empty;
		guiVM.filename.Value = string.Empty;
	}

	/// <summary>
	/// Adds an estimate for each target that has an element selected, then scales the sum for the
	/// three stars. For example a sum of 200 gives 200, 350 and 450.
	/// </summary>
	private void EstimateScoreButtonEventListener(Button button)
	{
		int score = 0;
		if (guiVM.target1_elementType_selection.Value != null)
		{
			score += EstimateScore((guiVM.target1_elementType_selection.Value as ElementPrefabData).prefab, guiVM.target1_amount.Value);
		}

		if (guiVM.target2_elementType_selection.Value != null)
		{
			score += EstimateScore((guiVM.target2_elementType_selection.Value as ElementPrefabData).prefab, guiVM.target2_amount.Value);
		}

		if (guiVM.target3_elementType_selection.Value != null)
		{
			score += EstimateScore((guiVM.target3_elementType_selection.Value as ElementPrefabData).prefab, guiVM.target3_amount.Value);
		}

		if (guiVM.target4_elementType_selection.Value != null)
		{
			score += EstimateScore((guiVM.target4_elementType_selection.Value as ElementPrefabData).prefab, guiVM.target4_amount.Value);
		}

		guiVM.star1Score.Value = score;
		guiVM.star2Score.Value = (Mathf.FloorToInt(score * 1.75f));
		guiVM.star3Score.Value = (Mathf.FloorToInt(score * 2.25f));
	}

	/// <summary>
	/// Counts full groups of three in amount and scores each with the first match shape's score. If
	/// the product is not divisible by 3, one more group's score is added: amount 10 and a shape
	/// score of 50 give 3 × 50 = 150, which is divisible by 3, so 150 is returned. prefab does not
	/// affect the result.
	/// </summary>
	private int EstimateScore(GameObject prefab, int amount)
	{
		int combos_3 = Mathf.FloorToInt(amount / 3f);
		int comboScore = Config.Instance.match3Data.matchShapes[0].score;

        int score = (combos_3 * comboScore);

		score += ((score % 3) != 0 ? comboScore : 0);

		return score;
	}

	/// <summary>
	/// Adds a token to every inner active cell that has some element but no token, for example a
	/// cell holding only a background.
	/// </summary>
	private void FillEmptyCellsButtonEventListener(Button button)
	{
		field.ForEveryActiveInnerCell(cell =>
		{
			if (cell.pToken == null && cell.pTopElement != null)
			{
				cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.tokenPrefab,
					false));
			}
		});
	}

	#endregion

	#region LevelData [De]Serialization

	/// <summary>
	/// Builds a LevelData from the current field and view-model. All four target slots are always
	/// written, so the record holds exactly four entries to gather.
	/// </summary>
	private LevelData SerializeLevelData()
	{
		LevelData ld = new LevelData();
		
		ld.fieldData = field.Serialize();

		ld.maxMoves = guiVM.maxMoves.Value;
		ld.score1 = guiVM.star1Score.Value;
		ld.score2 = guiVM.star2Score.Value;
		ld.score3 = guiVM.star3Score.Value;
		ld.missionType = guiVM.missionType.Value.name;

		ld.objectsToGather = new List<GameTokenKeyValue>();
		ld.objectsToGather.Add(new GameTokenKeyValue(guiVM.target1_elementType_selection.Value.name, guiVM.target1_colorType_selection.Value.name, guiVM.target1_amount.Value));
		ld.objectsToGather.Add(new GameTokenKeyValue(guiVM.target2_elementType_selection.Value.name, guiVM.target2_colorType_selection.Value.name, guiVM.target2_amount.Value));
		ld.objectsToGather.Add(new GameTokenKeyValue(guiVM.target3_elementType_selection.Value.name, guiVM.target3_colorType_selection.Value.name, guiVM.target3_amount.Value));
		ld.objectsToGather.Add(new GameTokenKeyValue(guiVM.target4_elementType_selection.Value.name, guiVM.target4_colorType_selection.Value.name, guiVM.target4_amount.Value));

		ld.scoreToGet = guiVM.scoreToGet.Value;

		ld.specialsFirstSpawnDelay = guiVM.specialsFirstSpawnDelay.Value;
		ld.specialsSpawnDelay = guiVM.specialsSpawnDelay.Value;
		
		// Colours are stored by name, in the order of validColors, and only those marked active in
		// the view-model dictionary.
		ld.activeColorTypes = new List<string>();
		for (int i = 0; i < Config.Instance.match3Data.validColors.Count; i++)
		{
			if (guiVM.activeColorsDictionary[Config.Instance.match3Data.validColors[i]])
				ld.activeColorTypes.Add(Config.Instance.match3Data.validColors[i].name);
		}

		return ld;
	}

	/// <summary>
	/// Loads mission settings back into the view-model. Names are resolved against the view-model's
	/// arrays, and unknown names fall back to the first entry.
	/// </summary>
	private void DeserializeLevelData(LevelData levelData)
	{
		guiVM.maxMoves.Value = levelData.maxMoves;
		guiVM.star1Score.Value = levelData.score1;
		guiVM.star2Score.Value = levelData.score2;
		guiVM.star3Score.Value = levelData.score3;
		guiVM.missionType.Value = FindElementByName(levelData.missionType, guiVM.missionTypes);

		// When any targets exist, all four indices are read, matching the four entries
		// SerializeLevelData writes.
		if (levelData.objectsToGather.Count > 0)
		{

			guiVM.target1_elementType_selection.Value = FindElementByName(levelData.objectsToGather[0].prefab, guiVM.collectableElementPrefabs);
			guiVM.target1_colorType_selection.Value = FindElementByName(levelData.objectsToGather[0].color, guiVM.colorTypes);
			guiVM.target1_amount.Value = levelData.objectsToGather[0].amount;

			guiVM.target2_elementType_selection.Value = FindElementByName(levelData.objectsToGather[1].prefab, guiVM.collectableElementPrefabs);
			guiVM.target2_colorType_selection.Value = FindElementByName(levelData.objectsToGather[1].color, guiVM.colorTypes);
			guiVM.target2_amount.Value = levelData.objectsToGather[1].amount;

			guiVM.target3_elementType_selection.Value = FindElementByName(levelData.objectsToGather[2].prefab, guiVM.collectableElementPrefabs);
			guiVM.target3_colorType_selection.Value = FindElementByName(levelData.objectsToGather[2].color, guiVM.colorTypes);
			guiVM.target3_amount.Value = levelData.objectsToGather[2].amount;

			guiVM.target4_elementType_selection.Value = FindElementByName(levelData.objectsToGather[3].prefab, guiVM.collectableElementPrefabs);
			guiVM.target4_colorType_selection.Value = FindElementByName(levelData.objectsToGather[3].color, guiVM.colorTypes);
			guiVM.target4_amount.Value = levelData.objectsToGather[3].amount;
		}

		guiVM.scoreToGet.Value = levelData.scoreToGet;

		guiVM.specialsFirstSpawnDelay.Value = levelData.specialsFirstSpawnDelay;
		guiVM.specialsSpawnDelay.Value = levelData.specialsSpawnDelay;

		guiVM.SetupActiveColorTypes(levelData.activeColorTypes);
	}

	/// <summary>
	/// Linear search by asset name; when nothing matches, the first element is returned instead of
	/// null, so a stale name shows as the default choice.
	/// </summary>
	private ScriptableObject FindElementByName(string name, ScriptableObject[] array)
	{
		for (int i = 0; i < array.Length; i++)
		{
			if (array[i].name == name)
				return array[i];
		}
        return array[0];
	}
	#endregion
	#endregion
}
