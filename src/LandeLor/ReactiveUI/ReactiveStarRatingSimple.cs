/*
 * Shows rating objects for an integer bound by name to a context property. Init fetches the
 * ReactiveProperty and subscribes, so every change refreshes the display, and OnEnable refreshes
 * too. UpdateData hides all states. It then shows either just the solo state at the rating index
 * or each non-solo state from 0 up to it.
 */
using System;
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
	public class ReactiveStarRatingSimple : ReactiveGUIElement
	{
		public string rating;

		private ReactiveProperty<int> ratingProperty;

		
		public RatingState[] ratingStates;
		
		
		protected override void Init()
		{
			if (!VarIsValid(rating))
			{
				return;
			}
			// The bound property must be a ReactiveProperty of int, or this cast throws.
			ratingProperty = (ReactiveProperty<int>)GetContextProperty(rating);
			// UniRx emits the current value on subscribe, so the display is filled at once.
			AddToDisposables(ratingProperty.Subscribe(x =>
			{
				UpdateData();
			}));
		}

		private void OnEnable()
		{
			if (VarIsValid(rating))
			{
				UpdateData();
			}
		}

		protected override void UpdateData()
		{
			// A rating below zero or at or beyond the array length, or a missing binding, hides
			// every state instead of indexing past the end.
			if (ratingStates != null && ratingProperty != null && ratingProperty.Value >= 0 && ratingProperty.Value < ratingStates.Length)
			{
				RatingState ratingState = ratingStates[ratingProperty.Value];
				if (ratingState.bSolo)
				{
					DisableAll();
					SetStateActive(ratingState, true);
				}
				else
				{
					DisableAll();
					// With rating 2 and state 1 solo, states 0 and 2 are shown and state 1 is
					// skipped.
					for (int i = 0; i <= ratingProperty.Value; i++)
					{
						if (i < ratingStates.Length && !ratingStates[i].bSolo)
						{
							SetStateActive(ratingStates[i], true);
						}
					}
				}
			}
			else if (ratingStates != null)
			{
				DisableAll();
			}
			base.UpdateData();
		}

		private void DisableAll()
		{
			for (int i = 0; i < ratingStates.Length; i++)
			{
				SetStateActive(ratingStates[i], false);
			}
		}

		private void SetStateActive(RatingState state, bool value)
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
		/// <summary>
		/// A solo state is shown alone when it is the rated index and is skipped when lower states
		/// are filled.
		/// </summary>
		public bool bSolo;

		public GameObject[] objects;
	}
	
}
