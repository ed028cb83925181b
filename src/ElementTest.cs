/*
 * Drives an Animatable on this object or a child from the keyboard for manual testing. Each frame,
 * key 0 applies a random color from the match-three config, and keys 1 to 9 apply valid colors 0
 * to 8. Q, W, E and R call the out-of-health, idle, appearance and activation handlers.
 */
using UnityEngine;
using Match3Framework.Components;
using Match3Framework;

public class ElementTest : MonoBehaviour
{
    private Animatable animatable;

	// Use this for initialization
	void Awake()
	{
        // Looked up once in Awake. Every key handler below calls into this reference, so the
        // hierarchy must contain an Animatable.
        animatable = GetComponentInChildren<Animatable>();
	}

	// Update is called once per frame
	void Update()
	{
        if(Input.GetKeyDown(KeyCode.Alpha0))
        {
            // Alpha0 is the random pick. Each digit from 1 to 9 below maps to the valid color
            // index one lower, e.g. Alpha3 gives index 2.
            SetColorType(Config.Instance.match3Data.randomColor);
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(0));
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(1));
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(2));
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(3));
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(4));
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(5));
        }

        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(6));
        }

        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(7));
        }

        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            SetColorType(Config.Instance.match3Data.GetValidColor(8));
        }

        // Keys pressed in the same frame all fire, in the order they are checked here.
        if(Input.GetKeyDown(KeyCode.Q))
        {
            animatable.OnOutOfHealthListener();
        }

        if (Input.GetKeyDown(KeyCode.W))
        {
            animatable.OnIdle();
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            animatable.OnAppearance();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            animatable.OnActivation();
        }
    }

    /// <summary>
    /// Every color change goes through the Animatable's color-type listener.
    /// </summary>
    private void SetColorType(ColorType color)
    {
        animatable.OnColorTypeListener(color);
    }
}
