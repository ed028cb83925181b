/*
 * Tweens a single float from startValue to endValue on top of TweenBase, whose timer, delay,
 * duration and curve drive the interpolation in Update.
 */
using UnityEngine;


public class TweenValue : TweenBase
{
	public float endValue;
    [HideInInspector]
    public float value;
	public float startValue = 1;
	
	//Begin a value adjust from start to end
	public void Begin(float start, float end)
	{
		startValue = start;
		endValue = end;

        this.isPlaying = true;
	}

	public override void Begin()
	{
		if (this.isPlaying == true)
		{
			// A restart while already playing first snaps value to the current endValue.
			value = endValue;
			timer = 0f;
			if (this.myTweenType == playStyles.SingleAndSwitch)
			{
				// Mirrors progress, so 0.3 becomes 0.7, and the reversed run resumes from the
				// matching point once the targets are swapped.
				percentComplete = Mathf.Abs(percentComplete - 1);
				timer = totalTime * percentComplete;
				SwitchTargets();

			}

		}
		this.isPlaying = true;
	}

	public override void Completed()
	{
		base.Completed();
        value = endValue;
	}

	public override void Update()
	{
		base.Update();
		if (this.isPlaying == true && delayOver == true)
		{

            value = Mathf.Lerp(startValue, endValue, myCurve.Evaluate((timer - delay) / duration));                           
		}
	}

	public override void SwitchTargets()
	{
		base.SwitchTargets();
		float temp = startValue;
		startValue = endValue;
		endValue = temp;
	}

    public float getValueResults()
    {
        return value;
    }
	
}
