/*
 * Triggers a set of ButtonEvents once, after a delay, and then disables itself.
 */
using UnityEngine;
using UnityEngine.UI;

using UI;

public class UIEventDispatcher : MonoBehaviour
{
	public float timeout;

	public UI.ButtonEvent[] events;

	private void OnEnable()
	{
		// A zero timeout fires on enable and disables the component before Update runs; a negative
		// timeout fires on the first Update.
		if(timeout == 0){
			for (int i = 0; i < events.Length; i++) {
				events[i].Trigger();
			}
				
			enabled = false;
		}
	}

	private void OnDisable()
	{
	}

	// Update is called once per frame
	private void Update()
	{
		// Example: a timeout of 1.5 fires after about 1.5 seconds of frames; the countdown isn't
		// reset afterwards.
		timeout -= Time.deltaTime;

		if(timeout <= 0){
			for (int i = 0; i < events.Length; i++) {
				events[i].Trigger();
			}

			enabled = false;
		}
	}

	private void RegisterEvents()
	{
	}

	private void UnregisterEvents()
	{
	}
}
