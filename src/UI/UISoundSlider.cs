/*
 * Its listener passes a value to the audio manager and mirrors it on the attached slider; Start
 * and the registration methods have empty bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using LandeLor;

namespace UI
{
    public class UISoundSlider : MonoBehaviour
    {
        FloatReactiveProperty soundVolume;
        void Start()
        {
        }

        void soundVolumeReactiveListener(float value)
        {
            Manager<AudioManager>.Instance.ChangeSoundVolume(value);

            GetComponent<Slider>().value = value;
        }

        void RegisterEvents()
        {
        }

        void UnregisterEvents()
        {
        }
    }
}
