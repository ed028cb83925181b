/*
 * A playable cell that holds three layers: one token (Default insertion), a stack of foreground
 * elements and a stack of background elements. InsertElement and RemoveElement pick the layer from
 * the element's InsertionType and renumber SortOrder within it. They then recompute pTopElement
 * (foreground first, then token, then background) and numElements. Removing a token raises
 * onActiveCellCleared. If the removal counts as destruction and the token has the configured token
 * type, every layered element also receives OnTokenDestroyed(1). Serialize and Deserialize convert
 * the contents to and from ActiveCellData by prefab name, and ActiveCellData.Clone deep-copies
 * that data.
 */
using System.Collections.Generic;
using Match3Framework.Systems;
using UnityEngine;


namespace Match3Framework.Core
{
    public class ActiveCell : Cell, IActiveCell
    {
        // -------------------------------------------------
        // PRIVATE
        // -------------------------------------------------
        private List<IElement> foregroundElements;
        /// <summary>
        /// List order is stacking order; SortOrder values are negative and run up to -1 for the
        /// newest entry, which keeps every background element below the token's 0.
        /// </summary>
        private List<IElement> backgroundElements;
        private IElement element;

        // -------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------
        public bool IsBlocked { get; set; }
        public bool IsSpawner { get; set; }
        /// <summary>
        /// Set together with IsBlocked by Passable when a rotated border element connects to this
        /// cell.
        /// </summary>
        public bool IsReceiver { get; set; }

        // -------------------------------------------------

        public ActiveCell(M3Field field, int row, int column) : base(field, row, column)
        {
            // ClearSoft is used because it tolerates the still-null lists and creates them, along
            // with resetting the flags.
            ClearSoft();
        }

        // -------------------------------------------------

        public override void Clear()
        {
            if (pToken != null)
            {
                pToken.Kill();
            }
            pToken = null;

            // Clear assumes both lists exist; afterwards they are null, so only ClearSoft makes
            // the cell able to take elements again. IsBlocked, IsSpawner and IsReceiver are left
            // as they were.
            for (int i = 0; i < foregroundElements.Count; i++)
            {
                foregroundElements[i].Kill();
            }
            foregroundElements = null;

            for (int i = 0; i < backgroundElements.Count; i++)
            {
                backgroundElements[i].Kill();
            }
            backgroundElements = null;

            pTopElement = null;
            numElements = 0;
        }

        public void ClearSoft()
        {
            if (pToken != null)
            {
                pToken.Kill();
            }

            // Null checks are needed because the constructor calls this before any list exists.
            if (foregroundElements != null)
            {
                for (int i = 0; i < foregroundElements.Count; i++)
                {
                    foregroundElements[i].Kill();
                }
            }

            if (backgroundElements != null)
            {
                for (int i = 0; i < backgroundElements.Count; i++)
                {
                    backgroundElements[i].Kill();
                }
            }

            numElements = 0;
            pToken = null;
            pTopElement = null;
            // New lists are created rather than cleared, so any killed elements are dropped from
            // the cell.
            foregroundElements = new List<IElement>();
            backgroundElements = new List<IElement>();

            IsBlocked = false;
            IsSpawner = false;
            IsReceiver = false;
        }

        // -------------------------------------------------
        // IDENTIFIABLE
        // -------------------------------------------------
        public override void InsertElement(IElement element)
        {
            // The base call parents and snaps the element and sets its pCell before it is filed
            // into a layer.
            base.InsertElement(element);
            
            if(element != null)
            {
                switch (element.InsertionType)
                {
                    case CellInsertion.Background:
                        {
                            backgroundElements.Add(element);
                            for (int i = 0; i < backgroundElements.Count; i++)
                            {
                                // With three background elements, they get -3, -2 and -1; the
                                // newest is always -1.
                                backgroundElements[i].SortOrder = i - backgroundElements.Count;
                            }
                        }
                        break;

                    // Solo insertion kills every existing background element whose ElementType is
                    // not null, then adds the new one; entries whose ElementType is null stay.
                    case CellInsertion.Background_Solo:
                        {
                            for (int i = 0; i < backgroundElements.Count; i++)
                            {
                                if (backgroundElements[i].ElementType != null)
                                {
                                    var bkElement = backgroundElements[i];
                                    backgroundElements.Remove(bkElement);
                                    bkElement.Kill();
                                    // Removing shifts later entries down one place, so the index
                                    // is stepped back to avoid skipping the next one.
                                    i--;
                                }
                            }

                            backgroundElements.Add(element);
                            for (int i = 0; i < backgroundElements.Count; i++)
                            {
                                backgroundElements[i].SortOrder = i - backgroundElements.Count;
                            }
                        }
                        break;

                    case CellInsertion.Foreground:
                        foregroundElements.Add(element);
                        // Foreground elements count up from 1, so the newest gets the highest
                        // value and sits above the token's 0.
                        element.SortOrder = foregroundElements.Count;
                        break;

                    case CellInsertion.Default:
                        // The slot is overwritten; a previous token is neither killed nor removed
                        // here.
                        pToken = element;
                        pToken.SortOrder = 0;
                        break;
                }
                // Top element and count are refreshed after every insertion, whatever its layer.
                UpdateTopElement();

                UpdateElementCount();
            }
        }

        public override void RemoveElement(IElement element, bool bDestroyed = false, System.Action<bool> callback = null)
        {
            if(element != null)
            {
                switch (element.InsertionType)
                {
                    case CellInsertion.Background:
                        // List Remove does nothing for an element the cell doesn't hold, and this
                        // path still reports success through the callback.
                        backgroundElements.Remove(element);
                        for (int i = 0; i < backgroundElements.Count; i++)
                        {
                            backgroundElements[i].SortOrder = i - backgroundElements.Count;
                        }
                        break;
                    case CellInsertion.Background_Solo:
                        backgroundElements.Remove(element);
                        for (int i = 0; i < backgroundElements.Count; i++)
                        {
                            backgroundElements[i].SortOrder = i - backgroundElements.Count;
                        }
                        break;
                              
                    case CellInsertion.Foreground:
                        foregroundElements.Remove(element);
                        for (int i = 0; i < foregroundElements.Count; i++)
                        {
                            // Renumbering keeps values contiguous; removing the middle of three
                            // foreground elements leaves 1 and 2.
                            foregroundElements[i].SortOrder = i + 1;
                        }
                        break;
                               
                    case CellInsertion.Default:
                        // Only the token path checks membership; a mismatch reports false and
                        // skips every refresh and event.
                        if(element != pToken)
                        {
                            Debug.Log(this + " Element is not registered. Cancel removal.");

                            if (callback != null)
                            {
                                callback(false);
                            }

                            return;
                        }

                        // The type is read before pToken is cleared, because the destruction check
                        // below needs it.
                        ElementType tokenType = pToken.ElementType;
                        pToken = null;
                        // Raised on every token removal, whether or not it counts as destruction.
                        pField.onActiveCellCleared.Invoke(this);


                        // if destroyed by external event (removal or destruction)
                        if (bDestroyed && tokenType == Config.Instance.match3Data.tokenElementType)
                        {
                            // iterate over all all elements in the cell in order to decrease their health
                            for (int i = 0; i < foregroundElements.Count; i++)
                            {
                                foregroundElements[i].OnTokenDestroyed.Invoke(1);
                            }
                            for (int i = 0; i < backgroundElements.Count; i++)
                            {
                                backgroundElements[i].OnTokenDestroyed.Invoke(1);
                            }
                        }
                        break;
                }
                // Top element and count are refreshed before the callback, so a callback that
                // inserts a replacement works on current state.
                UpdateTopElement();

                UpdateElementCount();

                if(callback != null)
                {
                    // The callback runs before onElementDestroyed, so a replacement inserted in it
                    // is already in the cell when the field hears of the destruction.
                    callback(true);
                }

                if(bDestroyed)
                {
                    pField.onElementDestroyed.Invoke(element);
                }
            }
            else
            {
                if(callback != null)
                {
                    // A null element reports false and raises no field event.
                    callback(false);
                }
            }
        }

        /// <summary>
        /// Checks foreground, then background, then the token, comparing ElementType by reference;
        /// an empty cell returns false.
        /// </summary>
        public bool ContainsElementWithType(ElementType elementType)
        {
            for (int i = 0; i < foregroundElements.Count; i++)
            {
                if (foregroundElements[i].ElementType == elementType)
                {
                    return true;
                }
            }
            for (int i = 0; i < backgroundElements.Count; i++)
            {
                if(backgroundElements[i].ElementType == elementType)
                {
                    return true;
                }
            }
            if(pToken != null && pToken.ElementType == elementType)
            {
                return true;
            }

            return false;
        }

        private void UpdateTopElement()
        {
            if (foregroundElements.Count != 0)
            {
                // The last foreground entry is the newest and has the highest SortOrder.
                pTopElement = foregroundElements[foregroundElements.Count - 1];
            }
            else if (pToken != null)
            {
                pTopElement = pToken;
            }
            else if (backgroundElements.Count != 0)
            {
                // Background is used only when there is no foreground element and no token; its
                // last entry is the one at -1.
                pTopElement = backgroundElements[backgroundElements.Count - 1];
            }
            else
            {
                pTopElement = null;
            }
        }

        private void UpdateElementCount()
        {
            // A token with two background elements and one foreground element gives 1 + 2 + 1 = 4.
            numElements = (pToken != null ? 1 : 0) + backgroundElements.Count + foregroundElements.Count;
        }

        /// <summary>
        /// Visits foreground, then background, then the token; Serialize relies on this order, so a
        /// loaded cell inserts its token last.
        /// </summary>
        public override void ForEveryElement(System.Action<IElement> action)
        {
            for (int i = 0; i < foregroundElements.Count; i++)
            {
                action(foregroundElements[i]);
            }
            for (int i = 0; i < backgroundElements.Count; i++)
            {
                action(backgroundElements[i]);
            }
            if(pToken != null)
            {
                action(pToken);
            }
        }


        // -------------------------------------------------
        // SERIALIZATION
        // -------------------------------------------------
        public ActiveCellData Serialize()
        {
            ActiveCellData cellData = new ActiveCellData();
            cellData.row = Row;
            cellData.column = Column;
            ForEveryElement(element =>
            {
                // Every element must be an ActiveElement, because of the cast to one here.
                cellData.activeElementData.Add((element as ActiveElement).Serialize());
            });
            return cellData;
        }

        public void Deserialize(ActiveCellData data)
        {
            // An empty element list marks the cell as blocked instead of inserting anything;
            // existing contents are not cleared first.
            if (data.activeElementData.Count > 0)
            {
                for (int i = 0; i < data.activeElementData.Count; i++)
                {
                    GameObject elementPrefab = Config.Instance.match3Data.GetElementPrefabByName(data.activeElementData[i].prefab);
                    // Entries whose prefab name is not found are skipped.
                    if (elementPrefab != null)
                    {
                        // Inserting through the prefab instance routes each element into its layer
                        // by its own InsertionType before its color is restored.
                        ActiveElement element = InsertElementFromGameObject(LandeLor.GameObjectFactory.Instantiate(elementPrefab)) as ActiveElement;
                        element.Deserialize(data.activeElementData[i]);
                    }
                }
            }
            else
            {
                IsBlocked = true;
            }
        }
    }

    /*****************************************************************************************
     * General Cell data 
     * 
     *****************************************************************************************/
    [System.Serializable]
    public class ActiveCellData
    {
        public int row;
        public int column;

        public List<ActiveElementData> activeElementData;

        public ActiveCellData()
        {
            // The list is created here so that Serialize can add entries straight away.
            activeElementData = new List<ActiveElementData>();
        }

        /// <summary>
        /// Deep copy: every element entry is cloned, so editing the clone leaves this data
        /// unchanged.
        /// </summary>
        public ActiveCellData Clone()
        {
            ActiveCellData clone = new ActiveCellData();
            clone.row = row;
            clone.column = column;
            clone.activeElementData = new List<ActiveElementData>();
            for (int i = 0; i < activeElementData.Count; i++)
            {
                clone.activeElementData.Add(activeElementData[i].Clone());
            }
            return clone;
        }
    }
}
