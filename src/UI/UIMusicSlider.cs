/*
 * A MonoBehaviour that holds a music volume property; its Start, listener and event registration
 * methods have empty bodies, so it does no work.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace UI
{
    public class UIMusicSlider : MonoBehaviour
    {
        FloatReactiveProperty musicVolume;
        void Start()
        {
        }

        void musicVolumeReactiveListener(float value)
        {
        }

        void RegisterEvents()
        {
        }

        void UnregisterEvents()
        {
        }
    }
}
