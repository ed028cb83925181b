// Stand-in for spine-unity (Spine.Unity): the skeleton data asset, animation reference assets and the
// SkeletonGraphic UI component with its AnimationState, advanced each frame by Time.deltaTime.
// Nothing is drawn and no mesh is built (GetLastMesh is null).
// Data form: a SkeletonDataAsset holds its animations as names and durations:
//   {"$type": "Spine.Unity.SkeletonDataAsset", "animations": [{"name": "idle", "duration": 1.5}]}
// and an AnimationReferenceAsset names one of them:
//   {"$type": "Spine.Unity.AnimationReferenceAsset", "skeletonDataAsset": "Path/To/Skeleton", "animationName": "idle"}
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        [Serializable]
        public class AnimationData
        {
            public string name;
            public float duration;
        }

        public AnimationData[] animations = new AnimationData[0];

        readonly Dictionary<string, Animation> m_Animations = new Dictionary<string, Animation>();

        // One Animation object per name, so references to the same animation compare equal.
        public Animation FindAnimation(string animationName)
        {
            Animation animation;
            if (!m_Animations.TryGetValue(animationName, out animation))
            {
                var data = Array.Find(animations, a => a.name == animationName);
                if (data == null) return null;
                m_Animations[animationName] = animation = new Animation(data.name, data.duration);
            }
            return animation;
        }
    }

    public class AnimationReferenceAsset : ScriptableObject
    {
        [SerializeField] protected SkeletonDataAsset skeletonDataAsset;
        [SerializeField] protected string animationName;

        public Animation Animation
        {
            get { return skeletonDataAsset == null ? null : skeletonDataAsset.FindAnimation(animationName); }
        }
    }

    public class SkeletonGraphic : MaskableGraphic, IAnimationStateComponent
    {
        public SkeletonDataAsset skeletonDataAsset;

        public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }

        public AnimationState AnimationState { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        // Builds a fresh animation state for the current skeleton data; none without data.
        public void Initialize(bool overwrite)
        {
            if (AnimationState != null && !overwrite) return;
            AnimationState = skeletonDataAsset == null ? null : new AnimationState();
        }

        void Update()
        {
            if (AnimationState != null) AnimationState.Update(Time.deltaTime);
        }

        public Mesh GetLastMesh()
        {
            return null;
        }
    }
}
