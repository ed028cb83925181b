/*
 * A tutorial pointer that either plays a left or right pointing animation at a world position, or
 * loops a DOTween path through given points. It activates itself as needed. Every public entry
 * point kills the running sequence first, so only one motion runs at a time.
 */
using UnityEngine;
using DG.Tweening;

public class HelperCursor : MonoBehaviour
{
    private Animator _animator;

    private Sequence sequence;

    private Animator Animator
    {
        get
        {
            if (!_animator)
            {
                _animator = GetComponent<Animator>();
            }
            return _animator;
        }
    }

    private void KillSequence()
    {
        if (sequence != null)
        {
            sequence.Kill();
            sequence = null;
        }
    }

    public void PointAt(Vector3 worldPos, bool bRight)
    {
        KillSequence();

        gameObject.SetActive(true);
        transform.position = worldPos;
        Animator.SetTriggerCached(bRight ? "OnPointerRight" : "OnPointerLeft");
    }

    public void SwipeByPoints(params Vector3[] points)
    {
        KillSequence();

        if (points.Length < 2)
        {
            Debug.LogError(this + " needs at least 2 points to operate");
            return;
        }

        gameObject.SetActive(true);
        Animator.SetTriggerCached("OnStop");

        transform.position = points[0];
        sequence = DOTween.Sequence();
        // Each leg takes one second, and a closing leg returns to the first point so the loop
        // repeats without a jump; three points give three legs per three-second cycle.
        for (int i = 1; i < points.Length; ++i)
        {
            sequence.Append(transform.DOMove(points[i], 1f));
        }
        sequence.Append(transform.DOMove(points[0], 1f));
        sequence.SetLoops(-1);
    }

    public void Hide()
    {
        KillSequence();

        gameObject.SetActive(false);
    }
}
