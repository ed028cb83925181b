/*
 * Turns the whole field by 90 degrees in response to the rotate-left and rotate-right scene
 * events. Starting a turn tweens the field's parent transform, pulses its scale, keeps
 * non-rotatable elements upright and sets a timer; further requests are ignored while IsBusy. When
 * the timer runs out, the visual rotation is reset and the field's cell data is rotated. Element
 * orientations are then corrected, and empty or receiver cells are reported as cleared so the fall
 * pass rescans the field.
 */
using UnityEngine;
using LandeLor;
using DG.Tweening;
using Match3Framework.Components;
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public class RotationSystem : System<IElementComponent>
  {
    private bool bRotateRight;
    private Vector3 rotationAxis;
    private Vector3 rotationAxisInversed;

    /// <summary>
    /// Seconds left until the turn finishes; after finishing it is set to float.MaxValue so it
    /// cannot run out again before the next start.
    /// </summary>
    private float timer;

    private void Awake()
    {
    }

    public void Update()
    {
      if ( IsBusy )
      {
        timer -= Time.deltaTime;
        if ( timer <= 0f )
        {
          FinishRotationProcess();
          timer = float.MaxValue;
        }
      }
    }

    public void LateUpdate()
    {

    }

    public override void Init( M3Field field )
    {
      base.Init(field);
      
      EventManager.StartListening("OnRotateFieldLeft", RotateLeft, LandeLor.EventType.SceneEvent, false);
      EventManager.StartListening("OnRotateFieldRight", RotateRight, LandeLor.EventType.SceneEvent, false);
    }

    void RotateLeft()
    {
      if ( IsBusy )
      {
        return;
      }
      
      StartRotationProcess(false);
    }

    void RotateRight()
    {
      if ( IsBusy )
      {
        return;
      }

      StartRotationProcess( true );
    }

    void StartRotationProcess( bool bRotateRight )
    {
      // The turn is marked as not counting before turn start is raised; SpreadableSystem, for one,
      // skips its turn-finished work when bTurnCounts is false.
      field.bTurnCounts = false;
      field.onTurnStarted.Invoke();

      this.bRotateRight = bRotateRight;
      // Right turns use Vector3.back and left turns use Vector3.forward as the axis of the +90
      // degree rotation.
      rotationAxis = bRotateRight ? Vector3.back : Vector3.forward;
      rotationAxisInversed = rotationAxis * -1;
      Quaternion newRotation = Quaternion.AngleAxis( 90.0f, rotationAxis ) * field.ParentTransform.localRotation;

      field.ParentTransform.DOLocalRotateQuaternion( newRotation, Config.Instance.match3Data.rotationTime).SetEase(Config.Instance.match3Data.rotationEaseType);

      Sequence seq = DOTween.Sequence();
      // The scale pulse takes two halves of rotationTime, going to localScale.x times
      // rotationDownScale and then back; for example, 0.4 s with a scale of 1 and 0.8 gives 0.2 s
      // down to 0.8 and 0.2 s back up to 1.
      seq.Append( field.ParentTransform.DOScale( field.ParentTransform.localScale.x * Config.Instance.match3Data.rotationDownScale,
                                                 Config.Instance.match3Data.rotationTime * 0.5f ).SetEase( Config.Instance.match3Data.rotationDownScaleEaseIn) );
      
      seq.Append(field.ParentTransform.DOScale(field.ParentTransform.localScale.x,
                                                 Config.Instance.match3Data.rotationTime * 0.5f).SetEase(Config.Instance.match3Data.rotationDownScaleEaseOut));

      field.ForEveryActiveInnerCell( ( ActiveCell cell ) =>
                                     {
                                       cell.ForEveryElement( (IElement element ) =>
                                                             {
                                                               if ( !element.IsRotatable )
                                                               {
                                                                 // Tweening the world rotation of non-rotatable
                                                                 // elements to identity keeps them upright while
                                                                 // their parent turns.
                                                                 element.Transform.DORotateQuaternion(Quaternion.identity,
                                                                                                      Config.Instance.match3Data.rotationTime).SetEase(Config.Instance.match3Data.rotationEaseType);
                                                               }
                                                             } );

    } );

      // Two fixed time steps beyond rotationTime give the tweens room to finish before everything
      // is snapped; for example, 0.4 s plus 2 × 0.02 s gives 0.44 s.
      timer = Config.Instance.match3Data.rotationTime + Time.fixedDeltaTime * 2;
      IsBusy = true;
    }

    void FinishRotationProcess()
    {
      // The parent is snapped back to no rotation, and the turn is applied to the field's cell
      // data through Rotate instead.
      field.ParentTransform.localRotation = Quaternion.identity;

      field.Rotate( bRotateRight );

      field.ForEveryActiveCell( ( ActiveCell cell ) =>
                                {
                                  cell.ForEveryElement( ( IElement element ) =>
                                                        {
                                                          if ( !element.IsRotatable )
                                                          {
                                                            element.Transform.rotation = Quaternion.identity;
                                                          }
                                                          else
                                                          {
                                                            // Rotatable elements get the 90 degree turn added to
                                                            // their own rotation, because the parent's rotation
                                                            // was just removed: +90 about rotationAxis for right
                                                            // turns and -90 about the inverted axis for left
                                                            // turns.
                                                            element.Transform.rotation *= Quaternion.AngleAxis( (bRotateRight ? 1 : -1 ) * 90, bRotateRight ? rotationAxis : rotationAxisInversed );
                                                          }
                                                        } );

                                  // Empty open cells and receiver cells are reported as cleared so
                                  // MovableSystem rescans the field after the turn.
                                  if ( ( !cell.IsBlocked && cell.pToken == null ) || cell.IsReceiver )
                                  {
                                    field.onActiveCellCleared.Invoke( cell );
                                  }
                                } );

      field.ForEveryBorderInnerCell( (BorderCell borderCell) =>
                                     {
                                       borderCell.ForEveryElement( (IElement element) =>
                                                                   {
                                                                     if (!element.IsRotatable)
                                                                     {
                                                                       element.Transform.rotation = Quaternion.identity;
                                                                     }
                                                                     else
                                                                     {
                                                                       element.Transform.rotation *= Quaternion.AngleAxis((bRotateRight ? 1 : -1) * 90, bRotateRight ? rotationAxis : rotationAxisInversed);
                                                                     }
                                                                   } );
                                     } );

      IsBusy = false;
    }
  }
}
