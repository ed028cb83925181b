/*
 * Makes tokens fall through the match-3 field. Clearing a cell only sets a flag, and LateUpdate
 * then scans every active cell once. The scan collects tokens that can drop into empty cells and
 * spawns into empty cells under a spawner; tokens that report a finished move are collected too.
 * De-duplicated candidates first try straight falls, then diagonal slides, and those that finished
 * moving and sit in an idle cell fire their landing event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Match3Framework.Components;
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public class MovableSystem : System<Movable>
  {
    /// <summary>
    /// Set by a cleared-cell event and reset after the next LateUpdate scan, so several clears in
    /// one frame cause a single scan.
    /// </summary>
    private bool bAnyClearCells;
    /// <summary>
    /// Tokens to try moving in the coming LateUpdate, filled by the scan and by finished movements,
    /// and replaced with a new list after each pass.
    /// </summary>
    private List<ActiveElement> candidates;
    /// <summary>
    /// Tokens whose movement ended since the last pass; a candidate in this list whose cell is not
    /// busy afterwards counts as landed.
    /// </summary>
    private List<ActiveElement> movingElements;

    static public MovableSystem Instance { get; protected set; }
    protected override void Awake()
    {
      base.Awake();
      candidates = new List<ActiveElement>();
      movingElements = new List<ActiveElement>();
    }

    public override void Init( M3Field field )
    {
      base.Init(field);
      Instance = this;

      field.onActiveCellCleared.AddListener(OnActiveCellClearedListener);
      field.onElementMovementOver.AddListener(OnElementMovementOverListener);
      bAnyClearCells = false;
    }

    public override void Clear()
    {
      base.Clear();
      Instance = null;
      
      candidates = null;
    }

    public void Update()
    {
      if ( activeComponents.Count == 0 )
      {
        return;
      }
             
      // Each component's UpdateMethod runs once per frame, and components that return true are
      // removed.
      activeComponents.RemoveAll( component => component.UpdateMethod() );

      IsBusy = activeComponents.Count != 0;
    }

    public void LateUpdate()
    {
      if ( bAnyClearCells )
      {
        field.ForEveryActiveCell( ( ActiveCell cell ) =>
        {
          // An empty, open, idle cell pulls from the cell above and from the two upper diagonals;
          // otherwise a receiver cell queues the idle token directly above it.
          if ( !cell.IsBlocked && cell.pToken == null && !cell.IsBusy )
          {
            ProcessAdjucentTokenSource( cell, CellDirection.Top );
            ProcessAdjucentTokenSource( cell, CellDirection.TopLeft );
            ProcessAdjucentTokenSource( cell, CellDirection.TopRight );
          }
          else
          {
            if ( cell.IsReceiver )
            {
              ActiveCell upCell = field.GetActiveCellInDirection( cell, CellDirection.Top, true );
              // Only a token that is also its cell's top element counts, so a token beneath
              // another element is not moved.
              if ( upCell != null && !upCell.IsBusy && upCell.pTopElement != null && upCell.pTopElement == upCell.pToken )
              {
                candidates.Add( upCell.pToken as ActiveElement );
              }
            }
          }
        }
        );
        bAnyClearCells = false;
      }

      if ( candidates.Count != 0 )
      {
        // A token can be added by both the scan and a movement-over event, so duplicates are
        // removed before any move is tried.
        candidates = candidates.Distinct().ToList();

        // Falls for every candidate are tried first, then slides, then landing checks, each as a
        // separate pass over the same list.
        for ( int i = 0; i < candidates.Count; i++ )
        {
          MoveElementDown( candidates[i].pCell as ActiveCell );
        }

        for ( int i = 0; i < candidates.Count; i++ )
        {
          MoveElementDiagonally( candidates[i].pCell as ActiveCell );
        }

        for ( int i = 0; i < candidates.Count; i++ )
        {
          // A token that finished a move and whose cell did not become busy again during this pass
          // has landed.
          if ( !candidates[i].pCell.IsBusy && movingElements.Contains( candidates[i] ) )
          {
            candidates[i].OnTokenLanded.Invoke();
          }
        }

        // Both lists start empty for the next frame.
        candidates = new List<ActiveElement>();
        movingElements = new List<ActiveElement>();
      }
    }

    private void MoveElementDown( ActiveCell startCell )
    {
      if ( startCell.IsBlocked || startCell.IsBusy || startCell.pToken == null || !startCell.pTopElement.IsMovable )
      {
        return;
      }

      // A wall below does not end things outright: if the wall holds a border element and the
      // active cell beyond it is free, that element is asked to pass the token through. Either
      // way, no ordinary fall happens.
      BorderCell cell = field.GetBorderCellInDirection( startCell, CellDirection.Bottom );
      if ( cell != null && cell.IsOccupied )
      {
        // Only into a free cell: passing onto a token would leave two in one cell.
        if ( !IsCellOccupied( field.GetActiveCellInDirection( startCell, CellDirection.Bottom, true ) ) )
          cell.pBorderElement.OnPassElementThrough.Invoke( startCell.pToken as IActiveElement );
        return;
      }

      ActiveCell destinationCell = field.GetActiveCellInDirection( startCell, CellDirection.Bottom, false );

      if ( startCell.IsSpawner || AllowedToMoveInDirection( startCell, CellDirection.Bottom ) )
      {
        // If the field forbids travel from start to destination, the token is first snapped to the
        // cell just above the destination, and then the cell change is raised.
        if ( !field.IsMovementAllowed( startCell, destinationCell ) )
        {
          startCell.pToken.SnapToCell( field.GetActiveCellInDirection( destinationCell, CellDirection.Top, true ) );
        }

        ( startCell.pToken as IActiveElement ).OnCellChange.Invoke( startCell, destinationCell );
      }
    }

    private void MoveElementDiagonally( ActiveCell startCell )
    {
      if ( startCell.IsBlocked || startCell.IsBusy || startCell.pToken == null || !startCell.pTopElement.IsMovable )
      {
        return;
      }

      bool bAllowedToMoveRight = AllowedToMoveInDirection( startCell, CellDirection.BottomRight );
      ActiveCell destinationCellRight = field.GetActiveCellInDirection( startCell, CellDirection.BottomRight, false );

      bool bAllowedToMoveLeft = AllowedToMoveInDirection( startCell, CellDirection.BottomLeft );
      ActiveCell destinationCellLeft = field.GetActiveCellInDirection( startCell, CellDirection.BottomLeft, false );

      if ( !bAllowedToMoveRight && !bAllowedToMoveLeft )
      {
        return;
      }

      // With both sides open, each is chosen with equal chance; for example, Random.value 0.3
      // picks left and 0.7 picks right.
      ActiveCell finalDestinationCell = ( bAllowedToMoveRight && bAllowedToMoveLeft ) ?
                                        ( ( UnityEngine.Random.value < .5f ) ? destinationCellLeft : destinationCellRight ) :

                                        ( bAllowedToMoveLeft ? destinationCellLeft : destinationCellRight );

      ( startCell.pToken as IActiveElement ).OnCellChange.Invoke( startCell, finalDestinationCell );
    }

    /// <summary>
    /// A straight fall needs only a free cell below. A diagonal slide needs a free, reachable
    /// target that cannot be fed from straight above: the cell above it is blocked, walled off or
    /// holds an immovable token. If the start cell is not fed from above, an idle empty cell above
    /// the target also qualifies.
    /// </summary>
    bool AllowedToMoveInDirection( ActiveCell startCell, CellDirection direction )
    {
      if ( direction == CellDirection.Bottom )
      {
        ActiveCell destinationCell = field.GetActiveCellInDirection( startCell, direction, false );
        return !IsCellOccupied( destinationCell );
      }
      else
      {
        ActiveCell destinationCell = field.GetActiveCellInDirection( startCell, direction, true );
        if ( IsCellOccupied( destinationCell ) )
        {
          return false;
        }

        if ( !field.IsMovementBlocked( startCell, destinationCell ) )
        {
          // Row + 1 is the row above (Top), the side tokens fall from.
          ActiveCell aboveStartCell =  field.GetActiveCell( startCell.Row + 1, startCell.Column );
          BorderCell borderCellStart = field.GetBorderCellBetween( startCell, aboveStartCell );

          // The start cell is being fed from above when the wall between them is empty and the
          // cell above is open and holds an idle token.
          bool bCandidateForLanding = !borderCellStart.IsOccupied && !aboveStartCell.IsBlocked && ( aboveStartCell.pToken != null && !aboveStartCell.IsBusy );
      
          ActiveCell aboveDestinationCell = field.GetActiveCell( destinationCell.Row + 1, destinationCell.Column );
          BorderCell borderCellDest = field.GetBorderCellBetween( destinationCell, aboveDestinationCell );

          if ( bCandidateForLanding )
          {
            // If the token above the start is immovable, the target also qualifies when the cell
            // above it is blocked, walled off or empty.
            if ( !aboveStartCell.pTopElement.IsMovable )
            {
              if ( aboveDestinationCell.IsBlocked || borderCellDest.IsOccupied || aboveDestinationCell.pToken == null )
              {
                return true;
              }
            }

            if ( aboveDestinationCell.pToken != null && aboveDestinationCell.pTopElement != null && !aboveDestinationCell.pTopElement.IsMovable )
            {
              return true;
            }

            return aboveDestinationCell.IsBlocked || borderCellDest.IsOccupied;
          }
          else
          {
            if ( aboveDestinationCell.pToken != null && aboveDestinationCell.pTopElement != null && !aboveDestinationCell.pTopElement.IsMovable )
            {
              return true;
            }                

            return aboveDestinationCell.IsBlocked || borderCellDest.IsOccupied || ( !aboveDestinationCell.IsBusy && aboveDestinationCell.pToken == null );            
          }
        }
      }
      return false;
    }

    bool IsCellOccupied( ActiveCell cell )
    {
      // A null cell counts as occupied, so nothing moves into it.
      if ( cell == null )
      {
        return true;
      }
      
      return cell.IsBlocked || cell.IsBusy || cell.pToken != null;
    }

    bool IsAppropriateSpawner( IActiveCell cell )
    {
      if ( cell == null )
      {
        return false;
      }

      return cell.IsSpawner;
    }

    void ProcessAdjucentTokenSource( ActiveCell startCell, CellDirection direction )
    {
      ActiveCell adjucentCell = field.GetActiveCellInDirection( startCell, direction, false );
      if ( adjucentCell == null )
      {
        return;
      }

      if ( !adjucentCell.IsBlocked && !adjucentCell.IsBusy && adjucentCell.pTopElement != null && adjucentCell.pToken == adjucentCell.pTopElement)
      {
        candidates.Add( adjucentCell.pToken as ActiveElement );
      }

      // Only the cell straight above can spawn: when it is a spawner and the empty cell is still
      // idle, a new element is spawned there and immediately sent down into the empty cell.
      if ( direction == CellDirection.Top && IsAppropriateSpawner( adjucentCell ) && !startCell.IsBusy && startCell.pToken == null )
      {
        Config.Instance.match3Data.SpawnProperElement( adjucentCell );
        ( adjucentCell.pToken as IActiveElement ).OnCellChange.Invoke( adjucentCell, startCell );
      }     
    }

    void OnActiveCellClearedListener( IActiveCell activeCell )
    {
      bAnyClearCells = true;
    }

    void OnElementMovementOverListener( IElement element )
    {
      if( !movingElements.Contains( element as ActiveElement ) )
      {
        movingElements.Add( element as ActiveElement );
      }
      
      if ( !candidates.Contains( element as ActiveElement ) )
      {
        candidates.Add( element as ActiveElement );
      }
    }
  }
}
