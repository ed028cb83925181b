using System;
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
	public class ReactiveStarRatingSimple : ReactiveGUIElement
	{
		public string rating;

		private UniRx.ReactiveProperty<int> ratingProperty;

		
		public RatingState[] ratingStates;
		
		
		protected override void Init()
		{
			if (!this.VarIsValid(this.rating))
			{
				return;
			}
			this.ratingProperty = (UniRx.ReactiveProperty<int>)base.GetContextProperty(this.rating);
			base.AddToDisposables(this.ratingProperty.Subscribe(delegate(int x)
			{
				this.UpdateData();
			}));
		}

		private void OnEnable()
		{
			if (this.VarIsValid(this.rating))
			{
				this.UpdateData();
			}
		}

		protected override void UpdateData()
		{
			// A rating below zero or at or beyond the array length, or a missing binding, hides
			// every state instead of indexing past the end.
			if (this.ratingStates != null && this.ratingProperty != null && this.ratingProperty.Value >= 0 && this.ratingProperty.Value < this.ratingStates.Length)
			{
				RatingState ratingState = this.ratingStates[this.ratingProperty.Value];
				// A solo state is shown alone. Otherwise every non-solo state from 0 up to the
				// rating is shown, so rating 2 shows states 0, 1 and 2.
				if (ratingState.bSolo)
				{
					this.DisableAll();
					this.SetStateState(ratingState, true);
				}
				else
				{
					this.DisableAll();
					for (int i = 0; i <= this.ratingProperty.Value; i++)
					{
						if (i < this.ratingStates.Length && !this.ratingStates[i].bSolo)
						{
							this.SetStateState(this.ratingStates[i], true);
						}
					}
				}
			}
			else if (this.ratingStates != null)
			{
				this.DisableAll();
			}
			base.UpdateData();
		}

		private void DisableAll()
		{
			for (int i = 0; i < this.ratingStates.Length; i++)
			{
				this.SetStateState(this.ratingStates[i], false);
			}
		}

		private void SetStateState(RatingState state, bool value)
		{
			for (int i = 0; i < state.objects.Length; i++)
			{
				state.objects[i].SetActive(value);
			}
		}
	}

	[Serializable]
	public class RatingState
	{
		public bool bSolo;

		public GameObject[] objects;
	}
	
}
