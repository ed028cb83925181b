/*
 * Plain holder for a match shape together with two cells, an origin cell and a swap cell.
 */
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public class PotentialMatchShape
  {
    public MatchShape realMatchShape;
    public ActiveCell originCell;
    public ActiveCell swapCell;
  }
}
