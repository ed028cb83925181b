/*
 * Level editor controller. The view model's tool group switches the state machine to a state named
 * "Mode_" plus the group name. In Mode_Draw, a left click inserts the selected prefab into the
 * cell under the cursor, and a right click removes that cell's top element or border element.
 * Border elements that carry a Connectable are paired with an unpaired partner whose bConnectAbove
 * differs, and a LineRenderer draws the link between them. Awake subscribes the view-model
 * handlers that OnDestroy removes. Start builds a default board when no level file name is set,
 * before the base class hands the field to the systems.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Match3Framework {


	using Match3Framework.Components;
    using Match3Framework.Core;

    public class FieldEditorController : FieldController {

		/// <summary>
		/// Awake calls Init on this view model and subscribes to it, so it must be assigned before
		/// Awake runs.
		/// </summary>
		public VM_LevelEditor guiVM;

		/// <summary>
		/// The cell hit by the latest draw click; it is reassigned on every click.
		/// </summary>
		private Cell selection;
		private DrawOperation drawOperation;

		protected override void Awake()
		{
			base.Awake();
			guiVM.Init();

			guiVM.bInputEnabled.Value = false;
			guiVM.onToolsGroupSelection += OnModeToggle;
			guiVM.saveButtonEvent.AddListener(SaveButtonEventListener);
			guiVM.browseButtonEvent.AddListener(BrowseButtonEventListener);
			guiVM.clearButtonEvent.AddListener(ClearButtonEventListener);
			guiVM.playButtonEvent.AddListener(PlayButtonEventListener);
		}
		protected override void Start()
		{
			// An empty filename means no level is loaded, so the default board is built before
			// the systems receive it.
			if (Config.Instance.match3Data.levelDataManager.filename == string.Empty)
			{
				ClearField();
			}
			base.Start();

			// Mode_Config is the starting state, and its per-frame method does nothing.
			State = "Mode_Config"; //default state
		}
		private void OnDestroy()
		{
			guiVM.onToolsGroupSelection -= OnModeToggle;
			guiVM.saveButtonEvent.RemoveListener(SaveButtonEventListener);
			guiVM.browseButtonEvent.RemoveListener(BrowseButtonEventListener);
			guiVM.clearButtonEvent.RemoveListener(ClearButtonEventListener);
			guiVM.playButtonEvent.RemoveListener(PlayButtonEventListener);
		}

		/// <summary>
		/// Clears every system, then destroys the board and drops the reference, so GetField
		/// returns null until a board is built again.
		/// </summary>
		public void Clear_Enter()
		{
			for (int i = 0; i < systems.Length; ++i)
			{
				systems[i].Clear();
			}
			if (field != null)
			{
				field.Clear();
				field = null;
			}
		}
		public void Clear_Update() {}
		public void Clear_Exit() {}

		public void Mode_Config_Enter() {}
		public void Mode_Config_Update() {}
		public void Mode_Config_Exit() {}

		public void Mode_Draw_Enter() {}
		public void Mode_Draw_Update()
		{
			// The operation resets each frame. If both buttons go down in the same frame, DELETE
			// wins because its check runs second.
			drawOperation = DrawOperation.NONE;

			if (Input.GetMouseButtonDown(0))
			{
				drawOperation = DrawOperation.INSERT;
			}
			if (Input.GetMouseButtonDown(1))
			{
				drawOperation = DrawOperation.DELETE;
			}

			switch (drawOperation)
			{
				case DrawOperation.INSERT:
				{
					if ((guiVM.elementPrefabSelection.Value as ElementPrefabData).prefab != null)
					{
						GameObject prefab = (guiVM.elementPrefabSelection.Value as ElementPrefabData).prefab;
						// ActiveElement prefabs target active cells and other prefabs target
						// border cells. In both cases the mouse position is converted into the
						// field's local space for the lookup.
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
								// When painting is off, no element is inserted, and only the
								// recolouring below applies.
								if (guiVM.bPaintPrefabs.Value)
								{
									// calculate uniqueness of the element which is about to be inserted
									bool bGood = true;
									bool bBackgroundExists = false;
									CellInsertion insertionType = prefab.GetComponent<ActiveElement>().InsertionType;
									ElementType elementType = prefab.GetComponent<ActiveElement>().ElementType;
									selection.ForEveryElement((IElement x) =>
									{
										if (x.InsertionType == insertionType && x.ElementType == elementType)
										{
											bGood = false;
											Debug.Log("Can't insert the same object twice");
										}
										if (bBackgroundExists == false && x.InsertionType == CellInsertion.Background)
										{
											if (x.Transform.name.Substring(0, x.Transform.name.IndexOf("(Clone)")) == Config.Instance.match3Data.backgroundPrefab.name)
											{
												bBackgroundExists = true;
											}
										}
									});
									if (bGood)
									{
										// A painted cell that lacks the configured background gets
										// one first, unless the prefab being painted is that
										// background.
										if (bBackgroundExists == false && prefab != Config.Instance.match3Data.backgroundPrefab)
										{
											selection.InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(Config.Instance.match3Data.backgroundPrefab, false));
										}
										// A Default-insertion element replaces the cell's token:
										// the old token is killed before the new element is
										// inserted.
										if (insertionType == CellInsertion.Default)
										{
											if ((selection as ActiveCell).pToken != null)
											{
												(selection as ActiveCell).pToken.Kill();
											}
										}
										selection.InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(prefab, false));
									}
								}
								// The selected colour is applied to any token whose colour is not
								// noColor, even when painting is off; colourless tokens stay
								// colourless.
								if ((selection as ActiveCell).pToken != null && (selection as ActiveCell).pToken.ColorType != Config.Instance.match3Data.noColor)
								{
									(selection as ActiveCell).pToken.ColorType = guiVM.colorTypeSelection.Value as ColorType;
								}
							}
							if (selection is BorderCell)
							{
								if (guiVM.bPaintPrefabs.Value)
								{
									// A border cell keeps one border element: the old one is
									// killed, the new one inserted, and then any unpaired
									// connectables are paired.
									if ((selection as BorderCell).pBorderElement != null)
									{
										(selection as BorderCell).pBorderElement.Kill();
									}
									selection.InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(prefab, false));
									AutoConnectConnectables();
								}
								// As with tokens, only border elements that already have a colour
								// other than noColor take the selected colour.
								if ((selection as BorderCell).pBorderElement != null && (selection as BorderCell).pBorderElement.ColorType != Config.Instance.match3Data.noColor)
								{
									(selection as BorderCell).pBorderElement.ColorType = guiVM.colorTypeSelection.Value as ColorType;
								}
							}

						}
					}
					break;
				}
				case DrawOperation.DELETE:
				{
					// Deletion finds the cell with GetAppropriateCell, whatever prefab is
					// selected.
					selection = field.GetAppropriateCell(field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition)));
					if (selection != null)
					{
						if (selection is ActiveCell)
						{
							// Each right click removes only the current top element, detaching it
							// from the cell before killing it.
							IElement topElement = selection.pTopElement;
							if (topElement != null)
							{
								selection.RemoveElement(selection.pTopElement, false);
								topElement.Kill();
							}
						}
						if (selection is BorderCell)
						{
							IBorderElement borderElement = (selection as BorderCell).pBorderElement;
							if (borderElement != null)
							{
								// Deleting a connectable also removes and kills its partner and
								// clears the link on both cells, so no cell stays paired with a
								// removed element.
								if(borderElement.Transform.GetComponentInChildren<Connectable>() && (selection as BorderCell).pConnectedBorderCell != null)
								{
									IBorderElement otherConnectableElement = (selection as BorderCell).pConnectedBorderCell.pBorderElement;
									(selection as BorderCell).pConnectedBorderCell.RemoveElement(otherConnectableElement, false);
									otherConnectableElement.Kill();
									((selection as BorderCell).pConnectedBorderCell as BorderCell).pConnectedBorderCell = null;
									(selection as BorderCell).pConnectedBorderCell = null;
								}
								selection.RemoveElement((selection as BorderCell).pBorderElement, false);
								borderElement.Kill();
							}
						}
					}
					break;
				}
			}
		}
		public void Mode_Draw_Exit() {}

		protected override void LoadLevelData() {}
		/// <summary>
		/// After the base class builds the board, lines are drawn for every pairing already stored
		/// in the data.
		/// </summary>
		protected override void DeserializeField(FieldData fieldData)
		{
			base.DeserializeField(fieldData);
			FindAndDrawConnections();
		}

		/// <summary>
		/// Each inner border cell that holds an unpaired connectable looks for a partner. Pairing
		/// sets both cells' links, so cells paired earlier in the same pass are skipped.
		/// </summary>
		private void AutoConnectConnectables()
		{
			field.ForEveryBorderInnerCell((BorderCell cell) =>
				{
					if (cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() != null)
					{
						if (cell.pConnectedBorderCell == null)
						{
							FindAndConnect(cell);
						}
					}
				});
		}
		private void FindAndConnect(BorderCell c1)
		{
			// bFound makes the scan take only the first suitable cell. Partners must differ in
			// bConnectAbove, so a true element pairs with a false one, and two true elements never
			// pair.
			bool bFound = false;
			field.ForEveryBorderInnerCell((BorderCell cell) =>
				{
					if (bFound == false && cell != c1 && cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() != null)
					{
						if (cell.pConnectedBorderCell == null)
						{

							Connectable connectable = c1.pBorderElement.Transform.GetComponentInChildren<Connectable>();
							Connectable other = cell.pBorderElement.Transform.GetComponentInChildren<Connectable>();

							if (connectable.bConnectAbove != other.bConnectAbove)
							{
								c1.pConnectedBorderCell = cell;
								cell.pConnectedBorderCell = c1;

								DrawConnections(c1, cell);

								bFound = true;
							}
						}
					}
				});
		}
		private void FindAndDrawConnections()
		{
			field.ForEveryBorderInnerCell((BorderCell cell) =>
				{
					if (cell.pBorderElement != null && cell.pBorderElement.Transform.GetComponentInChildren<Connectable>() != null)
					{
						if (cell.pConnectedBorderCell != null)
						{
							DrawConnections(cell, cell.pConnectedBorderCell as BorderCell);
						}
					}
				});
		}
		private void DrawConnections(BorderCell c1, BorderCell c2)
		{
			// The line uses the LineRenderer on the first child of c1's element, or on c2's if
			// c1's has none. It spans the two elements' world positions.
			LineRenderer lineRenderer = (c1.pBorderElement.Transform.GetChild(0)).gameObject.GetComponent<LineRenderer>();
			if (lineRenderer == null)
			{
				lineRenderer = (c2.pBorderElement.Transform.GetChild(0)).gameObject.GetComponent<LineRenderer>();
			}
			lineRenderer.SetPosition(0, c1.pBorderElement.Transform.position);
			lineRenderer.SetPosition(1, c2.pBorderElement.Transform.position);
			lineRenderer.enabled = true;
		}

		private void OnModeToggle(string name)
		{
			// For example, the tool group "Draw" selects state "Mode_Draw", matching the
			// Mode_Draw_ methods.
			State = "Mode_" + name;
		}
		#region Event listeners
		/// <summary>
		/// Rebuilds the default board and empties the file name, which is the same condition Start
		/// uses to build a default board.
		/// </summary>
		private void ClearButtonEventListener(Button arg0)
		{
			ClearField();

			Config.Instance.match3Data.levelDataManager.filename = string.Empty;
		}
		private void BrowseButtonEventListener(Button arg0)
		{
		}
		private void SaveButtonEventListener(Button arg0)
		{
		}
		private void PlayButtonEventListener(Button arg0)
		{
		}
		#endregion
    }
}
