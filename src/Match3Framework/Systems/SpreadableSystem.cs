/*
 * Makes spreadable element types grow after each counted turn in which no element of that type was
 * destroyed. Init registers every Spreadable in the scene with a flag per type; turn start resets
 * all the flags, and OnSpreadableDestroyed sets one. When a counted turn finishes, each type whose
 * flag is unset picks one random neighbouring cell lacking that type and queues a copy of the
 * element's prefab. Update then inserts the queued copies, starts an uncounted turn and stays busy
 * for two seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LandeLor;
using Match3Framework.Components;
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public class SpreadableSystem : System<Spreadable>
  {
    static public SpreadableSystem Instance { get; private set; }
    public override void Init( M3Field field )
    {
      base.Init(field);
      Instance = this;

      field.onTurnStarted.AddListener(OnTurnStartedListener);
      field.onTurnFinished.AddListener(OnTurnFinishedListener);
      
      spreadableElementsAnyDestroyed = new Dictionary<ElementType, bool>();
      GrabActiveComponents();
    }

    public override void Clear()
    {
      base.Clear();
      Instance = null;
    }

    public void Update()
    {
      if ( IsBusy )
      {
        if ( objectsToAdd != null )
        {
          // The two-second busy window starts when the copies are inserted, not when they were
          // queued.
          timer = 2;
          foreach ( KeyValuePair<GameObject, ActiveCell> pair in objectsToAdd )
          {
            InsertElementObject( pair.Key, pair.Value );
          }
          objectsToAdd = null;

          // The follow-up turn is marked as not counting, so its own turn-finished event does not
          // spread again, and its turn start resets the destroyed flags.
          field.bTurnCounts = false;
          field.onTurnStarted.Invoke();
        }

        timer -= Time.deltaTime;
        if( timer < 0 )
        {
          IsBusy = false;
          Debug.Log( "not busy" );
        }
      }
    }

    void GrabActiveComponents()
    {
      Spreadable[] spreads = FindObjectsOfType<Spreadable>();

      for ( int i = 0; i < spreads.Length; i++ )
      {
        RegisterActiveComponent( spreads[i] );        
      }
    }

    public override void RegisterActiveComponent( Spreadable component )
    {
      base.RegisterActiveComponent(component);

      if ( !spreadableElementsAnyDestroyed.ContainsKey( component.pElement.ElementType ) )
      {
        spreadableElementsAnyDestroyed.Add( component.pElement.ElementType, false );
      }

      // Unlike the base class, registering leaves the system idle; it becomes busy only when
      // spreading has been queued.
      IsBusy = false;
    }

    public override void UnregisterActiveComponent( Spreadable component )
    {
      base.UnregisterActiveComponent(component);
    }

    #region Handlers

    void OnTurnStartedListener()
    {
      // Keys are copied to a list before any flag is reset, so the dictionary is not written while
      // it is being enumerated.
      List<ElementType> elements = new List<ElementType>();

      foreach ( KeyValuePair<ElementType, bool> pair in spreadableElementsAnyDestroyed )
      {
        elements.Add( pair.Key );          
      }

      for ( int i = 0; i < elements.Count; i++ )
      {
        spreadableElementsAnyDestroyed[ elements[i] ] = false;
      }
    }

    void OnTurnFinishedListener()
    {
      // Uncounted turns, such as rotations and the turn this system starts after inserting, never
      // spread.
      if ( !field.bTurnCounts )
      {
        return;
      }

      if ( activeComponents.Count == 0 )
      {
        return;
      }

      objectsToAdd = new Dictionary<GameObject, ActiveCell>();
      foreach ( KeyValuePair<ElementType, bool> pair in spreadableElementsAnyDestroyed )
      {
        // Only types with no element destroyed during the turn spread.
        if ( !spreadableElementsAnyDestroyed[pair.Key] )
        {
          // The shuffle randomizes which element of the type spreads; the first one found with a
          // free neighbour stops the search, so each type adds at most one element per turn.
          activeComponents.Shuffle();
          bool bStopSpreading = false;
          for (int j = 0; j < activeComponents.Count; j++)
          {
            if ( activeComponents[j].pElement.ElementType == pair.Key)
            {
              ActiveCell cell = activeComponents[j].pElement.pCell as ActiveCell;
              List<ActiveCell> neighbours = field.GetNeighbours(cell);
              
              for ( int k = 0; k < neighbours.Count; k++ )
              {
                if ( neighbours[k] == null || neighbours[k].IsBlocked )
                {
                  continue;
                }       

                if ( !neighbours[k].ContainsElementWithType( pair.Key ) )
                {
                  // The prefab is found from the parent's name with Unity's "(Clone)" instance
                  // suffix removed, if it has one.
                  string goName = activeComponents[ j ].transform.parent.name;
                  int cloneIndex = goName.IndexOf( "(Clone)" );
                  objectsToAdd.Add( Config.Instance.match3Data.GetElementPrefabByName( cloneIndex < 0 ? goName : goName.Substring( 0, cloneIndex ) ), neighbours[k] );
                  bStopSpreading = true;
                  break;
                }                
              }
            }
            if ( bStopSpreading )
            {
              break;
            }
          }
        }
      }

      if ( objectsToAdd.Count != 0 )
      {
        IsBusy = true;
      }      
    }

    void InsertElementObject( GameObject go, ActiveCell cell )
    {
      // For Default insertion, the cell's current token is killed first so the new element takes
      // its place; other insertion types leave the token where it is.
      if ( go.GetComponent<Element>().InsertionType == CellInsertion.Default )
      {
        if ( cell.pToken != null )
        {
          cell.pToken.Kill();
        }
      }
      cell.InsertElementFromGameObject( GameObjectFactory.Instantiate( go, false ) );
      field.onElementSpawned.Invoke( go );
    }

    public void OnSpreadableDestroyed( Spreadable spreadable )
    {
      spreadableElementsAnyDestroyed[spreadable.pElement.ElementType] = true;
    }    
    #endregion Handlers

    #region Fields

    Dictionary<ElementType, bool> spreadableElementsAnyDestroyed;
    /// <summary>
    /// Maps each prefab to the cell its copy goes into; null when nothing is waiting to be
    /// inserted.
    /// </summary>
    Dictionary<GameObject, ActiveCell> objectsToAdd; 

    float timer;
    #endregion Fields
  }
}
