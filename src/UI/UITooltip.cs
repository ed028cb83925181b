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
            // Scaled time: while bPauseGame holds the scale at zero this countdown does not
            // advance.
            timer -= Time.deltaTime;
            if( timer < 0 )
            {
                content.SetActive(false);
            }
        }
    }

    void enableMethod()
    {
        if (!content.activeSelf)
        {
            content.SetActive(true);
           
        }
        if (autohideTime != 0)
        {
            timer = autohideTime;
        }
        // Pausing sets the scale to zero; the disable event resumes at a scale of 1.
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
            Time.timeScale = 1;
        }
        
    }
}
}
