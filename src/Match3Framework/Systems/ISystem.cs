/*
 * Field system contract: initialised with an M3Field, then enabled, disabled or cleared, reporting
 * whether it is busy.
 */
using Match3Framework.Core;

namespace Match3Framework.Systems
{
    public interface ISystem
    {
        bool IsBusy { get; }

        void Init(M3Field field);

        void Enable();

        void Disable();

        void Clear();
    }
}
