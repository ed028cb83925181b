using UnityEngine;
using Match3Framework.Core;
using DG.Tweening;

namespace Match3Framework.Systems
{
  public class SwapInfo
  {
    public ActiveElement element;
    public Vector3 startPos;
    public Vector3 endPos;
    public float relativeMagnitude;

    public SwapInfo(ActiveElement element, Vector3 startPos, Vector3 endPos, float maxSqrMagnitude)
    {
      this.element = element;
      this.startPos = startPos;
      this.endPos = endPos;
      // Both points go to world space through the field's parent transform before squaring, then
      // divide by maxSqrMagnitude; e.g. a 2-unit move with 16 gives 4 / 16 = 0.25.
      relativeMagnitude = ( element.pCell.pField.ParentTransform.TransformPoint(startPos) - element.pCell.pField.ParentTransform.TransformPoint(endPos) ).sqrMagnitude / maxSqrMagnitude;
    }
  }
}
