/*
 * Public method that plays whichever SoundType it is given.
 */
using UnityEngine;

public class SoundTypePlayer : MonoBehaviour {

    public void PlaySoundType(SoundType soundType)
    {
        soundType.Play();
    }
}
