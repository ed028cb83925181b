/*
 * Pairs an origin ActiveCell with the ActiveCell it could swap with.
 */
using Match3Framework.Core;

namespace Match3Framework.Systems
{
    public struct PotentialSwap
    {
        public ActiveCell originCell;
        public ActiveCell swapCell;
    }
}
