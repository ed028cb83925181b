/*
 * A process with Start and Update steps and a settable IsFinished flag.
 */
namespace Match3Framework.Processess
{
    public interface IProcess
    {
        bool IsFinished { get; set; }

        void Start();
        void Update();
    }
}
