/*
 * Applies TweenBase's curve-shaped progress to position, rotation and scale between the two target
 * transforms. This happens every frame once the delay is over, and once more on completion.
 */
using UnityEngine;

/// <summary>
/// Moves, turns and scales this transform from one target transform to the other.
/// </summary>
public class TweenTransforms : TweenBase
{
	public Transform startTransform;
	public Transform endTransform;

	public override void Begin()
	{
		if (isPlaying && myTweenType == playStyles.SingleAndSwitch)
		{
			// Reverses mid-play from the current point. At 0.3 done, progress becomes 0.7 on
			// swapped targets, the same pose, so there is no jump.
			percentComplete = Mathf.Abs(percentComplete - 1);
			timer = delay + duration * percentComplete;
			SwitchTargets();
		}
		else
		{
			base.Begin();
		}
		isPlaying = true;
	}

	public override void Completed()
	{
		base.Completed();
		// Completion applies t = 1 directly, not the curve's value at 1.
		Apply(1f);
	}

	public override void Update()
	{
		base.Update();
		if (isPlaying && delayOver)
		{
			Apply(myCurve.Evaluate(percentComplete));
		}
	}

	public override void SwitchTargets()
	{
		base.SwitchTargets();
		Transform temp = startTransform;
		startTransform = endTransform;
		endTransform = temp;
	}

	void Apply(float t)
	{
		// Unclamped interpolation lets curve values outside 0 to 1 overshoot the targets.
		transform.position = Vector3.LerpUnclamped(startTransform.position, endTransform.position, t);
		transform.rotation = Quaternion.SlerpUnclamped(startTransform.rotation, endTransform.rotation, t);
		transform.localScale = Vector3.LerpUnclamped(startTransform.localScale, endTransform.localScale, t);
	}
}
