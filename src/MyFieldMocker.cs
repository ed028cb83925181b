/*
 * Lays out a fixed board: active boundary cells become blocked spawners, chosen inner cells are
 * blocked, and every other inner cell gets a new background instance and a new token instance.
 */
using Match3Framework;
using Match3Framework.Core;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Data/MyFieldMocker")]
public class MyFieldMocker : FieldMocker
{
    public override void Mock(M3Field field)
    {
        field.ForEveryActiveBoundaryCell(cell =>
        {
            cell.IsSpawner = true;
            cell.IsBlocked = true;
        });
        
        field.ForEveryActiveInnerCell(cell =>
        {
            // Column / 2f equals its floor only for even columns, so rows 6 and 7 are blocked at
            // even columns and at every column above 4.
            if ((cell.Row == 6 || cell.Row == 7) && ((cell.Column / 2f) == Mathf.Floor(cell.Column / 2f) || cell.Column > 4))
                cell.IsBlocked = true;
            else if (cell.Row == 4 && cell.Column == 6)
                cell.IsBlocked = true;
            else
            {
                cell.InsertElementFromGameObject(Instantiate(Config.Instance.match3Data.backgroundPrefab));
                cell.InsertElementFromGameObject(Instantiate(Config.Instance.match3Data.tokenPrefab));
            }
        });
    }
}
