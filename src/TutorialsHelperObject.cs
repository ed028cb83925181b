/*
 * Public actions and checks for tutorial steps on a match-3 board. It raises cells and UI objects
 * above the rest, marks cells to be skipped by raycasts, locks move hints, drives a helper cursor,
 * and toggles a mask and game input. It also reports the current level, the character and whether
 * the last turn counted. Cells are addressed by row and column, given as ints or as a "row_column"
 * string, and resolved through the field controller. Cursor paths are built with
 * Cursor_BeginPoints, then Cursor_AddPoint calls, then Cursor_SwipeByPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

using LandeLor;
using LandeLor.ReactiveUI;

using Match3Framework;
using Match3Framework.Core;
using Match3Framework.Systems;

using DG.Tweening;

public class TutorialsHelperObject : MonoBehaviour {

    /// <summary>
    /// Sorting layer IDs: highlighted cell elements move to the top layer, are returned to the
    /// default layer, and highlighted UI objects use the GUI layer.
    /// </summary>
    [SortingLayer]
    public int topSortingLayer;
    [SortingLayer]
    public int defaultSortingLayer;
    [SortingLayer]
    public int defaultGUISortingLayer;

    public HelperCursor helperCursor;
    public GameObject mask;

    public VM_Dialogue dialogueVM;
    public VM_Character characterVM;

    /// <summary>
    /// Created by Cursor_BeginPoints and filled by Cursor_AddPoint; it stays null until
    /// Cursor_BeginPoints runs.
    /// </summary>
    List<Vector3> cursorPoints;
    public List<ActiveCell> highlightedCells = new List<ActiveCell>();

    /// <summary>
    /// The cursor and the mask start hidden.
    /// </summary>
    void Awake()
    {
        helperCursor.Hide();
        mask.SetActive(false);
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // Each left click is broadcast as the "OnMouseDown" event; because this runs in
        // LateUpdate, it comes after every Update of the frame.
        if ( Input.GetMouseButtonDown(0) )
        {
            EventManager.TriggerEvent( "OnMouseDown" );
        }
    }

    #region getters/setters
    /// <summary>
    /// Parses a key such as "3_5" into row 3 and column 5 around its first underscore. A
    /// non-numeric part, or a cell that does not exist, logs an error and returns null.
    /// </summary>
    ActiveCell GetCell( string row_column )
    {
        int row;
        if( !int.TryParse( row_column.Substring(0, row_column.IndexOf("_")), out row ) )
        {
            Debug.LogError( this + " cannot parse row_column:" + row_column );
            return null;
        }
        int column;
        if( !int.TryParse( row_column.Substring( row_column.IndexOf("_") + 1 ), out column ) )
        {
            Debug.LogError( this + " cannot parse row_column:" + row_column );
            return null;
        }

        ActiveCell cell = FieldController.Instance.GetField().GetActiveCell( row, column );
        if ( cell != null ) return cell;

        Debug.LogError( this + " cannot find cell of " + row_column );
        return null;
    }
    ActiveCell GetCell( int row, int column )
    {
        ActiveCell cell = FieldController.Instance.GetField().GetActiveCell( row, column );
        if ( cell != null ) return cell;

        Debug.LogError( this + " cannot find cell of " + row + "," + column );
        return null;
    }
    /// <summary>
    /// Converts the cell's local position to world space through the field's parent transform; on
    /// failure, point is zero and false is returned.
    /// </summary>
    bool GetCellPosition( string row_column, out Vector3 point )
    {
        ActiveCell cell = GetCell( row_column );
        if ( cell != null )
        {
            point = cell.pField.ParentTransform.TransformPoint(cell.LocalWorldPosition);
            return true;
        }
        point = Vector3.zero;
        return false;
    }
    bool GetCellPosition( int row, int column, out Vector3 point )
    {
        ActiveCell cell = GetCell( row, column );
        if ( cell != null )
        {
            point = cell.pField.ParentTransform.TransformPoint(cell.LocalWorldPosition);
            return true;
        }
        point = Vector3.zero;
        return false;
    }
	#endregion
    public void EnableGameInput()
    {
        MissionType.Instance.EnableInput();
    }
    public void DisableGameInput()
    {
        MissionType.Instance.DisableInput();
    }
    public void EnableGameSystems()
    {
    }
    public void DisableGameSystems()
    {
    }
    public void PauseGame()
    {
    }
    public void UnpauseGame()
    {
    }
    public void Mask_SetActive( bool value )
    {
        mask.SetActive(value);
    }
    /// <summary>
    /// Lifts every element of the cell to the top sorting layer through a SortingGroup, reusing an
    /// existing group or adding one, and records the cell for DehighlightCells.
    /// </summary>
    public void HighlightCell( int row, int column )
    {
        ActiveCell cell = GetCell( row, column );
        if ( cell != null )
        {
            highlightedCells.Add( cell );
            cell.ForEveryElement( delegate( IElement element )
            {
                SortingGroup sortingGroup = element.Transform.gameObject.GetComponent<SortingGroup>(); 
                if ( !sortingGroup ) sortingGroup = element.Transform.gameObject.AddComponent<SortingGroup>();
                sortingGroup.sortingLayerID = topSortingLayer;
            } );
        }
    }
    /// <summary>
    /// Every SortingGroup found on the elements of a tracked cell is set back to the default layer
    /// and removed at once.
    /// </summary>
    public void DehighlightCells()
    {
        for ( int it = 0; it < highlightedCells.Count; it++ )
        {
            highlightedCells[it].ForEveryElement( delegate( IElement element )
            {
                SortingGroup sortingGroup = element.Transform.gameObject.GetComponent<SortingGroup>(); 
                if ( sortingGroup )
                {
                    sortingGroup.sortingLayerID = defaultSortingLayer;
                    DestroyImmediate( sortingGroup );
                }
            } );
        }
        // A new list replaces the old one, so the next round of highlights starts empty.
        highlightedCells = new List<ActiveCell>();
    }
    /// <summary>
    /// Adds the cell to the interaction system's list of cells that raycasts skip; DeselectCells
    /// replaces that list with an empty one.
    /// </summary>
    public void SelectCell( int row, int column )
    {
        InteractibleSystem.Instance.cellsToIgnoreRaycast.Add( GetCell( row, column ) );
    }
    public void DeselectCells()
    {
        InteractibleSystem.Instance.cellsToIgnoreRaycast = new List<ActiveCell>();
    }
    /// <summary>
    /// After timeout seconds, a DOTween sequence locks the move hint to the two cells; the cells
    /// are looked up when the delay ends, not when it is scheduled.
    /// </summary>
    public void MoveHint_Lock( int row1, int column1, int row2, int column2, float timeout )
    {
        Sequence sequence = DOTween.Sequence();
        sequence.AppendInterval( timeout ).OnComplete( delegate()
        {
            MatchableSystem.Instance.LockMoveHint( GetCell( row1, column1 ), GetCell( row2, column2 ) );
        } );
    }
    public void MoveHint_Unlock()
    {
        MatchableSystem.Instance.UnlockMoveHint();
    }
    public void Cursor_BeginPoints()
    {
        cursorPoints = new List<Vector3>();
    }
    public void Cursor_AddPoint( int row, int column )
    {
        Vector3 position;
        if ( GetCellPosition( row, column, out position ) )
        {
            cursorPoints.Add( position );
        }
        else
        {
            Debug.LogError( this + " couldn't add point " + row + "," + column );
        }
    }
    /// <summary>
    /// Passes the collected points to the cursor as an array; Cursor_BeginPoints must have run
    /// first.
    /// </summary>
    public void Cursor_SwipeByPoints()
    {
        helperCursor.SwipeByPoints( cursorPoints.ToArray() );
    }
    public void Cursor_PointAtCell( int row, int column, bool bRightSide )
    {
        Vector3 position;
        if ( GetCellPosition( row, column, out position ) )
        {
            helperCursor.PointAt( position, bRightSide);
        }
        else
        {
            Debug.LogError( this + " couldn't use point " + row + "," + column );
        }
    }
    /// <summary>
    /// The argument is cast with as, so it has to be a GameObject.
    /// </summary>
    public void Cursor_PointAtGameObject( UnityEngine.Object gameObject, bool bRightSide )
    {
        helperCursor.PointAt( ( gameObject as GameObject ).transform.position, bRightSide );
    }
    public void Cursor_PointAtBonusItem( BonusItem item, bool bRightSide )
    {
        GameObject bonusButton = FindBonusItem( item );
        if ( bonusButton != null )
        {
            Cursor_PointAtGameObject( bonusButton, bRightSide );
        }
    }
    public void Cursor_Hide()
    {
        helperCursor.Hide();
    }
    /// <summary>
    /// Returns false when no level is current; otherwise it compares the current level's globalNum.
    /// </summary>
    public bool CurrentLevelIs( int num )
    {
        if ( VM_Level.current == null ) return false;
        return VM_Level.current.globalNum.Value == num;
    }
    public bool GameCharacterIs(GameCharacter character)
    {
        return GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter == character;
    }
    public bool WasLastTurnReal()
    {
        return FieldController.Instance.GetField().bTurnCounts;
    }
    /// <summary>
    /// Gives the object its own Canvas with overridden sorting on the GUI layer at order 99, so it
    /// draws above lower-ordered canvases on that layer. A GraphicRaycaster is added so its
    /// graphics can still be raycast.
    /// </summary>
    public void HighlightUIGameObject( UnityEngine.Object gameObject )
    {
        Canvas canvas = ( gameObject as GameObject ).AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerID = defaultGUISortingLayer;
        canvas.sortingOrder = 99;
        ( gameObject as GameObject ).AddComponent<GraphicRaycaster>();
    }
    /// <summary>
    /// The GraphicRaycaster depends on the Canvas, so it is removed first; Destroy takes effect at
    /// the end of the frame.
    /// </summary>
    public void DehighlightUIGameObject( UnityEngine.Object gameObject )
    {
        GraphicRaycaster graphicRaycaster = ( gameObject as GameObject ).GetComponent<GraphicRaycaster>();
        if ( graphicRaycaster != null )
        {
            Destroy( graphicRaycaster );
        }
        Canvas canvas = ( gameObject as GameObject ).GetComponent<Canvas>();
        if ( canvas != null )
        {
            Destroy( canvas );
        }
    }
    public void HighlightBonusItem( BonusItem item )
    {
        GameObject bonusButton = FindBonusItem( item );
        if ( bonusButton != null )
        {
            HighlightUIGameObject( bonusButton );
        }
    }
    public void DehighlightBonusItem( BonusItem item )
    {
        GameObject bonusButton = FindBonusItem( item );
        if ( bonusButton != null )
        {
            DehighlightUIGameObject( bonusButton );
        }
    }
    /// <summary>
    /// Scans every ContextProvider in the scene for one whose context is a VM_BonusItem holding
    /// this item, and returns its GameObject, or null if there is none.
    /// </summary>
    GameObject FindBonusItem( BonusItem item )
    {
        ContextProvider[] contexts = FindObjectsOfType<ContextProvider>();
        for ( int it = 0; it < contexts.Length; it++ )
        {
            if ( contexts[it].context is VM_BonusItem && ( contexts[it].context as VM_BonusItem ).data == item )
            {
                return contexts[it].gameObject;
            }
        }
        return null;
    }
    public void FillCharacterBarByThird()
    {
        GenericCollectionSigleton<MyGameSettings>.Instance.gameCharacter.Boost(false);
    }
    /// <summary>
    /// Locks character selection only when the settings hold a forced character.
    /// </summary>
    public void LockCharacter()
    {
        if ( GenericCollectionSigleton<MyGameSettings>.Instance.forcedGameCharacter != null )
        {
            characterVM.bSelectionLocked.Value = true;
        }
    }
    public void UnlockCharacter()
    {
        characterVM.UnlockCharacter();
    }
}
