/*
 * Finds and clears lines of same-colored tokens, hints at an available move, and reshuffles the
 * board when no move is left. Cells are queued through RegisterMatchCandidate or
 * RegisterMatchPair, and LateUpdate resolves them against the configured match shapes. It damages
 * neighbouring cells and borders, then starts one process per surviving shape and damages the
 * remaining matched elements. After each turn or shuffle, CheckMovePossibility either arms a
 * random hint timer, which Update turns into BeginMoveHint, or starts a shuffle. Init must run
 * first because it sets Instance, subscribes to the field events and rerolls random-colored tokens
 * before the first move check.
 */
using System.Collections.Generic;
using UnityEngine;
using Match3Framework.Components;
using Match3Framework.Processess;
using Match3Framework.Core;
using System;
using System.Linq;
using DG.Tweening;
using LandeLor;

namespace Match3Framework.Systems
{
	/// <summary>
	/// Singleton-style system over Matchable components; Instance is published in Init and cleared
	/// in Clear.
	/// </summary>
	public class MatchableSystem : System<Matchable>
	{
		#region Fields
		/// <summary>
		/// When true, queued candidates are only resolved on a frame where MovableSystem.Instance
		/// is not busy; when false they are resolved on the next LateUpdate.
		/// </summary>
		public bool bWaitForMovementsEnd;
		public GameObject shuffleMessagePrefab;

		/// <summary>
		/// Cells waiting to be tested for matches. Duplicates are never added, and the list is
		/// replaced with an empty one once LateUpdate has resolved it.
		/// </summary>
		private List<ActiveCell> candidates;
		/// <summary>
		/// Hint chosen by the last CheckMovePossibility or LockMoveHint; BeginMoveHint and
		/// EndMoveHint animate and reset its two cells.
		/// </summary>
		private PotentialMatchShape potentialMatchShape;
		/// <summary>
		/// Looping tweens of the two hinted tokens; both are set and killed together, so the null
		/// test on the first also covers the second.
		/// </summary>
		private Tween hintTween1, hintTween2;
		private string stack;

		/// <summary>
		/// Random delay range for the hint; each successful move check picks a value between its
		/// min and max.
		/// </summary>
		[MinMaxRange(1, 5)]
		public RangedFloat hintTimer;
		/// <summary>
		/// Remaining hint delay. A positive value means the hint is armed, and zero means it is
		/// disarmed.
		/// </summary>
		private float _hintTime;
		/// <summary>
		/// While set, CheckMovePossibility does nothing, so a hint placed by LockMoveHint is not
		/// replaced.
		/// </summary>
		public bool bLockMoveHint;

		/// <summary>
		/// Easing and duration of each element's tween back to its new cell after an animated
		/// shuffle.
		/// </summary>
		[Space(5)]
		public Ease shuffleEase;
		public float shuffleTime;

		//shuffle
		private Dictionary<IElement, ColorType> colorsStorage;
		/// <summary>
		/// Parallel lists filled by ShuffleElements: index i holds a shuffled cell, the element it
		/// held and that element's local position before shuffling, which the shuffle animation
		/// uses as the start point.
		/// </summary>
		private List<ActiveCell> cellsToSwap;
		private List<ActiveElement> elementsToSwap;
		private List<Vector3> previousElementsPositions;
		/// <summary>
		/// Result of the last ShuffleElements run; the delayed shuffle callback reads it to decide
		/// whether to animate.
		/// </summary>
		private bool bShuffleSuccessful;
		#endregion Fields



		#region Properties

		/// <summary>
		/// Set in Init and cleared in Clear, so it is null before Init runs and after Clear.
		/// </summary>
		public static MatchableSystem Instance { get; protected set; }

		#endregion Properties



		#region Methods

		public void LogLastSuccessfulStack()
		{
			Debug.Log(stack);
		}



		/// <summary>
		/// The candidate list is created here, so RegisterMatchCandidate and LateUpdate have a list
		/// before Init runs.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			candidates = new List<ActiveCell>();
			bLockMoveHint = false;
		}


		/// <summary>
		/// Random colors are rerolled before the first move check, so the hint or shuffle decision
		/// sees the final starting colors. That first check shuffles immediately without animation
		/// or shuffle events.
		/// </summary>
		public override void Init(M3Field field)
		{
			base.Init(field);

			Instance = this;

			EventManager.StartListening("OnShuffleField", OnShuffleField, LandeLor.EventType.SceneEvent, false);

			// Turn and shuffle ends re-run the move check. Turn starts, selections and shuffle
			// starts stop the hint.
			field.onTurnFinished.AddListener(() =>
			{
				CheckMovePossibility();
			});

			field.onTurnStarted.AddListener(() =>
			{
				EndMoveHint();
			});

			field.onInteractibleSelected.AddListener(() =>
			{
				EndMoveHint();
			});

			// Deselecting restarts the hint at once on the last chosen cells instead of waiting
			// for the timer.
			field.onInteractibleDeselected.AddListener(() =>
			{
				BeginMoveHint();
			});

			field.onShuffleStarted.AddListener(() =>
			{
				EndMoveHint();
			});

			field.onShuffleFinished.AddListener(() =>
			{
				CheckMovePossibility();
			});

			ProcessRandomColorTokens();
			CheckMovePossibility(true);
		}



		/// <summary>
		/// Drops the published instance and the candidate list together with the base system state.
		/// </summary>
		public override void Clear()
		{
			base.Clear();

			Instance = null;
			candidates = null;
		}



		/// <summary>
		/// Counts the armed hint delay down each frame. Once it crosses zero, the hint starts once
		/// and the timer stays at or below zero until rearmed.
		/// </summary>
		public void Update()
		{
			if (_hintTime > 0)
			{
				_hintTime -= Time.deltaTime;

				if (_hintTime <= 0)
				{
					BeginMoveHint();
				}
			}
		}

		//for some reason the tweens are not stopping
		private void OnDisable()
		{
			EndMoveHint();
		}



		/// <summary>
		/// Resolves the queued candidates in one pass. It collects every match shape, keeps only
		/// non-overlapping processes, and applies neighbour and border damage once over all matched
		/// cells before starting the processes.
		/// </summary>
		public void LateUpdate()
		{
			if (candidates.Count > 0)
			{
				// Candidates stay queued across frames while movement is required to end first and
				// MovableSystem is still busy.
				if (bWaitForMovementsEnd && !MovableSystem.Instance.IsBusy || bWaitForMovementsEnd == false)
				{
					List<ActiveCell> matchedCellsInAllProcesses = new List<ActiveCell>();
					List<MatchShapeProcess> matchShapeProcesses = new List<MatchShapeProcess>();

					// try find any matches
					for (int i = 0; i < candidates.Count; i++)
					{
						// Null entries can come from a registered element whose cell is not an
						// ActiveCell.
						if (candidates[i] == null || candidates[i].pToken == null)
							continue;

						// A token that can still fall is left out, since its position is not
						// final.
						if (!IsGrounded(candidates[i]))
							continue;

						// Every matching shape adds its cells to matchedCellsInAllProcesses, even
						// if its process is later dropped, so those cells still take damage below.
						MatchShape matchShape = GetMatchShape(field, candidates[i], matchedCellsInAllProcesses);

						if (matchShape != null)
						{
							//check intersections
							bool bRegisterCurrentProcess = true;

							//process = currently checked, matchShapeProcesses = all created processes
							for (int j = 0; j < matchShapeProcesses.Count; j++)
							{
								// Overlap is judged by shared cells. Of two overlapping shapes,
								// the one later in the configured matchShapes list wins; on equal
								// index the newer one replaces the older.
								if (matchShapeProcesses[j].matchedCells.Intersect(matchShape.lastCheckShapeCells).Any())
								{
									//intersection found

									//MatchShape in list is that shape that are needed to be changed
									int inListShapeIndex = Config.Instance.match3Data.matchShapes.IndexOf(matchShapeProcesses[j].matchShape);

									//curr is that new checked match all element are in. Existing shape or new matchShape
									//so we can compare index of matches to understand which shape is more BIG
									//to now regects B if A < B, then change A to B
                                    int currShapeIndex = Config.Instance.match3Data.matchShapes.IndexOf(matchShape);

									//compare position of child in matchShapes and 
									if (inListShapeIndex <= currShapeIndex)
									{
										// The replaced process is reported through
										// onMatchShapeProcess before it is removed; j is stepped
										// back so the next process is not skipped.
										field.onMatchShapeProcess.Invoke(matchShapeProcesses[j]);
										matchShapeProcesses.RemoveAt(j);
										j--;
									}
									else
									{
										bRegisterCurrentProcess = false;
										break;
									}
								}
							}

							// The process is built from the cells of this candidate's latest shape
							// check.
							if (bRegisterCurrentProcess)
								matchShapeProcesses.Add(matchShape.GetProcess(candidates[i], matchShape.lastCheckShapeCells));
						}
					}

					// With no process the queue is emptied, and no damage is applied.
					if (matchShapeProcesses.Count == 0)
					{
						candidates = new List<ActiveCell>();

						return;
					}

					//check matches containing new tokens
					bool bAnyNewTokensMatch = false;

					for (int i = 0; i < matchShapeProcesses.Count; i++)
					{
						if (matchShapeProcesses[i].matchShape != Config.Instance.match3Data.matchShapes[0])
						{
							bAnyNewTokensMatch = true;
							break;
						}
					}


					//find all removeable elements
					matchedCellsInAllProcesses =
						matchedCellsInAllProcesses
							.AsEnumerable<ActiveCell>()
							.Distinct()
							.ToList();

					//damage cells
					List<ActiveCell> neighbourCells =
						field.GetDistinctNeighbours(matchedCellsInAllProcesses);

					// Each distinct neighbour of the matched area takes one point of neighbour
					// damage, whatever the number of matched cells beside it.
					for (int i = 0; i < neighbourCells.Count; i++)
					{
						if (neighbourCells[i].pTopElement != null)
						{
							neighbourCells[i].pTopElement.OnNeighbourDamage.Invoke(1);
						}
					}

					//damage borders
					List<BorderCell> borderCells =
						field.GetDistinctBorders(matchedCellsInAllProcesses);

					for (int i = 0; i < borderCells.Count; i++)
					{
						if (borderCells[i].pBorderElement != null)
						{
							borderCells[i].pBorderElement.OnDamage.Invoke(1);
						}
					}

					//prevent destroying elements from processes, as those elements are destroyed with a process
					for (int i = 0; i < matchShapeProcesses.Count; i++)
					{
						// Cells owned by a started process are taken out of the free list so they
						// are not damaged twice. List.Remove deletes only one occurrence, so the
						// list is made distinct above.
						for (int j = 0; j < matchShapeProcesses[i].matchedCells.Count; j++)
						{
							matchedCellsInAllProcesses.Remove(matchShapeProcesses[i].matchedCells[j]);
						}
					}

					//start processes
					for (int i = 0; i < matchShapeProcesses.Count; i++)
					{
						// Processes start after neighbour and border damage, so that damage is
						// based on the cells as they were matched.
						matchShapeProcesses[i].Start();
					}

					//destroy free elements
					for (int i = 0; i < matchedCellsInAllProcesses.Count; i++)
					{
						// What is left are cells from shapes whose process lost an overlap; they
						// are damaged like a plain match.
						matchedCellsInAllProcesses[i].pTopElement.OnDamage.Invoke(1);
					}

					// A new list is assigned, not cleared in place.
					candidates = new List<ActiveCell>();
				}
			}
		}



		/// <summary>
		/// Checks the move possibility and begins hint or shuffle if necessary.
		/// </summary>
		/// <param name="bImmediate">If set to <c>true</c> shuffle will be done immediately.</param>
		private void CheckMovePossibility(bool bImmediate = false)
		{
			// A locked hint freezes the check entirely: no new hint, no timer and no shuffle.
			if (bLockMoveHint)
			{
				return;
			}
			
			//hint
			potentialMatchShape = GetPotentialMatchShape();

			//start appropriate process
			if (potentialMatchShape != null)
			{
				// A swap that forms a line was found; the hint starts after a random delay.
				_hintTime = UnityEngine.Random.Range(hintTimer.minValue, hintTimer.maxValue);
			}
			else
			{
				Debug.Log("no match shapes");
				
				//shuffle if no bonus combine is possible
				bool bAnyBonusMatches = false;

				// Fallback when no swap forms a line: a bonus beside a suitable neighbour counts
				// as a move. The return statements inside the lambda end only the current cell,
				// and the flag makes all later cells do nothing.
				field.ForEveryActiveInnerCell(cell =>
				{
					if (!bAnyBonusMatches && IsTopElementABonus(cell))
					{
						List<ActiveCell> neighbourCells =
							field.GetNeighbours(cell);

						for (int i = 0; i < neighbourCells.Count; i++)
						{
                            // A bonus that counts as a token needs another bonus next to it. Any
                            // other bonus also accepts an interactible, matchable neighbour.
                            if (cell.pTopElement.ElementType.bCountAsToken)
                            {
                                if (IsTopElementABonus(neighbourCells[i]))
                                {
                                    potentialMatchShape = new PotentialMatchShape();
                                    potentialMatchShape.originCell = cell;
                                    potentialMatchShape.swapCell = neighbourCells[i];
                                    _hintTime = UnityEngine.Random.Range(hintTimer.minValue, hintTimer.maxValue);
                                    bAnyBonusMatches = true;
                                    return;
                                }
                            }
                            else
                            {
                                Debug.Log("testing a star");
                                if (IsTopElementABonus(neighbourCells[i]) ||
                                    neighbourCells[i].pTopElement != null &&
                                    neighbourCells[i].pTopElement.IsInteractible &&
                                    neighbourCells[i].pTopElement.IsMatchable)
                                {
                                    Debug.Log("successful");
                                    potentialMatchShape = new PotentialMatchShape();
                                    potentialMatchShape.originCell = cell;
                                    potentialMatchShape.swapCell = neighbourCells[i];
                                    _hintTime = UnityEngine.Random.Range(hintTimer.minValue, hintTimer.maxValue);
                                    bAnyBonusMatches = true;
                                    return;
                                }
                            }
						}
					}
				});

				// No line and no bonus pair means no move exists. During Init the board is
				// rearranged at once; later it goes through the animated shuffle.
				if (!bAnyBonusMatches)
				{
					BeginShuffle(bImmediate);
				}
			}
		}



		/// <summary>
		/// True when the top element's type equals the type on any configured bonus prefab's
		/// Element; an empty cell is never a bonus.
		/// </summary>
		private bool IsTopElementABonus(ActiveCell cell)
		{
			for (int i = 0; i < Config.Instance.match3Data.bonusPrefabs.Length; i++)
			{
				if (cell.pTopElement != null &&
				    cell.pTopElement.ElementType ==
				    Config.Instance.match3Data.bonusPrefabs[i].GetComponent<Element>().ElementType)
					return true;
			}

			return false;
		}



		/// <summary>
		/// Tests every configured shape against the four runs around startCell and returns the last
		/// one whose Check passes, so list order ranks shapes. With a null matchedCells the call
		/// only queries: nothing is collected and no event is raised.
		/// </summary>
		private MatchShape GetMatchShape(M3Field field, ActiveCell startCell, List<ActiveCell> matchedCells = null)
		{
			//left - right
			List<ActiveCell> lcells = GetMatchesInDirection(field, startCell, CellDirection.Left);
			List<ActiveCell> rcells = GetMatchesInDirection(field, startCell, CellDirection.Right);

			//top - bottom
			List<ActiveCell> tcells = GetMatchesInDirection(field, startCell, CellDirection.Top);
			List<ActiveCell> bcells = GetMatchesInDirection(field, startCell, CellDirection.Bottom);

			MatchShape matchFound = null;

            // Each passing shape adds its cells and raises onPotentialMatchShape, not just the
            // returned one.
            for (int i = 0; i < Config.Instance.match3Data.matchShapes.Count; i++)
			{
				if (Config.Instance.match3Data.matchShapes[i].
					Check(startCell, lcells, rcells, tcells, bcells))
				{
					matchFound = Config.Instance.match3Data.matchShapes[i];
					if (matchedCells != null)
					{
						matchedCells.AddRange(matchFound.lastCheckShapeCells);
						field.onPotentialMatchShape.Invoke(startCell, matchFound);
					}
				}
			}

			return matchFound;
		}



		/// <summary>
		/// Walks outward from startCell and collects consecutive cells whose tokens are match-ready
		/// with it. It stops at the first cell that breaks the color, or at a cell that is still
		/// falling.
		/// </summary>
		private List<ActiveCell> GetMatchesInDirection(M3Field field, ActiveCell startCell, CellDirection direction)
		{
			List<ActiveCell> matchesInDirection = new List<ActiveCell>();

			ActiveCell currCell = field.GetActiveCellInDirection(startCell, direction);

			while (currCell != null)
			{
				if (!AreMatchReady(startCell, currCell))
				{
					break;
				}
				else
				{
					// A cell that is not grounded ends the run only if it is empty or movable. An
					// unmovable element counts even when nothing supports it.
					if (!IsGrounded(currCell) && (currCell.pTopElement == null || currCell.pTopElement.IsMovable))
					{
						break;
					}

					matchesInDirection.Add(currCell);
				}

				currCell = field.GetActiveCellInDirection(currCell, direction);
			}

			return matchesInDirection;
		}



		/// <summary>
		/// Both cells need top elements that are matchable and cells that are not busy.
		/// Matchability is read from the top element, but the color is read from the token.
		/// </summary>
		private bool AreMatchReady(ActiveCell c1, ActiveCell c2)
		{
			IElement e1 = c1.pTopElement;
			IElement e2 = c2.pTopElement;


			if (e1 == null || e2 == null)
			{
				return false;
			}

			return 
				e1.IsMatchable && e2.IsMatchable && !c1.IsBusy &&
				!c2.IsBusy && IsAColorMatch(c1.pToken, c2.pToken);
		}



		/// <summary>
		/// A cell counts as grounded unless its token could still fall. That is the case when there
		/// is no active cell below, or when the cell below is unblocked, empty and idle and the
		/// border between them is not occupied.
		/// </summary>
		private bool IsGrounded(ActiveCell cell)
		{
			var field = cell.pField;
			var curr = cell;
			ActiveCell downCell = field.GetActiveCellInDirection(curr, CellDirection.Bottom);

			if (downCell == null)
			{
				return false;
			}
			else
			{
				// Bottom cell is active, checking if there's no cell on fall way
				if (!downCell.IsBlocked &&
				    downCell.pToken == null &&
				    !downCell.IsBusy)
				{
					// Only this inner case reads the border; an occupied border holds the token in
					// place.
					BorderCell bottomCell =
						field.GetBorderCellBetween(curr, downCell);

					if (!bottomCell.IsOccupied)
					{
						return false;
					}
				}
			}

			return true;
		}



		/// <summary>
		/// Two null-safe tokens match when their colors are equal and not the configured noColor;
		/// two noColor tokens never match.
		/// </summary>
		private bool IsAColorMatch(IElement a, IElement b)
		{
			if (a == null || b == null)
			{
				return false;
			}

			return 
				a.ColorType == b.ColorType && a.ColorType != Config.Instance.match3Data.noColor;
		}



		/// <summary>
		/// Looks for three equal colors in a row in the given cells by counting consecutive
		/// matching neighbour pairs.
		/// </summary>
		private bool IsLineAPotentialMatch(List<ActiveCell> collection)
		{
			if (collection.Count < 3)
			{
				return false;
			}

			// For colors A A B B B the pair count goes 1, 0, 1, 2 and returns true. For A B A it
			// never passes 0, and fewer than three cells return false at once.
			int neighbourMatches = 0;
			for (int i = 1; i < collection.Count; i++)
			{
				if (IsAColorMatch(collection[i - 1].pToken, collection[i].pToken))
				{
					neighbourMatches++;
					if (neighbourMatches >= 2)
					{
						return true;
					}
				}
				else
				{
					neighbourMatches = 0;
				}
			}

			return false;
		}



		/// <summary>
		/// Stores every token's current color so that failed reroll attempts can restore the
		/// random-color markers before trying again.
		/// </summary>
		private void ProcessRandomColorTokens()
		{
			colorsStorage = new Dictionary<IElement, ColorType>();

			field.ForEveryActiveInnerCell(
				cell =>
				{
					if (cell.pToken != null)
					{
						colorsStorage.Add(cell.pToken, cell.pToken.ColorType);
					}
				});

			// Up to 10 passes; each pass uses one try.
			ProcessRandomColorTokensRecursive(10, colorsStorage);
		}



		/// <summary>
		/// Each pass rerolls all random-color tokens and then checks the whole board for any ready
		/// match. The first pass lowers numTries from 10 to 9 and logs attempt 1; if the tenth pass
		/// still leaves a match, numTries is 0 and the error is logged.
		/// </summary>
		private void ProcessRandomColorTokensRecursive(int numTries, Dictionary<IElement, ColorType> colorsStorage)
		{
			if (numTries > 0)
			{
				numTries--;

				field.ForEveryActiveInnerCell(
					cell =>
					{
						// Only tokens still marked with the random color are rerolled. The new
						// color is chosen from the right and top neighbours' colors.
						if (cell.pToken != null &&
						    cell.pToken.ColorType == Config.Instance.match3Data.randomColor &&
						    cell.pToken.ColorType != Config.Instance.match3Data.noColor)
						{
							var rightCell = field.GetActiveCellInDirection(cell, CellDirection.Right);
							var topCell = field.GetActiveCellInDirection(cell, CellDirection.Top);
							var rightCol = rightCell.pToken != null ? rightCell.pToken.ColorType : null;
							var topCol = topCell != null && topCell.pToken != null ? topCell.pToken.ColorType : null;

							cell.pToken.ColorType =
								Config.Instance.match3Data.GetRandomValidColorType(rightCol, topCol);

							// If the first pick forms a line through this cell, one second pick is
							// made with the current color also passed in.
							if (AnyLeftOrBottomMatches(cell))
							{
								cell.pToken.ColorType =
									Config.Instance.match3Data.GetRandomValidColorType(rightCol, topCol,
										cell.pToken.ColorType);
							}
						}
					});

				bool bAnyMatches = false;
				field.ForEveryActiveInnerCell(
					cell =>
					{
						if (!bAnyMatches)
						{
							if (cell.pToken == null ||
							    cell.pToken.ColorType == Config.Instance.match3Data.noColor)
							{
								return;
							}

							// Query-only shape test: no cells are collected and no event fires.
							MatchShape matchShape = GetMatchShape(field, cell);

							if (matchShape != null)
							{
								bAnyMatches = true;
							}
						}
					});

				// A failed attempt restores every stored color, which turns the rerolled tokens
				// back into random-color ones, and tries again.
				if (bAnyMatches && numTries > 0)
				{
					Debug.Log(this + " color shuffle attempt failed, numTries: " + (10 - numTries));

					foreach (var item in colorsStorage)
					{
						item.Key.ColorType = item.Value;
					}

					ProcessRandomColorTokensRecursive(numTries, colorsStorage);
				}
				else if (numTries <= 0)
				{
					Debug.LogError("Couldn't shuffle random colors...");
				}
				else
				{
					Debug.Log(this + " color shuffle successful, numTries: " + (10 - numTries));
				}
			}
			else
			{
				Debug.LogError("Couldn't shuffle random colors...");
			}
		}



		/// <summary>
		/// Tests the column and the row the field returns for this cell with -2 for three equal
		/// colors in a row. This is the line test used while placing or rerolling tokens.
		/// </summary>
		private bool AnyLeftOrBottomMatches(ActiveCell cell)
		{
			if (IsLineAPotentialMatch(field.GetColumn(cell, -2)))
				return true;
			if (IsLineAPotentialMatch(field.GetRow(cell, -2)))
				return true;

			return false;
		}



		/// <summary>
		/// Collects the shufflable cells and retries random placements of their elements until no
		/// lines form. It gives up after the 11th failed attempt, with bShuffleSuccessful left
		/// false and the elements where that attempt put them.
		/// </summary>
		private void ShuffleElements()
		{
			Debug.Log("ShuffleElements call");
			//fields
			cellsToSwap = new List<ActiveCell>();
			elementsToSwap = new List<ActiveElement>();
			previousElementsPositions = new List<Vector3>();

			field.ForEveryActiveInnerCell(
				cell =>
				{
					// Shufflability is read from the top element, but the stored element and
					// position come from the token.
					if (cell.pTopElement != null && cell.pTopElement.IsShuffelable)
					{
						cellsToSwap.Add(cell);

						elementsToSwap.Add(cell.pToken as ActiveElement);
						previousElementsPositions.Add(cell.pToken.Transform.localPosition);
					}
				});

			int shuffleAttempts = 0;
			bShuffleSuccessful = false;

			while (!bShuffleSuccessful)
			{
				bShuffleSuccessful = ShuffleAttempt(ref cellsToSwap, ref elementsToSwap);

				if (!bShuffleSuccessful)
				{
					Debug.Log("ShuffleAttempt failed" + ++shuffleAttempts);
					// The counter is pre-incremented in the log above, so this limit is passed on
					// the 11th failure.
					if (shuffleAttempts > 10)
					{
						//elements can't be shuffled, some of them should be destroyed
						Debug.LogError("Shuffle limit exceeded, refill method is not implemented yet...");

						return;
					}
				}
			}

			Debug.Log("Shuffle successful");
		}



		/// <summary>
		/// Tries one random placement of the elements into the cells. It returns false as soon as a
		/// cell cannot be filled without forming a line, or an untouched matchable cell already
		/// forms one.
		/// </summary>
		private bool ShuffleAttempt(ref List<ActiveCell> cells, ref List<ActiveElement> elements)
		{
			//empty
			for (int i = 0; i < cells.Count; i++)
			{
				// The listed cells are emptied first, so line checks during placement see only
				// newly placed elements, never the old layout.
				cells[i].pToken = null;
				cells[i].pTopElement = null;
			}

			//setup random elements
			List<ActiveElement> randomElements = new List<ActiveElement>();

			for (int i = 0; i < elements.Count; i++)
			{
				randomElements.Add(elements[i]);
			}

			// The copy is put in random order, leaving the caller's element list in its original
			// order for the later animation.
			randomElements.Shuffle();

			//put elements
			List<ActiveCell> cellsInnerRef = cells;
			// Lambdas cannot capture ref parameters, so the list is read through this local.
			bool bAlgorithmFailed = false;

			field.ForEveryActiveInnerCell(
				cell =>
				{
					if (!bAlgorithmFailed)
					{
						// Each element stays assigned to a cell, snapped to it, while its line
						// check runs. The first element that forms no line is kept, and the
						// remaining ones remain in the pool for later cells.
						if (cellsInnerRef.Contains(cell))
						{
							//cell should be removed somewhere in the process, just put some of our elements in it
							bool bWasAssigned = false;
							int i = 0;
							for (; i < randomElements.Count; i++)
							{
								//test the random element...
								cell.pToken = randomElements[i];
								cell.pTopElement = randomElements[i];
								randomElements[i].pCell = cell;
								randomElements[i].SnapToCell(cell);

								//and it's a match bummer, conitnue foreach
								if (AnyLeftOrBottomMatches(cell))
								{
									continue;
								}
								else
								{
									bWasAssigned = true;
									break;
								}
							}

							// On success i is the index of the chosen element; if the loop ran
							// out, i equals the pool size and the attempt fails.
							if (bWasAssigned)
							{
								randomElements.RemoveAt(i);
							}
							else
							{
								//whoops, it's the end of the algorithm
								bAlgorithmFailed = true;
							}
						}
						else
						{
							//we don't need to swap it's position, but just check if it will match
							if (cell.pTopElement != null && cell.pTopElement.IsMatchable &&
							    AnyLeftOrBottomMatches(cell))
							{
								//argh
								bAlgorithmFailed = true;
							}
						}
					}
				});

			// A failure leaves a partial layout, which the next attempt clears first.
			return !bAlgorithmFailed;
		}



		/// <summary>
		/// Gathers every swap that would complete a line, picks one at random, and checks it by
		/// trying it on the tokens.
		/// </summary>
		private PotentialMatchShape GetPotentialMatchShape()
		{
			List<PotentialSwap> potentialSwaps = new List<PotentialSwap>();

			// Scratch buffers shared by every AddPotentialSwapsInDirection call, so none are
			// allocated per cell.
			ActiveCell[] cellTriple = new ActiveCell[3];
			ColorType[] colorTriple = new ColorType[3];

			field.ForEveryActiveInnerCell(
				cell =>
				{
					if (!cell.IsBlocked && cell.pTopElement != null)
					{
						AddPotentialSwapsInDirection(cell, CellDirection.Right, cellTriple, colorTriple, ref potentialSwaps);
						AddPotentialSwapsInDirection(cell, CellDirection.Bottom, cellTriple, colorTriple, ref potentialSwaps);
					}
				});

            if (potentialSwaps.Count == 0)
            {
                return null;
            }

            // Random.Range with int arguments excludes the maximum, so any index from 0 to Count -
            // 1 can be picked.
            PotentialSwap randomSwap = potentialSwaps[UnityEngine.Random.Range(0, potentialSwaps.Count)];

            IElement temp1 = randomSwap.originCell.pToken;
            IElement temp2 = randomSwap.swapCell.pToken;

            // Only the token references are swapped, for the length of one query-only shape test,
            // and then put back, so the board is unchanged afterwards.
            randomSwap.originCell.pToken = temp2;
            randomSwap.swapCell.pToken = temp1;

            // The shape may be null, yet the hint is still returned with the two cells.
            MatchShape matchShape = GetMatchShape(field, randomSwap.originCell, null);

            randomSwap.originCell.pToken = temp1;
            randomSwap.swapCell.pToken = temp2;


            return new PotentialMatchShape
				{
					realMatchShape = matchShape,
					originCell = randomSwap.originCell,
					swapCell = randomSwap.swapCell
				};
		}



		/// <summary>
		/// Reads three consecutive cells from startCell in the given direction. If exactly one
		/// color differs, it records swaps that would bring a cell of the other color into the odd
		/// cell's place.
		/// </summary>
		private void AddPotentialSwapsInDirection(ActiveCell startCell,
			CellDirection direction, ActiveCell[] cellTriple, ColorType[] colorTriple, ref List<PotentialSwap> potentialSwaps)
		{
			cellTriple[0] = startCell;
			cellTriple[1] = field.GetActiveCellInDirection(startCell, direction);
			// A wall ends the line (no cell beyond it).
			cellTriple[2] = cellTriple[1] != null ? field.GetActiveCellInDirection(cellTriple[1], direction) : null;

			for (int i = 0; i < cellTriple.Length; i++)
			{
				// Any missing, blocked, empty or non-matchable cell of the three means no pattern
				// here.
				if (cellTriple[i] == null || cellTriple[i].IsBlocked || cellTriple[i].pToken == null ||
				    !cellTriple[i].pTopElement.IsMatchable)
				{
					return;
				}
			}

			colorTriple[0] = cellTriple[0].pToken.ColorType;
			colorTriple[1] = cellTriple[1].pToken.ColorType;
			colorTriple[2] = cellTriple[2].pToken.ColorType;

			ActiveCell swapCell = null;
			ColorType swapColorType = null;

			// The three color tests exclude each other, so at most one applies; equal or
			// all-different colors record nothing. Example going right with X A A: the odd cell X
			// may trade with its top, bottom or left neighbour when that neighbour is an A.
			if (colorTriple[0] != colorTriple[1] &&
				colorTriple[1] == colorTriple[2])
			{
				swapColorType = cellTriple[1].pToken.ColorType;
				swapCell = cellTriple[0];

				if (IsCellSwapValid(swapCell))
				{
					if (direction == CellDirection.Right)
					{
						//swap with top
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Top);
						//bottom
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Bottom);
						//left
						cellTriple[2] = field.GetActiveCellInDirection(swapCell, CellDirection.Left);
					}

					if (direction == CellDirection.Bottom)
					{
						//swap with left
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Left);
						//right
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Right);
						//top
						cellTriple[2] = field.GetActiveCellInDirection(swapCell, CellDirection.Top);
					}
				}
			}

			// Odd cell in the middle, as in A X A: only the two side neighbours can fill the gap,
			// and the third slot is cleared.
			if (colorTriple[1] != colorTriple[0] &&
				colorTriple[0] == colorTriple[2])
			{
				swapColorType = cellTriple[0].pToken.ColorType;
				swapCell = cellTriple[1];

				if (IsCellSwapValid(swapCell))
				{
					if (direction == CellDirection.Right)
					{
						//swap with top
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Top);
						//bottom
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Bottom);
						//nothing
						cellTriple[2] = null;
					}

					if (direction == CellDirection.Bottom)
					{
						//swap with left
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Left);
						//right
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Right);
						//nothing
						cellTriple[2] = null;
					}
				}
			}

			// Odd cell at the end, as in A A X: X may trade with its two side neighbours or the
			// cell beyond it.
			if (colorTriple[2] != colorTriple[0] &&
				colorTriple[0] == colorTriple[1])
			{
				swapColorType = cellTriple[0].pToken.ColorType;
				swapCell = cellTriple[2];

				if (IsCellSwapValid(swapCell))
				{
					if (direction == CellDirection.Right)
					{
						//swap with top
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Top);
						//bottom
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Bottom);
						//right
						cellTriple[2] = field.GetActiveCellInDirection(swapCell, CellDirection.Right);
					}

					if (direction == CellDirection.Bottom)
					{
						//swap with left
						cellTriple[0] = field.GetActiveCellInDirection(swapCell, CellDirection.Left);
						//right
						cellTriple[1] = field.GetActiveCellInDirection(swapCell, CellDirection.Right);
						//bottom
						cellTriple[2] = field.GetActiveCellInDirection(swapCell, CellDirection.Bottom);
					}
				}
			}

			//was the swap valid, or is it a bonus?
			if (swapCell != null &&
				swapCell.pTopElement != null &&
				swapCell.pTopElement.IsInteractible)
			{
				// A partner must hold a matchable token of the run's color, be interactible and
				// unblocked, and have an existing, unoccupied border between it and the odd cell.
				for (int i = 0; i < cellTriple.Length; i++)
				{
					ActiveCell curr = cellTriple[i];

					if (curr != null && 
						IsCellMatchValid(curr) && IsCellSwapValid(curr) &&
					    curr.pToken.ColorType == swapColorType)
					{
						//create a swap
						BorderCell border = field.GetBorderCellBetween(swapCell, curr);

						if (border != null && border.IsOccupied == false)
						{
							PotentialSwap potentialSwap = new PotentialSwap
							{
								originCell = swapCell,
								swapCell = curr
							};
							potentialSwaps.Add(potentialSwap);
						}
					}
				}
			}
		}



		/// <summary>
		/// Match validity is read from the token and excludes noColor; swap validity below is read
		/// from the top element.
		/// </summary>
		private bool IsCellMatchValid(ActiveCell cell)
		{
			return !cell.IsBlocked && cell.pToken != null &&
			    cell.pToken.IsMatchable && cell.pToken.ColorType != Config.Instance.match3Data.noColor;
		}



		private bool IsCellSwapValid(ActiveCell cell)
		{
			return !cell.IsBlocked && cell.pTopElement != null && cell.pTopElement.IsInteractible;
		}



	    /// <summary>
	    /// Forces the hint onto the given pair and freezes it until UnlockMoveHint. It requires a
	    /// non-null potentialMatchShape, whose two cells are overwritten in place.
	    /// </summary>
	    public void LockMoveHint(ActiveCell c1, ActiveCell c2)
	    {
            EndMoveHint();

	        potentialMatchShape.originCell = c1;
	        potentialMatchShape.swapCell = c2;

            BeginMoveHint();

	        bLockMoveHint = true;
	    }

        public void UnlockMoveHint()
        {
            bLockMoveHint = false;
        }

		/// <summary>
		/// Ends any running hint first, so only one pair of tweens is active.
		/// </summary>
		private void BeginMoveHint()
		{
			EndMoveHint();

		    // The stored hint cells may have lost their tokens since they were chosen, for example
		    // after a match. In that case a fresh hint is searched instead of animating.
		    if (potentialMatchShape.originCell == null || potentialMatchShape.originCell.pToken == null ||
		        potentialMatchShape.swapCell == null || potentialMatchShape.swapCell.pToken == null)
		    {
                CheckMovePossibility();
		        return;
		    }

            Transform origin = potentialMatchShape.originCell.pToken.Transform;
			Transform swap = potentialMatchShape.swapCell.pToken.Transform;
			
			// Each token moves a tenth of the way toward the other. For tokens one unit apart,
			// each shifts 0.1 and back.
			Vector3 toOriginDirection = (swap.localPosition - origin.localPosition) * 0.1f;
			Vector3 toSwapDirection = (origin.localPosition - swap.localPosition) * 0.1f;

			// Yoyo with -1 loops plays forever, each leg lasting tokenSwapTime, until EndMoveHint
			// kills it.
			hintTween1 =
				origin.DOLocalMove(origin.localPosition + toOriginDirection, Config.Instance.match3Data.tokenSwapTime)
					.SetLoops(-1, LoopType.Yoyo);

			hintTween2 =
				swap.DOLocalMove(swap.localPosition + toSwapDirection, Config.Instance.match3Data.tokenSwapTime)
					.SetLoops(-1, LoopType.Yoyo);
		}



		/// <summary>
		/// Disarms the timer even when no animation is running.
		/// </summary>
		private void EndMoveHint()
		{
			_hintTime = 0;

			if (hintTween1 != null)
			{
				hintTween1.Kill();
				hintTween2.Kill();
				hintTween1 = null;
				hintTween2 = null;

                // Killing a tween leaves the token where the tween stopped, so both hint tokens
                // are snapped again.
                if (potentialMatchShape != null)
                {
                    //this means we don't have to kill for example on level unload
                    potentialMatchShape.originCell.pToken.SnapToCell(null);
                    potentialMatchShape.swapCell.pToken.SnapToCell(null);
                }
			}
		}



		//shuffle
		private void BeginShuffle(bool bImmediate = false)
		{
            // An immediate shuffle only rearranges the elements. The animated path also marks the
            // system busy and raises the shuffle events.
            Debug.Log("SHUFFLE");
			if (bImmediate)
			{
				ShuffleElements();
			}
			else
			{
				// Busy stays set until EndShuffle; onShuffleStarted also stops the hint through
				// the Init listener.
				IsBusy = true;

				field.onShuffleStarted.Invoke();

				//message
				GameObject shuffleMessage = GameObjectFactory.Instantiate(shuffleMessagePrefab, false);
				// The prefab's scale is kept across the reparenting to the GUI canvas; the message
				// is placed over the field.
				Vector3 shuffleScale = shuffleMessage.transform.localScale;
				shuffleMessage.transform.SetParent(MissionType.Instance.guiVM.canvas.transform, false);
				shuffleMessage.transform.position = field.ParentTransform.position;
				shuffleMessage.transform.localScale = shuffleScale;

				//anims
				Vector3 localPos = field.ParentTransform.localPosition;

				//move in bulk
				Sequence delaySequence = DOTween.Sequence();
				// After a one-second pause the elements are rearranged; the animation and the
				// final EndShuffle follow from that callback.
				delaySequence.AppendInterval(1)
					.OnComplete(() =>
					{
						//shuffle elements and filter them
						ShuffleElements();

						//move only if shuffle was successful
						float shuffleOffset = 0;
						// Squared world distance between the corner cells (0, 0) and (ActiveRows,
						// ActiveColumns), passed to every SwapInfo.
						float shuffleRelativeMagnitude = (field.ParentTransform.TransformPoint(field.GetActiveCellPosition(field.ActiveRows, field.ActiveColumns)) -
						                                  field.ParentTransform.TransformPoint(
							                                  field.GetActiveCellPosition(0, 0))).sqrMagnitude;

						// Stays 0 when the shuffle failed, so EndShuffle then runs at once without
						// animation.
						float maxShuffleTime = 0;

						if (bShuffleSuccessful)
						{
							//setup additive offset before sequence
							List<SwapInfo> swapInfos = new List<SwapInfo>();

							for (int i = 0; i < elementsToSwap.Count; i++)
							{
								swapInfos.Add(new SwapInfo(elementsToSwap[i], previousElementsPositions[i],
									elementsToSwap[i].Transform.localPosition, shuffleRelativeMagnitude));
							}

							// Sorts by each SwapInfo's relativeMagnitude, largest first.
							swapInfos.Sort((x, y) =>
							{
								if (x.relativeMagnitude > y.relativeMagnitude)
								{
									return -1;
								}
								else if (x.relativeMagnitude < y.relativeMagnitude)
								{
									return 1;
								}
								else
								{
									return 0;
								}
							});

							for (int i = 0; i < swapInfos.Count; i++)
							{
								// Placement already snapped each element to its new cell, so it is
								// put back at its old position and tweened to the new one.
								swapInfos[i].element.Transform.localPosition = swapInfos[i].startPos;
								swapInfos[i].element.Transform.DOLocalMove(swapInfos[i].endPos, shuffleTime)
									.SetEase(shuffleEase);

								shuffleOffset += 0.01f;
								maxShuffleTime = Mathf.Max(maxShuffleTime, shuffleTime);
							}
						}

						//second sequence
						Sequence secondSequence = DOTween.Sequence();
						// Waits for the element tweens, all of which last shuffleTime, before
						// finishing.
						secondSequence.AppendInterval(maxShuffleTime)
							.OnComplete(() =>
							{
								Debug.Log("end shuffle");

								EndShuffle();
							});
					});
			}
		}



		/// <summary>
		/// onShuffleFinished re-runs the move check, which can start another shuffle if the new
		/// layout still has no move.
		/// </summary>
		private void EndShuffle()
		{
			IsBusy = false;

			field.onShuffleFinished.Invoke();
		}



		//com
		public void RegisterMatchCandidate(Matchable component)
		{
			// Queues the cell of the component's element once; if it is not an ActiveCell, a null
			// entry is queued and LateUpdate skips it.
			if (!candidates.Contains(component.pElement.pCell as ActiveCell))
				candidates.Add(component.pElement.pCell as ActiveCell);
		}



		/// <summary>
		/// The first configured pair whose Check passes handles the swap at once. Without one, both
		/// cells wait for LateUpdate's normal line matching.
		/// </summary>
		public void RegisterMatchPair(ActiveCell c1, ActiveCell c2)
		{
			MatchPair matchPair = null;
			
			for (int i = 0; i < Config.Instance.match3Data.matchPairs.Count; i++)
			{
				if (Config.Instance.match3Data.matchPairs[i].Check(c1, c2))
				{
					matchPair = Config.Instance.match3Data.matchPairs[i];
					break;
				}
			}

			if (matchPair != null)
			{
				EventManager.TriggerEvent("OnMatchPairSuccessful");
				matchPair.GetProcess(c1, c2).Start();
			}
			else
			{
				//candidates
				if (!candidates.Contains(c1))
				{
					candidates.Add(c1);
				}

				if (!candidates.Contains(c2))
				{
					candidates.Add(c2);
				}
			}
		}

		#endregion

		/// <summary>
		/// Reacts to the scene event subscribed in Init with an animated shuffle.
		/// </summary>
		private void OnShuffleField()
		{
			EndMoveHint();
			BeginShuffle();
		}
	}
}
