/*
 * Flips sprites by elapsed time. Play resets the clock, and each Update derives the frame from it.
 * Looping clips wrap around, while others clear the clip and raise onComplete.
 */
using UnityEngine;

namespace Match3Framework.Components
{
    /// <summary>
    /// Plays an AnimationClipSimple on the SpriteRenderer of its object; onComplete fires when a
    /// clip that does not loop ends.
    /// </summary>
    public class AnimationSimple : MonoBehaviour
    {
        public EmptyEvent onComplete;

        private SpriteRenderer spriteRenderer;
        private AnimationClipSimple clip;
        private float time;

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void Play(AnimationClipSimple clip)
        {
            this.clip = clip;
            time = 0f;
            // Shows the first frame immediately and replaces any clip already playing, without
            // raising onComplete for it.
            SetFrame(0);
        }

        void Update()
        {
            if (clip == null)
            {
                return;
            }

            time += Time.deltaTime;
            // With frameRate 12, after 0.25 s the frame is 3.
            int frame = Mathf.FloorToInt(time * clip.frameRate);
            // The clip ends once the frame index reaches the sprite count. The last sprite set
            // stays on screen.
            if (frame >= clip.sprites.Length && !clip.bLoop)
            {
                clip = null;
                onComplete.Invoke();
                return;
            }
            // The modulo wraps looping clips: with 5 sprites, frame 7 shows sprite 2.
            SetFrame(clip.sprites.Length > 0 ? frame % clip.sprites.Length : 0);
        }

        private void SetFrame(int frame)
        {
            if (spriteRenderer != null && frame < clip.sprites.Length)
            {
                spriteRenderer.sprite = clip.sprites[frame];
            }
        }
    }
}
