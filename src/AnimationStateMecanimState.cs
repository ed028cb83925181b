/*
 * Mirrors Mecanim state entries onto the Spine AnimationState track whose index equals the
 * Animator layer index. The Spine state is found lazily through the animator's
 * IAnimationStateComponent the first time a state is entered. If the animation now playing on that
 * track matches a configured "from" entry, its transition clip plays once and the state's own
 * animation is queued after it. Otherwise the state's animation replaces the track at once. Either
 * way, the Mecanim state speed becomes the Spine time scale.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Serialization;

public class AnimationStateMecanimState : StateMachineBehaviour
{
    public AnimationReferenceAsset animation;
    private Spine.AnimationState state;

    [System.Serializable]
    public struct AnimationTransition
    {
        public AnimationReferenceAsset from;
        public AnimationReferenceAsset transition;
    }

    /// <summary>
    /// Data saved under the name "transitions" still loads into this field.
    /// </summary>
    [FormerlySerializedAs ("transitions")]
    public List<AnimationTransition> fromTransitions = new List<AnimationTransition>();

    public void Initialize (Animator animator) {
        if (state == null) {
            IAnimationStateComponent component = animator.GetComponent(typeof(IAnimationStateComponent)) as IAnimationStateComponent;
            state = component.AnimationState;
        }
    }

    override public void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (state == null) {
            Initialize(animator);
        }

        float speed = stateInfo.speed;

        TrackEntry currentTrack = state.GetCurrent(layerIndex);
        bool transitioned = false;
        if (currentTrack != null && fromTransitions.Count > 0) {
            foreach(var info in fromTransitions)
            {
                // The first matching entry wins because the loop breaks on it, so list order
                // matters when two entries share a "from" clip.
                if (info.from.Animation == currentTrack.Animation) {
                    TrackEntry transitionTrack = state.SetAnimation(layerIndex, info.transition.Animation, false);
                    transitionTrack.TimeScale = speed;

                    transitioned = true;
                    break;
                }
            }
        }

        TrackEntry track;
        if (transitioned) {
            // With a delay of 0, Spine queues the state's animation to follow the transition clip
            // instead of cutting it off.
            track = state.AddAnimation(layerIndex, animation.Animation, stateInfo.loop, 0);
        } else {
            track = state.SetAnimation(layerIndex, animation.Animation, stateInfo.loop);
        }

        track.TimeScale = speed;
    }
}
