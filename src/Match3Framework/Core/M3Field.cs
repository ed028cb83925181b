/*
 * Models a match-3 board as two grids: ActiveCells, and a finer BorderCell grid of (2 × rows + 1)
 * by (2 × columns + 1) slots for walls between and around them. Cell (r, c) sits at border slot
 * (2r + 1, 2c + 1), and the slot between two orthogonal neighbours lies midway, so slots with one
 * odd and one even index are edges. Queries map between the two grids, turn local positions into
 * cells, test swaps and blocked moves, and select rows, columns and neighbours. Public events let
 * other code react to gameplay steps, and FieldData carries a saved layout in and out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Match3Framework.Processess;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Core {
	public class M3Field {
		private ActiveCell[,] cells;
		private BorderCell[,] borders;

		public ActiveCellEvent			onActiveCellCleared		= new ActiveCellEvent();
		public ActiveCellEvent			onActiveCellDamaged = new ActiveCellEvent();
		public IElementEvent			onElementDestroyed		= new IElementEvent();
		public IElementEvent			onElementExpunged		= new IElementEvent();
		public IElementEvent			onElementMovementOver	= new IElementEvent();
		public IElementEvent			onMatchCandidate		= new IElementEvent();
		public ActiveCellTupleEvent		onMatchPair		= new ActiveCellTupleEvent();
		public IElementEvent			onMissionElement		= new IElementEvent();
		public IntEvent                 OnRewardAwarded = new IntEvent();

		public EmptyEvent onInteractibleSelected	= new EmptyEvent();
		public EmptyEvent onInteractibleDeselected	= new EmptyEvent();
		public EmptyEvent onTurnStarted				= new EmptyEvent();
		public EmptyEvent onTurnFinished			= new EmptyEvent();
		public EmptyEvent onShuffleStarted			= new EmptyEvent();
		public EmptyEvent onShuffleFinished			= new EmptyEvent();
		
		public GameObjectEvent				onElementSpawned		= new GameObjectEvent();
		public MatchShapeProcessEvent		onMatchShapeProcess		= new MatchShapeProcessEvent();
		/// <summary>
		/// Activation.GetProcess raises this with each newly built process before returning it.
		/// </summary>
		public ActivationProcessEvent		onActivationProcess		= new ActivationProcessEvent();
		public MatchPairProcessEvent		onMatchPairProcess		= new MatchPairProcessEvent();
		public PotentialMatchShapeEvent		onPotentialMatchShape	= new PotentialMatchShapeEvent();
		public bool bTurnCounts;

		public M3Field(int numRows, int numColumns, float cellSize, Transform parentTransform) {
			this.ActiveRows = numRows;
			this.ActiveColumns = numColumns;

			// The border grid holds one slot per cell, one per edge between or around cells and
			// one per corner, so 3 active rows give 7 border rows.
			this.BorderRows = numRows * 2 + 1;
			this.BorderColumns = numColumns * 2 + 1;

			this.WorldCellSize = cellSize;
			this.ParentTransform = parentTransform;
			// Centres the grid on the parent's origin: with 5 columns and cell size 1 the x offset
			// is -2, which puts column 0 at -2 and column 4 at +2.
			this.CenterOffset = new Vector2(-1f * this.WorldCellSize * (this.ActiveColumns - 1) * 0.5f, -1f * this.WorldCellSize * (this.ActiveRows - 1) * 0.5f);
			this.cells = new ActiveCell[this.ActiveRows, this.ActiveColumns];

			for(int i = 0; i < this.ActiveRows; i++) {
				for(int j = 0; j < this.ActiveColumns; j++) {
					this.cells[i, j] = new ActiveCell(this, i, j);
				}
			}

			this.borders = new BorderCell[this.BorderRows, this.BorderColumns];

			for(int i = 0; i < this.BorderRows; i++) {
				for(int j = 0; j < this.BorderColumns; j++) {
					this.borders[i, j] = new BorderCell(this, i, j);
				}
			}
		}

		public int	ActiveColumns 	{ get; private set; }
		public int	ActiveRows		{ get; private set; }
		public int	BorderColumns 	{ get; private set; }
		public int	BorderRows 		{ get; private set; }

		public Transform ParentTransform	{ get; private set; }
		public float	 WorldCellSize		{ get; private set; }
		public Vector2	 CenterOffset		{ get; private set; }

		/// <summary>
		/// Row and column steps indexed by the integer value of a CellDirection. The first four
		/// entries are orthogonal unit steps and the last four are diagonal ones.
		/// </summary>
		private static int[] CellDirectionToRow		= new int[] { 1,	-1,		0,		0 ,	1, 1,-1,-1};
		private static int[] CellDirectionToColumn	= new int[] { 0,	0,		-1,		1 ,	-1,1,-1, 1};

		/// <summary>
		/// Tears the field down by clearing and dropping every cell and border, nulling both
		/// arrays, and removing listeners from the listed events before setting them to null. After
		/// this the field can't be queried again.
		/// </summary>
		public void Clear() {
			for(int i = 0; i < this.ActiveRows; i++) {
				for(int j = 0; j < this.ActiveColumns; j++) {
					this.cells[i, j].Clear();
					this.cells[i, j] = null;
				}
			}
			this.cells = null;

			for(int i = 0; i < this.BorderRows; i++) {
				for(int j = 0; j < this.BorderColumns; j++) {
					this.borders[i, j].Clear();
					this.borders[i, j] = null;
				}
			}
			this.borders = null;

			this.onActiveCellCleared.RemoveAllListeners();
			this.onActiveCellCleared = null;

			this.onInteractibleSelected.RemoveAllListeners();
			this.onInteractibleSelected = null;
			
			this.onInteractibleDeselected.RemoveAllListeners();
			this.onInteractibleDeselected = null;

			this.onTurnStarted.RemoveAllListeners();
			this.onTurnStarted = null;

			this.onTurnFinished.RemoveAllListeners();
			this.onTurnFinished = null;

			this.onShuffleStarted.RemoveAllListeners();
			this.onShuffleStarted = null;

			this.onShuffleFinished.RemoveAllListeners();
			this.onShuffleFinished = null;

			this.onElementMovementOver.RemoveAllListeners();
			this.onElementMovementOver = null;

			this.onMatchCandidate.RemoveAllListeners();
			this.onMatchCandidate = null;

			this.onMatchPair.RemoveAllListeners();
			this.onMatchPair = null;
		}

		/// <summary>
		/// Leaves the grids and events in place and only asks every active and border cell to
		/// soft-clear, so the field stays usable afterwards.
		/// </summary>
		public void ClearSoft() {
			for(int i = 0; i < this.ActiveRows; i++) {
				for(int j = 0; j < this.ActiveColumns; j++) {
					this.cells[i, j].ClearSoft();
				}
			}

			for(int i = 0; i < this.BorderRows; i++) {
				for(int j = 0; j < this.BorderColumns; j++) {
					this.borders[i, j].ClearSoft();
				}
			}
		}
		/// <summary>
		/// True for any two distinct cells that touch, diagonals included; it does not look at
		/// borders, which IsMovementBlocked handles.
		/// </summary>
		public bool IsMovementAllowed(ActiveCell c1, ActiveCell c2) {
			bool bValid = ((c1 != null) && (c2 != null) && (c1 != c2));
			return bValid ? Mathf.Abs(c1.Column - c2.Column) <= 1 && Mathf.Abs(c1.Row - c2.Row) <= 1 : false;
		}
		/// <summary>
		/// Adds the shared-row-or-column rule to IsMovementAllowed, so only the four orthogonal
		/// neighbours qualify. GetBorderCellBetween relies on this to reject pairs with no single
		/// border between them.
		/// </summary>
		public bool IsSwapAllowed(ActiveCell c1, ActiveCell c2) {
			bool bValid = ((c1 != null) && (c2 != null) && (c1 != c2));
			return bValid ? ((c1.Column == c2.Column || c1.Row == c2.Row) && Mathf.Abs(c1.Column - c2.Column) <= 1 && Mathf.Abs(c1.Row - c2.Row) <= 1) : false;
		}
		/// <summary>
		/// Expects c1 and c2 to be adjacent. Orthogonal neighbours are blocked exactly when the
		/// border between them is occupied.
		/// </summary>
		public bool IsMovementBlocked(ActiveCell c1, ActiveCell c2) {

			int rowDiff = c2.Row - c1.Row;
			int columnDiff = c2.Column - c1.Column;
			
			if((rowDiff == 0) || (columnDiff == 0)) {

				BorderCell bc = this.GetBorderCellBetween(c1, c2);
				
				return bc.IsOccupied;
			}
			else {

				// For a diagonal step, c3 and c4 are the two cells sharing the corner with both
				// ends. c3 is c1's vertical neighbour and c4 its horizontal one, so all four
				// borders below exist.
				ActiveCell c3 = this.GetActiveCell(c2.Row, c1.Column);
				ActiveCell c4 = this.GetActiveCell(c1.Row, c2.Column);
				
				BorderCell bc1 = this.GetBorderCellBetween(c1, c3); bool bOccupied1 = bc1.IsOccupied;
				BorderCell bc2 = this.GetBorderCellBetween(c1, c4); bool bOccupied2 = bc2.IsOccupied;
				BorderCell bc3 = this.GetBorderCellBetween(c2, c4); bool bOccupied3 = bc3.IsOccupied;
				BorderCell bc4 = this.GetBorderCellBetween(c2, c3); bool bOccupied4 = bc4.IsOccupied;

				// bc1 with bc3, or bc2 with bc4, form a straight wall across the shared corner.
				// bc1 with bc2 closes c1 on both sides facing c2, and bc4 with bc3 does the same
				// for c2. Any other combination leaves a way round the corner.
				if(bOccupied1 && bOccupied3) return true;
				if(bOccupied2 && bOccupied4) return true;

				if(bOccupied1 && bOccupied2) return true;
				if(bOccupied4 && bOccupied3) return true;
			}
			
			return false;
		}
		public void FitInto(float verticalSize, Vector3 center) {
			// Scales the field so the inner rows, without the two boundary rows, span
			// verticalSize. For example, 10 active rows of size 1 fitted into 8 units give a scale
			// of 1.
			float scaleFactor = verticalSize / (this.WorldCellSize * (this.ActiveRows - 2));
			
			this.ParentTransform.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			this.ParentTransform.position = center;
		}
		/// <summary>
		/// Rebuilds both grids a quarter turn round, then rewrites each moved cell's Row, Column
		/// and position and re-snaps its elements onto it. The mapping reads cells[j, ...] with j
		/// running over columns, so it needs as many rows as columns. With bRight on a 3×3 grid,
		/// new [0,0] is old [0,2].
		/// </summary>
		public void Rotate(bool bRight) {
			var newCells = new ActiveCell[ActiveRows, ActiveColumns];
			for(int i = 0; i < ActiveRows; i++) {
				for(int j = 0; j < ActiveColumns; j++) {
					newCells[i, j] = bRight ? cells[j, ActiveColumns - i - 1] : cells[(ActiveRows - j - 1), i];
					newCells[i, j].Row = i;
					newCells[i, j].Column = j;
					newCells[i, j].LocalWorldPosition = GetCellPosition(newCells[i, j], i, j);

					newCells[i, j].ForEveryElement(element => {
						element.pCell = newCells[i, j];
						element.SnapToCell();
					});
				}
			}
			cells = newCells;

			var newBordersCells = new BorderCell[BorderRows, BorderColumns];
			for(int i = 0; i < BorderRows; i++) {
				for(int j = 0; j < BorderColumns; j++) {
					newBordersCells[i, j] = bRight ? borders[j, BorderColumns - i - 1] : borders[BorderRows - j - 1, i];
					newBordersCells[i, j].Row = i;
					newBordersCells[i, j].Column = j;
					newBordersCells[i, j].LocalWorldPosition = GetBorderCellPosition(i, j);

					newBordersCells[i, j].ForEveryElement(element => {
						element.pCell = newBordersCells[i, j];
						element.SnapToCell();
					});
				}
			}
			borders = newBordersCells;
		}
		public ActiveCell GetActiveCell(Vector2 localPosition, bool bIncludeBoundaries = true) {
			
			// Adding half a cell rounds a position to the nearest cell centre. With size 1 and an
			// x offset of -2, x = 0 gives floor(2.5) = 2, the middle of five columns.
			int columnIndex = (int)Mathf.Floor((localPosition.x + this.WorldCellSize * 0.5f - this.CenterOffset.x) / this.WorldCellSize);
			int rowIndex = (int)Mathf.Floor((localPosition.y + this.WorldCellSize * 0.5f - this.CenterOffset.y) / this.WorldCellSize);
			
			if((rowIndex < 0) || (rowIndex > this.ActiveRows - 1)) return null;
			if((columnIndex < 0) || (columnIndex > this.ActiveColumns - 1)) return null;

			// Making sure no boundary cells are selected
			if(!bIncludeBoundaries) {
				if((rowIndex == 0) || (columnIndex == 0) || (rowIndex == this.ActiveRows - 1) || (columnIndex == this.ActiveColumns - 1)) {
					return null;

				}
			}

			return this.cells[rowIndex, columnIndex];
		}
		public ActiveCell GetActiveCell(int row, int column) {
			if(row < 0 || row >= this.ActiveRows) return null;
			if(column < 0 || column >= this.ActiveColumns) return null;

			return this.cells[row, column];
		}
		public BorderCell GetBorderCell(Vector2 localPosition) {
			
			// Requests an inner cell only, so all four orthogonal neighbours below exist and the
			// distance loop never meets null.
			ActiveCell ac = GetActiveCell(localPosition, false);
			if(ac is null) return null;

			List<ActiveCell> candidates = new List<ActiveCell>() {
				GetActiveCell(ac.Row - 1, ac.Column),
				GetActiveCell(ac.Row + 1, ac.Column),
				GetActiveCell(ac.Row, ac.Column - 1),
				GetActiveCell(ac.Row, ac.Column + 1),
			};

			ActiveCell nac = candidates[0];
			float distBest = float.MaxValue;

			for(int i = 0; i < candidates.Count; i++) {
				// The neighbour nearest to the point tells which side of ac the point leans
				// toward, and the border on that side is returned.
				float dist = (candidates[i].LocalWorldPosition - (Vector3)localPosition).sqrMagnitude;
				if(dist < distBest) {
					distBest = dist;
					nac = candidates[i];
				}
			}

			return GetBorderCellBetween(ac, nac);
		}
		public Cell GetAppropriateCell(Vector2 localPosition) {
			ActiveCell ac = GetActiveCell(localPosition, false);
			if(ac is null) return null;

			
			Vector3 diff = ac.LocalWorldPosition - (Vector3)localPosition;
			float diffX = Mathf.Abs(diff.x);
			float diffY = Mathf.Abs(diff.y);

			// Compares the larger axis offset from the cell centre with half a cell. With size 1,
			// an offset of 0.45 gives 0.9 and picks a border, while 0.4 gives 0.8 and keeps the
			// cell.
			float ratio = (diffX > diffY ? diffX : diffY) / (WorldCellSize * 0.5f);
			if(ratio > 0.85f) {
				return GetBorderCell(localPosition);
			}
			return ac;
		}
		public BorderCell GetBorderCell(int row, int column) {
			if(row < 0 || row >= this.BorderRows) return null;
			if(column < 0 || column >= this.BorderColumns) return null;

			return this.borders[row, column];
		}
		public BorderCell GetBorderCellBetween(ActiveCell c1, ActiveCell c2) {
			if(this.IsSwapAllowed(c1, c2)) {

				int rowIndicesDiff = c2.Row - c1.Row;
				int columnIndicesDiff = c2.Column - c1.Column;

				// Adds the step to the cell's own slot to land midway. The right neighbour of (1,
				// 1) gives slot (3, 4), and the neighbour at (2, 1) gives (4, 3).
				return this.borders[Mathf.Max(0, c1.Row * 2 + 1 + rowIndicesDiff), Mathf.Max(0, c1.Column * 2 + 1 + columnIndicesDiff)];
			}
			 
			return null;
		}
		public ActiveCell GetActiveCellInDirection(ActiveCell startCell, CellDirection direction, bool bIgnoreConnections = false) {
			ActiveCell targetCell = GetActiveCell(startCell.Row + CellDirectionToRow[(int)direction], startCell.Column + CellDirectionToColumn[(int)direction]);
			if(targetCell == null) return null;

			// Only Top and Bottom consult the border between the cells. Left, Right and diagonal
			// steps return the neighbour regardless of walls.
			if(!bIgnoreConnections) {
				if(direction == CellDirection.Top || direction == CellDirection.Bottom) {
					BorderCell bc = GetBorderCellBetween(startCell, targetCell);
					// An occupied border redirects the step. If it links to another border cell,
					// the result is the active cell that border's element connects to; otherwise
					// the way is closed and null comes back.
					if(bc != null && bc.IsOccupied) {
						if(bc.pConnectedBorderCell != null) return (ActiveCell)bc.pConnectedBorderCell.pBorderElement.ConnectedActiveCell;
						else return null;
					}
				}
			}

			return targetCell;
		}
		public BorderCell GetBorderCellInDirection(ActiveCell startCell, CellDirection direction) {
			// Diagonals have no single border between cells. An off-grid target makes
			// GetActiveCell return null, which IsSwapAllowed rejects, so sides facing out of the
			// grid also give null.
			if(direction == CellDirection.BottomLeft ||
				direction == CellDirection.BottomRight ||
				direction == CellDirection.TopLeft ||
				direction == CellDirection.TopRight
			) return null;
			return GetBorderCellBetween(startCell, GetActiveCell(startCell.Row + CellDirectionToRow[(int)direction], startCell.Column + CellDirectionToColumn[(int)direction]));
		}
		public ActiveCell GetActiveCellInDirectionFromBorderCell(BorderCell borderCell, CellDirection direction) {
			if(direction == CellDirection.BottomLeft ||
				direction == CellDirection.BottomRight ||
				direction == CellDirection.TopLeft ||
				direction == CellDirection.TopRight
			) return null;

			if(direction == CellDirection.Top || direction == CellDirection.Bottom) {
				// Top/Bottom only apply to even-row borders, which lie between two rows of cells;
				// Top is the cell whose row index is half the border row, Bottom the one below it,
				// null at row 0 (Top null on the topmost border row).
				if(borderCell.Row % 2 == 0) {
					int row			= (int)Mathf.Floor(borderCell.Row * 0.5f);
					int columnIndex = (int)Mathf.Floor(borderCell.Column * 0.5f);

					if(direction == CellDirection.Top) {
						return row == ActiveRows ? null : this.cells[row, columnIndex];
					}
					else {
						return row == 0 ? null : this.cells[row - 1, columnIndex];
					}
				}
			}

			// Mirrors the Top/Bottom case for even-column borders: border column 2k lies between
			// cell columns k - 1 (Left) and k (Right), with null past either edge. Border cells in
			// any other position fall through to null.
			if(direction == CellDirection.Left || direction == CellDirection.Right) {
				if(borderCell.Column % 2 == 0) {
					int column		= (int)Mathf.Floor(borderCell.Column * 0.5f);
					int rowIndex	= (int)Mathf.Floor(borderCell.Row * 0.5f);

					if(direction == CellDirection.Right) {
						return column == ActiveColumns ? null : this.cells[rowIndex, column];
					}
					else {
						return column == 0 ? null : this.cells[rowIndex, column - 1];
					}
				}
			}

			return null;
		}
		public Vector2 GetActiveCellPosition(int row, int column) {
			return new Vector2((column * this.WorldCellSize + this.CenterOffset.x), (row * this.WorldCellSize + this.CenterOffset.y));
		}
		public Vector2 GetBorderCellPosition(int row, int column) {
			// Halving the border index maps slot 2c + 1 back onto cell column c, and an even slot
			// 2c + 2 onto c + 0.5, the edge midway between two cells.
			return new Vector2((column * 0.5f - 0.5f) * this.WorldCellSize + this.CenterOffset.x, (row * 0.5f - 0.5f) * this.WorldCellSize + this.CenterOffset.y);
		}
		public Vector2 GetCellPosition(Cell cell, int row, int column) {
			if(cell is BorderCell) {
				return GetBorderCellPosition(row, column);
			}
			return GetActiveCellPosition(row, column);
		}
		/// <summary>
		/// Collects up to four borders around the cell. Sides facing outside the grid are left out
		/// because no neighbour cell exists there.
		/// </summary>
		public List<BorderCell> GetSurroundingBorderCells(ActiveCell cell) {
			List<BorderCell> list = new List<BorderCell>();

			BorderCell bc;
			bc = GetBorderCellInDirection(cell, CellDirection.Top); if(bc != null) list.Add(bc);
			bc = GetBorderCellInDirection(cell, CellDirection.Bottom); if(bc != null) list.Add(bc);
			bc = GetBorderCellInDirection(cell, CellDirection.Left); if(bc != null) list.Add(bc);
			bc = GetBorderCellInDirection(cell, CellDirection.Right); if(bc != null) list.Add(bc);

			return list;
		}
		public BorderCell GetOccupiedBorderInDirection(ActiveCell startCell, CellDirection direction) {
			BorderCell bc = GetBorderCellInDirection(startCell, direction);
			// Returns the border only when it is marked occupied and also holds a border element.
			if(bc != null && bc.IsOccupied && bc.pBorderElement != null) return bc;
			return null;
		}

		// Field utility methods
		public List<ActiveCell> GetValidInnerActiveCells() {
			// Skips the boundary ring, blocked cells and cells without elements, and collects the
			// rest in row-major order.
			List<ActiveCell> rs = new List<ActiveCell>();
			for(int i = 1; i < ActiveRows - 1; i++) {
				for(int j = 1; j < ActiveColumns - 1; j++) {
					ActiveCell cell = cells[i, j];
					if(cell.IsBlocked) continue;
					if(cell.numElements <= 0) continue;

					rs.Add(cell);
				}
			}
			return rs;
		}
		public void ForEveryActiveCell(Action<ActiveCell> action) {
			for(int i = 0; i < this.ActiveRows; i++) {
				for(int j = 0; j < this.ActiveColumns; j++) {
					action.Invoke(this.cells[i, j]);
				}
			}
		}
		/// <summary>
		/// The inner walkers skip the outermost ring of cells on every side, the ring that
		/// Deserialize marks as spawners.
		/// </summary>
		public void ForEveryActiveInnerCell(Action<ActiveCell> action) {
			for(int i = 1; i < this.ActiveRows - 1; i++) {
				for(int j = 1; j < this.ActiveColumns - 1; j++) {
					action.Invoke(this.cells[i, j]);
				}
			}
		}
		public void ForEveryActiveInnerCellInversed(Action<ActiveCell> action) {
			// Walks rows from ActiveRows - 2 down to row 1, the forward version's rows in reverse.
			for(int i = this.ActiveRows - 1 - 1; i >= 1; i--) {
				for(int j = 1; j < this.ActiveColumns - 1; j++) {
					action.Invoke(this.cells[i, j]);
				}
			}
		}
		public void ForEveryActiveBoundaryCell(Action<ActiveCell> action) {
			// Gathers the first and last columns and rows. The four corners appear twice and
			// Distinct drops the copies, so a 5×5 field yields 16 cells.
			List<ActiveCell> boundaryCells = GetEntireColumn(cells[0, 0]);
			boundaryCells.AddRange(GetEntireColumn(cells[0, ActiveColumns - 1]));
			boundaryCells.AddRange(GetEntireRow(cells[0, 0]));
			boundaryCells.AddRange(GetEntireRow(cells[ActiveRows - 1, 0]));
			boundaryCells = boundaryCells.Distinct().ToList();

			for(int i = 0; i < boundaryCells.Count; i++) {
				action.Invoke(boundaryCells[i]);
			}
		}
		/// <summary>
		/// Visits only edge slots: odd rows with even columns hold borders between horizontal
		/// neighbours, and even rows with odd columns hold those between vertical neighbours, rim
		/// edges included. A 2×2 field yields 6 + 6 = 12, every edge of its four cells, while
		/// corner and cell-centre slots are skipped.
		/// </summary>
		public void ForEveryBorderInnerCell(Action<BorderCell> action) {
			for(int i = 1; i < BorderRows; i += 2) {
				for(int j = 0; j < BorderColumns; j += 2) {
					action.Invoke(this.borders[i, j]);
				}
			}
			for(int i = 0; i < BorderRows; i += 2) {
				for(int j = 1; j < BorderColumns; j += 2) {
					action.Invoke(this.borders[i, j]);
				}
			}
		}


		// Cell Selectors
		public List<ActiveCell> GetRow(ActiveCell cell, int dir, bool bIncludeElement = true) {
			// Walks |dir| cells left (negative) or right (positive) of the cell, clipped at the
			// grid edge, and returns them in rising column order with the start cell at its own
			// place when included. Column 3 with dir -2 gives columns 1, 2, 3; column 3 with dir 2
			// on five columns gives 3, 4.
			List<ActiveCell> rs = new List<ActiveCell>();

			if(dir == 0) {
				if(bIncludeElement) rs.Add(cell);
				return rs;
			}

			if(bIncludeElement && (dir > 0)) {
				rs.Add(cell);
			}

			int row = cell.Row;	
			// The clamps turn an overshoot into a shortened or empty range rather than a bad
			// index. At the last column, from reaches ActiveColumns, and at column 0, to reaches
			// -1; either way the loop does not run.
			int from = Mathf.Clamp(cell.Column + (dir < 0 ? dir : 1), 0, ActiveColumns);
			int to = Mathf.Clamp(cell.Column + (dir < 0 ? -1 : dir), -1, ActiveColumns - 1);
			for(int column = from; column <= to; column++) {
				rs.Add(cells[row, column]);
			}

			if(bIncludeElement && (dir < 0)) {
				rs.Add(cell);
			}

			return rs;
		}
		public List<ActiveCell> GetColumn(ActiveCell cell, int dir, bool bIncludeElement = true) {
			// Works like GetRow along the column, ordering cells by rising row index.
			List<ActiveCell> rs = new List<ActiveCell>();

			if(dir == 0) {
				if(bIncludeElement) rs.Add(cell);
				return rs;
			}

			if(bIncludeElement && (dir > 0)) {
				rs.Add(cell);
			}


			int column = cell.Column;
			int from = Mathf.Clamp(cell.Row + (dir < 0 ? dir : 1), 0, ActiveRows);
			int to = Mathf.Clamp(cell.Row + (dir < 0 ? -1 : dir), -1, ActiveRows - 1);
			for(int row = from; row <= to; row++) {
				rs.Add(cells[row, column]);
			}

			if(bIncludeElement && (dir < 0)) {
				rs.Add(cell);
			}


			return rs;
		}
		public List<ActiveCell> GetEntireRow(ActiveCell cell) {
			return GetEntireRow(cell.Row);
		}
		public List<ActiveCell> GetEntireRow(int row) {
			List<ActiveCell> rs = new List<ActiveCell>();
			for(int column = 0; column < ActiveColumns; column++) {
				rs.Add(cells[row, column]);
			}
			return rs;
		}
		public List<ActiveCell> GetEntireColumn(ActiveCell cell) {
			return GetEntireColumn(cell.Column);
		}
		public List<ActiveCell> GetEntireColumn(int column) {
			List<ActiveCell> rs = new List<ActiveCell>();
			for(int row = 0; row < ActiveRows; row++) {
				rs.Add(cells[row, column]);
			}
			return rs;
		}

		/// <summary>
		/// Returns up to four orthogonal neighbours in the order below, above, left, right by
		/// index, skipping those off the grid.
		/// </summary>
		public List<ActiveCell> GetNeighbours(ActiveCell cell) {
			List<ActiveCell> rs = new List<ActiveCell>();

			int row = cell.Row;
			int column = cell.Column;

			if(row - 1 >= 0) {
				rs.Add(cells[row - 1, column]);
			}
			if(row + 1 < ActiveRows) {
				rs.Add(cells[row + 1, column]);
			}
			if(column - 1 >= 0) {
				rs.Add(cells[row, column - 1]);
			}
			if(column + 1 < ActiveColumns) {
				rs.Add(cells[row, column + 1]);
			}

			return rs;
		}
		/// <summary>
		/// Returns the non-busy orthogonal neighbours of the group, each once, leaving out members
		/// of the group itself. The parameter hides the cells field inside this method.
		/// </summary>
		public List<ActiveCell> GetDistinctNeighbours(List<ActiveCell> cells) {
			List<ActiveCell> rs = new List<ActiveCell>();

			for(int i = 0; i < cells.Count; i++) {
				List<ActiveCell> neighbours = GetNeighbours(cells[i]);
				for(int j = 0; j < neighbours.Count; j++) {
					if(!neighbours[j].IsBusy) rs.Add(neighbours[j]);
				}
			}
			// Distinct leaves one copy of each cell, so the single Remove per group member below
			// takes that member out entirely.
			rs = rs.Distinct().ToList();
			for(int i = 0; i < cells.Count; i++) {
				rs.Remove(cells[i]);
			}

			return rs;
		}
		/// <summary>
		/// A border shared by two cells in the list is found from both sides, so Distinct keeps
		/// only one copy.
		/// </summary>
		public List<BorderCell> GetDistinctBorders(List<ActiveCell> cells) {
			List<BorderCell> rs = new List<BorderCell>();
			for(int i = 0; i < cells.Count; i++) {
				rs.AddRange(GetOccupiedBorders(cells[i]));
			}
			rs = rs.Distinct().ToList();
			return rs;
		}

		public List<BorderCell> GetOccupiedBorders(ActiveCell startCell) {
			List<BorderCell> list = new List<BorderCell>();

			BorderCell temp = GetOccupiedBorderInDirection(startCell, CellDirection.Top); if(temp != null) list.Add(temp);
			temp = GetOccupiedBorderInDirection(startCell, CellDirection.Bottom); if(temp != null) list.Add(temp);
			temp = GetOccupiedBorderInDirection(startCell, CellDirection.Left); if(temp != null) list.Add(temp);
			temp = GetOccupiedBorderInDirection(startCell, CellDirection.Right); if(temp != null) list.Add(temp);

			return list;
		}

		// S/D
		public FieldData Serialize() {
			var data = new FieldData();
			// Stores the inner size, without the boundary ring, while the lists below include
			// boundary cells and every edge slot.
			data.numRows = ActiveRows - 2;
			data.numColumns = ActiveColumns - 2;

			ForEveryActiveCell(cell => {
				data.activeCells.Add(cell.Serialize());
			});

			ForEveryBorderInnerCell(cell => {
				data.borderCells.Add(cell.Serialize());
			});

			return data;
		}

		public void Deserialize(FieldData data) {

			// Marks the boundary cells as spawning, blocked cells before the saved data is
			// applied, so per-cell data read afterwards can override those flags. Every saved row
			// and column must lie inside this field, because an out-of-range lookup returns null.
			ForEveryActiveBoundaryCell(c => {
				c.IsSpawner = true;
				c.IsBlocked = true;
			});

			for(int i = 0; i < data.activeCells.Count; i++) {
				GetActiveCell(data.activeCells[i].row, data.activeCells[i].column)
					.Deserialize(data.activeCells[i]);
			}
			for(int i = 0; i < data.borderCells.Count; i++) {
				GetBorderCell(data.borderCells[i].row, data.borderCells[i].column)
					.Deserialize(data.borderCells[i]);
			}
		}
	}

	[Serializable]
	public class FieldData {
		public int numRows;
		public int numColumns;

		public List<ActiveCellData> activeCells;
		public List<BorderCellData> borderCells;

		public FieldData() {
			// The lists start empty so that Serialize can add to a fresh instance straight away.
			this.activeCells = new List<ActiveCellData>();
			this.borderCells = new List<BorderCellData>();
 		}

		public FieldData Clone() {
			// Builds new lists and fills them through each entry's own Clone, so the copy does not
			// share list objects with this instance.
			FieldData fd = new FieldData();
			fd.numRows = numRows;
			fd.numColumns = numColumns;

			fd.activeCells = new List<ActiveCellData>();
			for(int i = 0; i < this.activeCells.Count; i++) {
				fd.activeCells.Add(activeCells[i].Clone());
			}

			fd.borderCells = new List<BorderCellData>();
			for(int i = 0; i < this.borderCells.Count; i++) {
				fd.borderCells.Add(borderCells[i].Clone());
			}

			return fd;
		}
	}
}
