/*
 * A cell in the border grid that holds at most one border element and an optional link to another
 * border cell. The constructor sets its orientation from row parity, and InsertElement passes that
 * orientation to the new element through OnSetHorizontal. InsertElement and RemoveElement keep
 * pBorderElement and IsOccupied in step. Serialize and Deserialize convert the cell to and from
 * BorderCellData, where a connectedRow of -1 means no connection; BorderCellData.Clone deep-copies
 * that data.
 */
using System;
using System.Collections.Generic;
using Match3Framework.Systems;
using UnityEngine;

namespace Match3Framework.Core
{
    public class BorderCell : Cell, IBorderCell
    {
        // -------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------
        public IBorderElement pBorderElement { get; private set; }
        public bool IsOccupied { get; set; }
        public IBorderCell pConnectedBorderCell { get; set; }
        public bool IsHorizontal { get; set; }

        // -------------------------------------------------

        public BorderCell(M3Field field, int row, int column) : base(field, row, column)
        {
            // Even rows are horizontal: rows 0 and 2 give true, and row 1 gives false.
            IsHorizontal = (row % 2 == 0);

            ClearSoft();
        }

        public override void Clear()
        {
            if (pBorderElement != null)
            {
                // Clear only kills the element; unlike ClearSoft, it keeps IsOccupied and the
                // connection as they were.
                pBorderElement.Kill();
                pBorderElement = null;
            }
        }

        public void ClearSoft()
        {
            if (pBorderElement != null)
            {
                pBorderElement.Kill();
            }
            pBorderElement = null;

            IsOccupied = false;
            pConnectedBorderCell = null;
        }

        public override void InsertElement(IElement element)
        {
            base.InsertElement(element);

            if(element != null)
            {
                // The cast throws for an element that is not an IBorderElement. An existing
                // element is replaced without being killed.
                pBorderElement = (IBorderElement)element;
                IsOccupied = true;
                // Orientation is sent after the base call has parented and snapped the element.
                pBorderElement.OnSetHorizontal.Invoke(IsHorizontal);
            }
        }

        public override void RemoveElement(IElement element, bool bDestroyed = false, System.Action<bool> callback = null)
        {
            if (element != null)
            {
                // Any non-null element empties the slot, whichever element it is. The element is
                // not killed, and bDestroyed is ignored.
                pBorderElement = null;
                IsOccupied = false;

                if (callback != null)
                {
                    callback(true);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(false);
                }
            }
        }

        public override void ForEveryElement(System.Action<IElement> action)
        {
            if (pBorderElement != null)
            {
                action(pBorderElement);
            }
        }

        /*****************************************************************************************
         * 
         * Level Editor
         * 
         *****************************************************************************************/


        public BorderCellData Serialize()
        {
            BorderCellData cellData = new BorderCellData();
            cellData.row = Row;
            cellData.column = Column;

            // With no connection, connectedRow and connectedColumn keep their default of -1.
            if (pConnectedBorderCell != null)
            {
                cellData.connectedRow = pConnectedBorderCell.Row;
                cellData.connectedColumn = pConnectedBorderCell.Column;
            }

            // The cell holds at most one element, so the list gets zero or one entry.
            ForEveryElement(element => cellData.borderElementData.Add((element as BorderElement).Serialize()));

            return cellData;
        }

        public void Deserialize(BorderCellData data)
        {
            // Only the row is checked against -1.
            if (data.connectedRow != -1)
            {
                pConnectedBorderCell = pField.GetBorderCell(data.connectedRow, data.connectedColumn);
            }

            // Unlike ActiveCell, an empty element list leaves the cell unchanged.
            if (data.borderElementData.Count > 0)
            {
                for (int i = 0; i < data.borderElementData.Count; i++)
                {
                    GameObject elementPrefab = Config.Instance.match3Data.GetElementPrefabByName(data.borderElementData[i].prefab);
                    if (elementPrefab != null)
                    {
                        BorderElement element = InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(elementPrefab)) as BorderElement;
                        element.Deserialize(data.borderElementData[i]);
                    }
                }
            }
        }
    }

    /*****************************************************************************************
     * General Cell data 
     * 
     *****************************************************************************************/
    [System.Serializable]
    public class BorderCellData
    {
        public int row;
        public int column;
        public int connectedRow;
        public int connectedColumn;

        public List<BorderElementData> borderElementData;

        public BorderCellData()
        {
            // -1 marks the absence of a connected border cell.
            connectedRow = -1;
            connectedColumn = -1;
            borderElementData = new List<BorderElementData>();
        }

        /// <summary>
        /// Deep copy, including the connection coordinates and a clone of each element entry.
        /// </summary>
        public BorderCellData Clone()
        {
            BorderCellData clone = new BorderCellData();
            clone.row = row;
            clone.column = column;
            clone.connectedRow = connectedRow;
            clone.connectedColumn = connectedColumn;
            clone.borderElementData = new List<BorderElementData>();
            for (int i = 0; i < borderElementData.Count; i++)
            {
                clone.borderElementData.Add(borderElementData[i].Clone());
            }
            return clone;
        }
    }
}
