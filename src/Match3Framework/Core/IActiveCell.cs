/*
 * Cell contract adding settable blocked, spawner and receiver flags to the base ICell.
 */
namespace Match3Framework.Core
{
    public interface IActiveCell : ICell
    {
            bool IsBlocked { get; set; }
            bool IsSpawner { get; set; }
            bool IsReceiver { get; set; }
    }
}
