/*
 * Binds the audio and music on/off toggles to the AudioManager's volume properties in both
 * directions, and lets buttons flip each setting and save the game.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using System;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "LandeLor/ViewModel/VM_AudioManager")]
public class VM_AudioManager : ViewModel
{
    public BoolReactiveProperty audioOn;
    public BoolReactiveProperty musicOn;

    [HideInInspector]
    public ButtonEvent toggleAudio;
    [HideInInspector]
    public ButtonEvent toggleMusic;

    IDisposable disposable;

    public override void OnPresent()
    {
        base.OnPresent();

        // The null check makes the wiring run only on the first OnPresent, so later presents add
        // no duplicate subscriptions.
        if( disposable == null )
        {
            // Any nonzero volume reads as on, and switching on sets the volume to 1, so a volume
            // of 0.5 shows as on but becomes 1 after toggling off and on.
            disposable          = Manager<AudioManager>.Instance.audioVolume.Subscribe(	(x) => { audioOn.Value  = x != 0 ? true : false; } );
            audioOn.Subscribe(      (x) => { Manager<AudioManager>.Instance.audioVolume.Value   = x ? 1 : 0; } );
            Manager<AudioManager>.Instance.musicVolume.Subscribe(	(x) => { musicOn.Value  = x != 0 ? true : false; } );
            musicOn.Subscribe(      (x) => { Manager<AudioManager>.Instance.musicVolume.Value   = x ? 1 : 0; } );

            toggleAudio.AddListener( (x) => { audioOn.Value  = !audioOn.Value; SaveGameManager.Save(); } );
            toggleMusic.AddListener( (x) => { musicOn.Value  = !musicOn.Value; SaveGameManager.Save(); } );
        }

        // Each present copies the current volumes into the toggles.
        audioOn.Value   = Manager<AudioManager>.Instance.audioVolume.Value != 0;
        musicOn.Value   = Manager<AudioManager>.Instance.musicVolume.Value != 0;				
    }
}
