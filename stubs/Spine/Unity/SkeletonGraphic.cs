// Stand-in for spine-unity (Spine.Unity): the skeleton data asset, animation reference assets and the
// SkeletonGraphic UI component with its AnimationState, advanced each frame by Time.deltaTime.
// Nothing is drawn; each LateUpdate builds the last mesh as the skeleton's box (its data's width and
// height, none without a size), as spine-unity rebuilds it each frame; Initialize drops it until then.
// Data form: a SkeletonDataAsset holds its size and its animations as names and durations:
//   {"$type": "Spine.Unity.SkeletonDataAsset", "width": 200, "height": 300, "animations": [{"name": "idle", "duration": 1.5}]}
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

        public float width, height;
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

        Mesh m_LastMesh;

        protected override void Awake()
        {
            base.Awake();
            Initialize(false);
        }

        // Builds a fresh animation state for the current skeleton data; none without data. The old
        // skeleton's mesh goes: the next LateUpdate builds the new one.
        public void Initialize(bool overwrite)
        {
            if (AnimationState != null && !overwrite) return;
            AnimationState = skeletonDataAsset == null ? null : new AnimationState();
            m_LastMesh = null;
        }

        void Update()
        {
            if (AnimationState != null) AnimationState.Update(Time.deltaTime);
        }

        void LateUpdate()
        {
            if (skeletonDataAsset == null) return;
            float w = skeletonDataAsset.width, h = skeletonDataAsset.height;
            if (m_LastMesh == null) m_LastMesh = new Mesh();
            m_LastMesh.vertices = w > 0f && h > 0f ? new[] { Vector3.zero, new Vector3(w, 0f), new Vector3(0f, h), new Vector3(w, h) } : new Vector3[0];
        }

        public Mesh GetLastMesh()
        {
            return m_LastMesh;
        }
    }
}
