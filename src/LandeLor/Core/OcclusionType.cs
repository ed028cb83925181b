/*
 * Three occlusion modes; DYNAMIC is the zero value and so the default.
 */
namespace LandeLor.Core {
    public enum OcclusionType {
        DYNAMIC,
        FULL,
        NONE
    }
}
