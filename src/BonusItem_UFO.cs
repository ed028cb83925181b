/*
 * Bonus item that damages the top element of a clicked cell by one, as a turn that does not count.
 * Unlike the base class, targeting only accepts cells that hold a token. Activation spawns the
 * optional FX, deselects, and listens once for onTurnFinished to restore turn counting.
 */
using UnityEngine;
using UniRx;
using Match3Framework;
using Match3Framework.Core;

[CreateAssetMenu(menuName = "Game/Inventory/BonusItems/BonusItem_UFO")]
public class BonusItem_UFO : BonusItem
{
    public GameObject stealFX;    

    override protected void WaitForInput()
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            ActiveCell activatedCell = FieldController.Instance.GetField().GetActiveCell(
                FieldController.Instance.GetField().ParentTransform.InverseTransformPoint(
                            Camera.main.ScreenToWorldPoint(Input.mousePosition)));
            // Clicks on empty cells are ignored, and targeting continues until a cell with a token
            // is clicked.
            if (activatedCell != null && activatedCell.pToken!=null)
            {
                //Do activation
                FieldController.Instance.onUpdate -= WaitForInput;
                bSelected.Value = false;
                Activate(activatedCell);
            }
        }
    }

    protected override void Activate(ActiveCell cell)
    {
        LandeLor.EventManager.TriggerEvent("OnBonusItemActivated");
        amount.Value--;
        if (stealFX != null)
        {
            GameObject fx = LandeLor.GameObjectFactory.Instantiate(stealFX);
            fx.transform.SetParent(cell.pField.ParentTransform, false);
            fx.transform.localPosition = cell.LocalWorldPosition;
        }
        // Deselect comes before the damage, so input and systems are enabled again before
        // onTurnStarted.
        Deselect();
        FieldController.Instance.GetField().bTurnCounts = false;
        FieldController.Instance.GetField().onTurnStarted.Invoke();
        cell.pTopElement.OnDamage.Invoke(1);
        FieldController.Instance.GetField().onTurnFinished.AddListener(OnTurnFinishedListener);

    }

    void OnTurnFinishedListener()
    {
        // Removes itself first, so raising onTurnFinished again does not run it a second time.
        FieldController.Instance.GetField().onTurnFinished.RemoveListener(OnTurnFinishedListener);
        FieldController.Instance.GetField().bTurnCounts = true;
        FieldController.Instance.GetField().onTurnFinished.Invoke();
    }

}
