/*
 * Drops a bomb onto the chosen cell. A bomb FX flies in from beyond the board toward the cell. On
 * landing, the cell's token is damaged, damageable elements above it are stripped, and an
 * activation element of a random valid color is inserted, with the old token put back a few frames
 * later. The drop runs as an uncounted turn: onTurnStarted is raised with bTurnCounts off, and a
 * one-shot onTurnFinished listener restores counting and raises the event again.
 */
using UnityEngine;
using UniRx;
using Match3Framework;
using Match3Framework.Core;
using DG.Tweening;

[CreateAssetMenu(menuName = "Game/Inventory/BonusItems/BonusItem_ClusterBomb")]
public class BonusItem_ClusterBomb : BonusItem
{
    public GameObject bombFX;
    public GameObject activationPrefab;
    public float dropTime;
    public Ease dropEase;


    protected override void Activate(ActiveCell cell)
    {
        LandeLor.EventManager.TriggerEvent("OnBonusItemActivated");
        amount.Value--;
        GameObject bomb = LandeLor.GameObjectFactory.Instantiate(bombFX);
        bomb.transform.SetParent(cell.pField.ParentTransform, false);
        bomb.transform.localPosition = Vector3.zero;
        // The start point, relative to the field origin, is six cells above for rows 0 to 5 and
        // six below for higher rows. A horizontal offset of 6 minus a random 0 to 11 cells
        // follows, since the int Random.Range excludes 12, giving +6 to -5 cells.
        bomb.transform.localPosition += Vector3.up * FieldController.Instance.GetField().WorldCellSize * 6f * ((cell.Row > 5) ? -1 : 1);
        bomb.transform.localPosition += Vector3.right * FieldController.Instance.GetField().WorldCellSize * 6f;
        bomb.transform.localPosition -= Vector3.right * FieldController.Instance.GetField().WorldCellSize *
                                        UnityEngine.Random.Range(0, 12);
        Vector3 bombDirection = cell.LocalWorldPosition - bomb.transform.localPosition;
        // Turns the bomb so its local up points along the flight direction, measured in world
        // space about z.
        bomb.transform.rotation = Quaternion.AngleAxis(Vector3.SignedAngle(Vector3.up , cell.pField.ParentTransform.TransformVector(bombDirection), Vector3.forward), Vector3.forward);

        // Flight time scales with distance against 11 cells: a target 11 cells away takes
        // dropTime, and one 5.5 cells away takes half.
        float curveTime = (bombDirection.magnitude / (FieldController.Instance.GetField().WorldCellSize*11f) * dropTime);
        // The bomb stops half a cell short of the cell centre along its flight line.
        bomb.transform.DOLocalMove(
            cell.LocalWorldPosition - bombDirection.normalized* FieldController.Instance.GetField().WorldCellSize * 0.5f,
            curveTime)
            .SetEase(dropEase)
            .OnComplete(() =>
            {
                LandeLor.GameObjectFactory.Destroy(bomb);               
                // The color is picked before the board changes and is applied to the new element
                // below.
                ColorType randomNextColor = Config.Instance.match3Data.GetRandomValidColorType();
                if (cell.pToken != null)
                    cell.pToken.OnDamage.Invoke(1);
                // Peels damageable top elements while more than one element remains; each is
                // detached now and killed about five frames later.
                while(cell.pTopElement!=null &&
                (cell.numElements>1 && cell.pTopElement.IsDamageable == true))
                {
                    IElement elem = cell.pTopElement;
                    cell.RemoveElement(elem, true, null);
                    Sequence killSequence = DOTween.Sequence()
                        .AppendInterval(Time.deltaTime * 5)
                        .OnComplete(() => { elem.Kill(); });  
                }                
                // The token reference is kept so it can be inserted again after the new element.
                IElement reinsert = cell.pToken;
                

                GameObject fx = LandeLor.GameObjectFactory.Instantiate(activationPrefab);
                IElement newElement = cell.InsertElementFromGameObject(fx);
                newElement.ColorType = randomNextColor;
                
                if (reinsert != null)
                {
                    // Inserted again after about five frames, once the new activation element is
                    // in place.
                    Sequence reinsertSequence = DOTween.Sequence()
                        .AppendInterval(Time.deltaTime*5)
                        .OnComplete(() => { cell.InsertElement(reinsert); });
                }
     
                Deselect();
                // bTurnCounts is off for this turn, and OnTurnFinishedListener switches it back
                // on.
                FieldController.Instance.GetField().bTurnCounts = false;
                FieldController.Instance.GetField().onTurnStarted.Invoke();
                FieldController.Instance.GetField().onTurnFinished.AddListener(OnTurnFinishedListener);
            });
    }

    void OnTurnFinishedListener()
    {
        // Removed before onTurnFinished is raised again, so the nested Invoke does not call this
        // listener a second time; listeners then see the turn with bTurnCounts on.
        FieldController.Instance.GetField().onTurnFinished.RemoveListener(OnTurnFinishedListener);
        FieldController.Instance.GetField().bTurnCounts = true;
        FieldController.Instance.GetField().onTurnFinished.Invoke();
    }

}
