/*
 * Title screen view model. On present it hooks the play button. If the loader is enabled, it also
 * moves the container one screen down the first time, preloads the default prefabs while reporting
 * progress, then tweens the container back into view. Play leaves editor mode and loads the save,
 * and once loading finishes it handles the last login date and opens the top episode.
 */
using UnityEngine;
using DG.Tweening;
using LandeLor.ReactiveUI;
using UniRx;
using UnityEngine.UI;
using UnityEngine.Events;
using LandeLor;

[CreateAssetMenu(menuName="Game/MVVM/VM_Title")]
public class VM_Title : LandeLor.ReactiveUI.ViewModel 
{
	public bool bUseLoader;
	public float fakeLoadingTime;
	public float screenTweenTime;
	public Ease screenTweenEase;

	[HideInInspector]
	public GameObjectReactiveProperty container				= new GameObjectReactiveProperty();
	[HideInInspector]
	public FloatReactiveProperty loadingNormalizedValue	    = new FloatReactiveProperty();

	[HideInInspector]
	public ButtonEvent onPlay;
	
	/// <summary>
	/// This is static, so the loader runs once per application run rather than once per enable of
	/// the asset.
	/// </summary>
	private static bool bFirstTime = true;
	
	protected override void OnEnable()
    {
		base.OnEnable();
	}

	public override void OnPresent ()
	{
		base.OnPresent ();
		
		onPlay.RemoveAllListeners();
		onPlay.AddListener(OnPlayListener);

		if(bUseLoader && bFirstTime)
		{
			bFirstTime = false;
			// Anchors from (0,-1) to (1,0) place the container one full screen height below its
			// normal span of (0,0) to (1,1).
			container.Value.GetComponent<RectTransform>().anchorMin = new Vector2(0,-1);
			container.Value.GetComponent<RectTransform>().anchorMax = new Vector2(1, 0);

			loadingNormalizedValue.Value = 0;

			Manager<GameObjectFactory>.Instance.PreloadDefaultPrefabsAsync( (progress)=>{
				loadingNormalizedValue.Value = progress;
			}, ()=>{

				loadingNormalizedValue.Value = 1;

				container.Value.GetComponent<RectTransform>().DOAnchorMin( new Vector2(0,0), screenTweenTime).SetEase( screenTweenEase );
				container.Value.GetComponent<RectTransform>().DOAnchorMax( new Vector2(1,1), screenTweenTime).SetEase( screenTweenEase );
			});
		}
	}

	void OnPlayListener(Button but)
	{
		GenericCollectionSigleton<MyGameSettings>.Instance.bEditorMode = false;

		SaveGameManager.Load( (successful) => {
			GenericCollectionSigleton<MyGameSettings>.Instance.HandleLastLoginDate();
			VM_Episode.LoadEpisode( GenericCollectionSigleton<MyGameSettings>.Instance.TopLevelEpisode );
		});
	}
}
