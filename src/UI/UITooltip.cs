using UnityEngine;
using LandeLor;

namespace UI
{
/// <summary>
/// Shows content when one event fires and hides it on another, optionally auto-hiding and pausing.
/// </summary>
public class UITooltip : MonoBehaviour {

    public GameObject content;
    public string eventToEnable;
    public string eventToDisable;
    public float autohideTime;

    private float timer;
    private float prevTimeScale = 1;
    public bool bPauseGame;

    // Use this for initialization
    void Awake()
    {
	}
	
    void OnEnable()
    {
        EventManager.StartListening(eventToEnable, enableMethod, LandeLor.EventType.SceneEvent, false);
        EventManager.StartListening(eventToDisable, disableMethod, LandeLor.EventType.SceneEvent, false);
    }

    void OnDisable()
    {
        EventManager.StopListening(eventToEnable, enableMethod);
        EventManager.StopListening(eventToDisable, disableMethod);
    }

	// Use this for initialization
	void Start () {
        content.SetActive(false);
    }
    	
	// Update is called once per frame
	void Update () 
    {
        // A zero autohideTime keeps the content up until the disable event.
        if( content.activeSelf && autohideTime != 0 )
        {
            // Unscaled time, so the countdown runs while bPauseGame holds the scale at zero.
            timer -= Time.unscaledDeltaTime;
            if( timer < 0 )
            {
                disableMethod();
            }
        }
    }

    void enableMethod()
    {
        if (!content.activeSelf)
        {
            prevTimeScale = Time.timeScale;
            content.SetActive(true);
           
        }
        if (autohideTime != 0)
        {
            timer = autohideTime;
        }
        // Pausing sets the scale to zero; hiding resumes at the scale found when shown.
        if (bPauseGame)
        {
            Time.timeScale = 0;
        }
    }

    void disableMethod()
    {
        content.SetActive(false);
        if (bPauseGame)
        {
            Time.timeScale = prevTimeScale;
        }
        
    }
}
}
