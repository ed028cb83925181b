/*
 * Grid cell contract: a cell belongs to an M3Field, has a column, row and local world position,
 * and holds elements, with a settable count, token and top element plus operations to insert,
 * remove and visit elements; removal takes an optional destroyed flag and an optional callback.
 */
using UnityEngine;
using System;

namespace Match3Framework.Core
{
    public interface ICell
    {
        M3Field pField { get;}
        int Column { get; set; }
        int Row { get; set; }

        Vector3 LocalWorldPosition { get; set; }
        bool IsBusy { get; set; }

        int numElements { get; set; }
        IElement pToken { get; set; }
        IElement pTopElement { get; set; }

        IElement InsertElementFromGameObject(GameObject gameObject);

        void InsertElement(IElement element);

        void RemoveElement(IElement element, bool bDestroyed = false, Action<bool> callback = null);

        void ForEveryElement(Action<IElement> action);
    }
}
