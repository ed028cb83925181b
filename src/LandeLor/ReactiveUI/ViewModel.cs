/*
 * Base ScriptableObject for view-model data shared by any number of views. ShowContext and
 * HideContext count the views that are showing it. The first show starts a fresh disposable list
 * and calls OnPresent; the last hide disposes everything registered and calls OnHide. Subclasses
 * register subscriptions through AddToDisposables and can build arrays of cloned item view models.
 */
using UniRx;
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

namespace LandeLor.ReactiveUI
{
	public abstract class ViewModel : ScriptableObject
	{
		[HideInInspector]
		public Canvas canvas;

		private List<IDisposable> disposables;
		private int numInstances;

		protected virtual void OnEnable()
		{
			// Resets the count each time Unity enables the asset.
			numInstances = 0;
		}

		public void ShowContext()
		{
			numInstances++;
			if (numInstances == 1)
			{
				// Anything still registered from an earlier presentation is disposed before
				// starting over.
				if(disposables != null && disposables.Count != 0){
					ClearDisposables();
				}
				
				disposables = new List<IDisposable>();

				OnPresent();
			}
		}

		/// <summary>
		/// Calls must pair with ShowContext; an extra hide leaves the count below zero, so the next
		/// show won't reach 1.
		/// </summary>
		public void HideContext()
		{
			numInstances--;
			if (numInstances == 0 && disposables != null) 
			{
				ClearDisposables();

				OnHide();
			}
		}

		public virtual void OnPresent()
		{
			
		}

		public virtual void OnHide()
		{
			
		}

		private void ClearDisposables(){
			for (int i = 0; i < disposables.Count; i++)
			{
				disposables[i].Dispose();
			}
			disposables = new List<IDisposable>();
		}

		/// <summary>
		/// Valid only after the first ShowContext, since the list is null before that.
		/// </summary>
		protected void AddToDisposables(IDisposable disposable)
		{
			disposables.Add(disposable);
		}

		protected ReactiveProperty<ViewModel[]> BuildViewModelArray<T>(T itemViewModel, int length) where T:ViewModel, new()
		{
			ReactiveProperty<ViewModel[]> viewModels = new ReactiveProperty<ViewModel[]>();

			// The array's runtime type is T[], so every element stored in it must be a T.
			viewModels.Value = new T[length];
			
			for (int i = 0; i < length; i++)
			{
				viewModels.Value[i] = Instantiate(itemViewModel);
			}

			return viewModels;
		}

		protected ReactiveProperty<ViewModel[]> BuildViewModelArray<T>(int length) where T:ViewModel, new()
		{
			// The template is the first loaded T found, so at least one T must be loaded when
			// length is above zero.
			T defaultViewModel = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();

			ReactiveProperty<ViewModel[]> viewModels = new ReactiveProperty<ViewModel[]>();

			viewModels.Value = new T[length];
			
			for (int i = 0; i < length; i++)
			{
				viewModels.Value[i] = Instantiate(defaultViewModel);
			}

			return viewModels;
		}

		public virtual void SetData<T>(T data)
		{
			
		}
	}
	
}
