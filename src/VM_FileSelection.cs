/*
 * View model holding a file name and a click event for a file-selection entry.
 */
using Match3Framework;
using LandeLor;
using LandeLor.ReactiveUI;
using UnityEngine;
using UniRx;

[CreateAssetMenu(menuName = "Game/MVVM/VM_FileSelection")]
public class VM_FileSelection: ViewModel
{
    public StringReactiveProperty filename;

    public ButtonEvent onClick;
}
