/*
 * Fills a field with a fixed demo layout. Mock first blocks every boundary cell and marks it as a
 * spawner. It then blocks a pattern of inner cells, stacks random content on the rest, and places
 * borders, including two linked pairs, at fixed coordinates. The private helpers replace a cell's
 * token with a coloured token or with an arbitrary prefab. Everything comes from
 * Config.Instance.match3Data, so its prefabs and prefab arrays must be set, and the fixed
 * coordinates assume at least ten active rows and columns.
 */
namespace Match3Framework
{
    using Match3Framework.Core;
    using LandeLor;
    using System;
    using UnityEngine;

    [CreateAssetMenu(menuName="Match3Framework/Data/FrameworkFieldMocker")]
    public class FrameworkFieldMocker : FieldMocker
    {
        public override void Mock(M3Field field)
        {
            field.ForEveryActiveBoundaryCell(delegate (ActiveCell cell) {
                cell.IsBlocked = true;
                cell.IsSpawner = true;
            });
            field.ForEveryActiveInnerCell((ActiveCell cell) =>
            {
                // Rows 6 and 7 are blocked at even columns and at every column above 4, so only
                // columns 1 and 3 stay open there. For column 3, 1.5 differs from its floor of 1,
                // so the cell is kept open.
                if (((cell.Row == 6) || (cell.Row == 7)) && (((cell.Column / 2f) == Mathf.FloorToInt(cell.Column / 2f)) || (cell.Column > 4)))
                {
                    cell.IsBlocked = true;
                }
                else if ((cell.Row == 4) && (cell.Column == 6))
                {
                    cell.IsBlocked = true;
                }
                else
                {
                    // Background goes in first, then a token or bonus, then possibly a modifier,
                    // so each open cell gets its layers in that order.
                    cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.backgroundPrefab, false));
                    // About one cell in five gets a random bonus instead of a plain token.
                    if (UnityEngine.Random.value < 0.2f)
                    {
                        cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.bonusPrefabs[UnityEngine.Random.Range(0, Config.Instance.match3Data.bonusPrefabs.Length)], false));
                    }
                    else
                    {
                        cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.tokenPrefab, false));
                    }
                    // About one cell in ten also gets a random modifier on top.
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(Config.Instance.match3Data.modifierPrefabs[UnityEngine.Random.Range(0, Config.Instance.match3Data.modifierPrefabs.Length)], false));
                    }
                }
            });
            // borderPrefabs[0] goes on the top and right sides of (2,2) and on the bottom and left
            // sides of (3,3).
            field.GetBorderCellInDirection(field.GetActiveCell(2, 2), CellDirection.Top).InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[0]));
            field.GetBorderCellInDirection(field.GetActiveCell(2, 2), CellDirection.Right).InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[0]));
            field.GetBorderCellInDirection(field.GetActiveCell(3, 3), CellDirection.Bottom).InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[0]));
            field.GetBorderCellInDirection(field.GetActiveCell(3, 3), CellDirection.Left).InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[0]));
            // Each linked pair uses borderPrefabs[1] on its first cell and borderPrefabs[2] on its
            // second.
            BorderCell firstLinkStart = field.GetBorderCellInDirection(field.GetActiveCell(1, 1), CellDirection.Bottom);
            firstLinkStart.InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[1]));
            BorderCell firstLinkEnd = field.GetBorderCellInDirection(field.GetActiveCell(5, 9), CellDirection.Top);
            firstLinkEnd.InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[2]));
            // Each end points at the other, so the link can be followed either way. This pair
            // joins the bottom of (1,1) with the top of (5,9); the next pair joins the left of
            // (1,1) with the right of (9,9).
            firstLinkStart.pConnectedBorderCell = firstLinkEnd;
            firstLinkEnd.pConnectedBorderCell = firstLinkStart;
            BorderCell secondLinkStart = field.GetBorderCellInDirection(field.GetActiveCell(1, 1), CellDirection.Left);
            secondLinkStart.InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[1]));
            BorderCell secondLinkEnd = field.GetBorderCellInDirection(field.GetActiveCell(9, 9), CellDirection.Right);
            secondLinkEnd.InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[2]));
            secondLinkStart.pConnectedBorderCell = secondLinkEnd;
            secondLinkEnd.pConnectedBorderCell = secondLinkStart;
            // This requires borderPrefabs to hold at least five entries.
            field.GetBorderCellInDirection(field.GetActiveCell(1, 4), CellDirection.Bottom).InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.borderPrefabs[4]));
        }

        /// <summary>
        /// Any existing token is killed first, so the cell ends up with one new token of the given
        /// colour.
        /// </summary>
        private void InsertTokenWithColor(M3Field field, int row, int column, ColorType colorType)
        {
            ActiveCell activeCell = field.GetActiveCell(row, column);
            if (activeCell.pToken != null)
            {
                this.KillToken(field, activeCell.Row, activeCell.Column);
            }
            activeCell.InsertElementFromGameObject(UnityEngine.Object.Instantiate<GameObject>(Config.Instance.match3Data.tokenPrefab));
            activeCell.pToken.ColorType = colorType;
        }

        /// <summary>
        /// Unlike the token helper, this adds the caller's prefab through InsertElement using its
        /// IElement component, which is also returned, so the prefab must carry that component.
        /// </summary>
        private IElement InsertGameObject(M3Field field, int row, int column, GameObject go)
        {
            ActiveCell activeCell = field.GetActiveCell(row, column);
            if (activeCell.pToken != null)
            {
                this.KillToken(field, activeCell.Row, activeCell.Column);
            }
            IElement element = UnityEngine.Object.Instantiate<GameObject>(go).GetComponent<IElement>();
            activeCell.InsertElement(element);
            return element;
        }

        /// <summary>
        /// The token is read before removal so the same instance can be killed afterward, which
        /// means the cell must hold a token.
        /// </summary>
        private void KillToken(M3Field field, int row, int column)
        {
            IElement token = field.GetActiveCell(row, column).pToken;
            field.GetActiveCell(row, column).RemoveElement(token, false, null);
            token.Kill();
        }
    }
}
