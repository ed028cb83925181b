/*
 * Holds a list of visual states, each with a sprite, a color, a label and an event. It applies one
 * state to the button's target graphic and, when they are assigned, to the image and the text. A
 * state is chosen by index, by a boolean that maps to the first two states, or by cycling to the
 * next one.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class MultiStateButton : MonoBehaviour {

    [System.Serializable]
    public struct MultiState
    {
        public Sprite sprite;
        public Color color;
        public string text;
        public UnityEngine.Events.UnityEvent OnClick;
    }
    public Button button;
    public Image image;
    public Text text;

    public List<MultiState> states = new List<MultiState>();

    /// <summary>
    /// Index of the state applied last; it defaults to 0 before any setter runs.
    /// </summary>
    int currentStateIndex;

    void Start()
    {
    }

    public void SetState(int stateIndex)
    {
        // An index outside the list is ignored and nothing changes; a valid index also fires that
        // state's OnClick event.
        if (stateIndex >= states.Count || stateIndex < 0) return;
       
        currentStateIndex = stateIndex;
        button.targetGraphic.color = states[currentStateIndex].color;
        if ( image != null )
            image.sprite = states[currentStateIndex].sprite;
        if ( text != null )
            text.text = states[currentStateIndex].text;
        states[currentStateIndex].OnClick.Invoke();
        
    }

    public void SetState( bool state )
    {
        if ( states.Count == 0 ) return;
        // true selects state 0 and false selects state 1; unlike the other two setters, this one
        // fires no OnClick event.
        currentStateIndex = state ? 0 : 1;
        button.targetGraphic.color = states[currentStateIndex].color;
            if ( image != null )
        image.sprite = states[currentStateIndex].sprite;
            if ( text != null )
        text.text = states[currentStateIndex].text;
    }
    
    public void SwitchState()
    {
        if(states.Count == 0) return;
        currentStateIndex++;
        // Wraps back to the first state after the last one; with three states, index 2 moves to 0.
        if(currentStateIndex == states.Count) currentStateIndex = 0;
        button.targetGraphic.color = states[currentStateIndex].color;
        if ( image != null )
            image.sprite = states[currentStateIndex].sprite;
        if ( text != null )
            text.text = states[currentStateIndex].text;
        states[currentStateIndex].OnClick.Invoke();
    }


}
