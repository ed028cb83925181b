/*
 * Contract for objects whose current state is set and read as a plain string.
 */
namespace LandeLor.Core {
    public interface IFiniteStateMachine {
        void SetState(string state);

        string GetState();
    }
}
