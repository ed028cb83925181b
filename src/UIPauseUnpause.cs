/*
 * Pauses or resumes the game on enable and does the opposite on disable, remembering the last
 * nonzero time scale to restore later.
 */
using UnityEngine;

public class UIPauseUnpause : MonoBehaviour {

	public bool bPauseOnEnable;
	private float prevTimeScale;
	
	// Use this for initialization
	void OnEnable ()
	{
		// Zero is never stored, so a pause is never remembered as the scale to resume to.
		if (Time.timeScale != 0)
			prevTimeScale = Time.timeScale;
		Time.timeScale = bPauseOnEnable ? 0 : prevTimeScale;
	}

	void OnDisable()
	{
		if (Time.timeScale != 0)
			prevTimeScale = Time.timeScale;
		Time.timeScale = bPauseOnEnable ? prevTimeScale : 0;
	}
	
    private void RegisterEvents()
    {
    }

	private void UnregisterEvents()
	{
    }
}
