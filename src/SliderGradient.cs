/*
 * Colors a foreground Image by sampling a Gradient at the slider's normalized position whenever
 * OnChanged is called.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[RequireComponent(typeof(Slider))]
public class SliderGradient : MonoBehaviour
{
	public Gradient gradient;
	public Slider slider;
	public Image foreground;

	public void OnChanged()
	{
		// Returns without change while either reference is unassigned or destroyed.
		if (!slider || !foreground)
			return;

		// Example: normalizedValue 0.5 samples the gradient's midpoint.
		foreground.color = gradient.Evaluate(slider.normalizedValue);
	}

	private void RegisterEvents()
	{
	}

	private void UnregisterEvents()
	{
	}
}
