/*
 * Binds a Spine SkeletonGraphic to three optional properties: the skeleton data asset, a looping
 * animation and a tint color. Changing the asset clears track 0, swaps the asset, enables and
 * rebuilds the graphic only when an asset is set, then raises onChange. Changing the animation
 * loops it on track 0 or empties that track. UpdateData reapplies all three in that order.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;


using Spine.Unity;

namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(SkeletonGraphic))]
	public class ReactiveSkeletonGraphic : ReactiveGUIElement
	{
		public string skeletonDataAsset;
		public string animationReferenceAsset;
		public string color;

		public EmptyEvent onChange;

		ReactiveProperty<SkeletonDataAsset> skeletonDataAssetProperty;
		ReactiveProperty<AnimationReferenceAsset> animationReferenceAssetProperty;
		ReactiveProperty<Color> colorProperty;

		private SkeletonGraphic skeletonGraphicComponent;

		protected override void Init()
		{
			skeletonGraphicComponent = GetComponent<SkeletonGraphic>();

			if(VarIsValid(skeletonDataAsset)){
				skeletonDataAssetProperty = GetContextProperty(skeletonDataAsset) as ReactiveProperty<SkeletonDataAsset>;

				// The asset is subscribed before the animation, so the first animation push finds
				// the skeleton already built.
				AddToDisposables(skeletonDataAssetProperty.Subscribe(x=>{
					UpdateSkeleton();
				}));
			}
			if(VarIsValid(animationReferenceAsset)){
				animationReferenceAssetProperty = GetContextProperty(animationReferenceAsset) as ReactiveProperty<AnimationReferenceAsset>;

				AddToDisposables(animationReferenceAssetProperty.Subscribe(x=>{
					UpdateAnimation();
				}));
			}
			if(VarIsValid(color)){
				colorProperty = GetContextProperty(color) as ReactiveProperty<Color>;

				AddToDisposables(colorProperty.Subscribe(x=>{					
					UpdateColor();					
				}));
			}
		}


		private void UpdateSkeleton()
		{
			// Tracks are emptied at once with zero mix time, so the old animation doesn't carry
			// into the new skeleton.
			if (skeletonGraphicComponent.AnimationState != null){
				skeletonGraphicComponent.AnimationState.ClearTracks();
				skeletonGraphicComponent.AnimationState.SetEmptyAnimation(0, 0f);
			}

			skeletonGraphicComponent.skeletonDataAsset = skeletonDataAssetProperty.Value;


			// A null asset disables the graphic, which also makes UpdateAnimation return early.
			skeletonGraphicComponent.enabled = skeletonGraphicComponent.skeletonDataAsset != null;
			if (skeletonGraphicComponent.enabled){
				// Initialize with overwrite set rebuilds the skeleton and its AnimationState from
				// the new asset.
				skeletonGraphicComponent.Initialize(true);
			}

			onChange.Invoke();
		}

		private void UpdateAnimation()
		{
			// Skipped while no skeleton is built; a later asset change doesn't replay the
			// animation by itself.
			if (!skeletonGraphicComponent.enabled || skeletonGraphicComponent.skeletonDataAsset == null || skeletonGraphicComponent.AnimationState == null) return;

			// A missing reference, or one whose Animation is null, leaves track 0 empty instead of
			// keeping the previous clip.
			if (animationReferenceAssetProperty.Value != null){
				if (animationReferenceAssetProperty.Value.Animation != null){
					skeletonGraphicComponent.AnimationState.SetAnimation(0, animationReferenceAssetProperty.Value.Animation, true);
				}
				else {
					skeletonGraphicComponent.AnimationState.SetEmptyAnimation(0, 0f);
				}

			}
			else {
				skeletonGraphicComponent.AnimationState.SetEmptyAnimation(0, 0f);
			}
		}

		private void UpdateColor(){
			if(skeletonGraphicComponent == null || colorProperty == null) return;

			skeletonGraphicComponent.color = colorProperty.Value;
		}

		protected override void UpdateData()
		{
			// Skeleton first, because the animation needs the AnimationState that this step
			// rebuilds.
			UpdateSkeleton();
			UpdateAnimation();
			UpdateColor();
			
			base.UpdateData();
		}

	}
}
