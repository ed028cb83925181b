using UnityEngine;

public enum playStyles
{
	Single,
	SingleAndSwitch,
}

/// <summary>
/// A timer tween: after delay it runs for duration seconds, shaped by myCurve, then calls Completed.
/// With SingleAndSwitch each Begin plays back towards the other end.
/// </summary>
public class TweenBase : MonoBehaviour
{
	public playStyles myTweenType = playStyles.SingleAndSwitch;
	public float delay;
	public float duration = 1f;
	public AnimationCurve myCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[HideInInspector]
	public bool isPlaying;
	[HideInInspector]
	public bool delayOver;
	[HideInInspector]
	public float timer;
	[HideInInspector]
	public float percentComplete;

	public float totalTime { get { return delay + duration; } }

	public virtual void Begin()
	{
		timer = 0f;
		percentComplete = 0f;
		isPlaying = true;
	}

	public virtual void Completed()
	{
		isPlaying = false;
		timer = totalTime;
		percentComplete = 1f;
	}

	public virtual void Update()
	{
		if (isPlaying)
		{
			timer = Mathf.Min(timer + Time.deltaTime, totalTime);
			delayOver = timer > delay;
			percentComplete = duration > 0f ? Mathf.Clamp01((timer - delay) / duration) : 1f;
			if (timer >= totalTime)
			{
				Completed();
			}
		}
	}

	public virtual void SwitchTargets()
	{
	}
}
