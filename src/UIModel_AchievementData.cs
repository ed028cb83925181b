/*
 * Formats one achievement's data into reactive fields for a bound UI to display.
 */
using LandeLor;
using LandeLor.ReactiveUI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;

[CreateAssetMenu(menuName="LandeLor/UI/UIModel_AchievementData")]
public class UIModel_AchievementData : ViewModel
{
	public ReactiveProperty<string>		id			= new ReactiveProperty<string>();
	public ReactiveProperty<string>		description	= new ReactiveProperty<string>();
	public ReactiveProperty<Sprite>		image		= new ReactiveProperty<Sprite>();
	public ReactiveProperty<float>		alpha		= new ReactiveProperty<float>();

	public void UpdateData( AchievementData data )
	{
		// An unfinished achievement named Runner at 3 of 10 shows "Runner (3 / 10)"; a completed
		// one shows the name followed by a space.
		id.Value				= data.name + " " + ( data.bCompleted  ? string.Empty : "(" + data.value + " / " + data.valueMax + ")" );
		description.Value		= data.description;
		image.Value				= data.image;
		// Unfinished entries get an alpha of 0.35 instead of 1.
		alpha.Value				= data.bCompleted ? 1f : 0.35f;
	}

	private void RegisterEvents()
	{
		
	}


	private void UnregisterEvents()
	{
		
	}
}
