/*
 * Controller contract giving access to the M3Field plus paired calls switching systems and input
 * off and on.
 */
using Match3Framework.Core;
using UnityEngine;

namespace Match3Framework
{
    public interface IFieldController
    {
        M3Field GetField();

        void DisableSystems();

        void EnableSystems();

        void DisableInput();

        void EnableInput();
    }
}
