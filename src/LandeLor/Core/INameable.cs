/*
 * Contract for objects exposing a name that can be read and replaced.
 */
namespace LandeLor.Core {
    public interface INameable {
        string GetName();

        void SetName(string name);
    }
}
