/*
 * Registers a listener on the required Button in Awake, so every click calls Play on the assigned
 * SoundType.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (Button))]
public class ButtonSound : MonoBehaviour {

    public SoundType onClick;

    void Awake()
    {
        var button = GetComponent<Button>();
        button.onClick.AddListener( delegate()
        {
            onClick.Play();
        });
    } 
}
