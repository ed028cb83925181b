/*
 * MonoBehaviour with an Awake hook, an int difficulty listener and event register/unregister
 * hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class UIDifficultySlider : MonoBehaviour
{
	private void Awake()
	{
	}

	private void DifficultyValueReactiveListener(int value)
	{
	}

	private void RegisterEvents()
	{
	}

	private void UnregisterEvents()
	{
	}
}
