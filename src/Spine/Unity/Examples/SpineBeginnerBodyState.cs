/*
 * Three body states for the beginner example, Idle being the zero default.
 */
namespace Spine.Unity.Examples {
	public enum SpineBeginnerBodyState { Idle, Running, Jumping }
}
