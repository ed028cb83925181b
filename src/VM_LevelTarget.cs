/*
 * Holds one level goal slot. SetData loads an amount, prefab and color from a key/value entry.
 * Once registered with the field, the slot lowers amount whenever a matching element is destroyed
 * or expunged, either directly or after a fly-to-HUD tween run by VM_LevelHUD.Instance. Element
 * types that track field amount only are recounted from the field's cells instead. reached follows
 * amount through a subscription, and special-prefab targets also keep a SpecialState that is told
 * about spawns.
 */
using UnityEngine;
using UnityEngine.UI;
using LandeLor;
using LandeLor.ReactiveUI;
using UniRx;
using Match3Framework;
using Match3Framework.Core;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

[CreateAssetMenu(menuName = "Game/MVVM/VM_LevelTarget")]
public class VM_LevelTarget : ViewModel 
{
	public GameObject collectableTweenObjectPrefab;
	public Ease collectablesEase;

	[HideInInspector] public ReactiveProperty<GameObject> 		   go;
	public IntReactiveProperty 									   amount;
	[HideInInspector] public SpriteReactiveProperty				   sprite;

	public BoolReactiveProperty reached;
	[HideInInspector] public BoolReactiveProperty showAmount;

	GameObject prefab;
	ColorType color;
	[HideInInspector] public ElementType elementType;
	VM_LevelTargetSpace.SpecialState specialState;
	public GameTokenKeyValue data;
    public bool bIgnoreFieldAmountTracking;

	protected override void OnEnable ()
	{
		base.OnEnable ();

		go = new ReactiveProperty<GameObject>();
		// reached becomes true once amount is 0 or below; the subscription also fires immediately
		// with the current amount.
		amount.Subscribe(x => reached.Value = x <= 0);

        // Reset on every enable. While true, SetData keeps the configured amount instead of
        // recounting field-only element types.
        bIgnoreFieldAmountTracking = false;
	}

	public override void OnPresent()
	{
		base.OnPresent();

		
	}

	public override void OnHide ()
	{
		base.OnHide ();
	}

	public override void SetData<T>(T data)
	{
		this.data = data as GameTokenKeyValue;
		// elementType is cleared first so that the field listeners ignore this slot when the data
		// is not a GameTokenKeyValue or its amount is 0; in the first case amount and sprite keep
		// their earlier values.
		elementType = null;

		if (this.data != null)
		{
			amount.Value = this.data.amount;

			if (amount.Value > 0)
			{
				prefab = Config.Instance.match3Data.GetElementPrefabByName(this.data.prefab);
				color = Config.Instance.match3Data.GetColorTypeByName(this.data.color);

				elementType = prefab.GetComponent<IElement>().ElementType;

				sprite.Value = elementType.GetGUISprite(color);
				// Field-only tracked types hide the amount here, but the check below shows it
				// again whenever a FieldController exists.
				showAmount.Value = elementType != null && elementType.bTrackFieldAmountOnly ? false : true;

				if (FieldController.Instance != null)
				{
					showAmount.Value = true;

					if (elementType != null && elementType.bTrackFieldAmountOnly && !bIgnoreFieldAmountTracking)
						amount.Value = CountFieldElements(elementType);

					// For special prefabs, counts matching tokens already on the field and passes
					// that count, the target amount and the level's spawn delays to SpecialState.
					if (Config.Instance.match3Data.specialPrefabs.Contains(Config.Instance.match3Data.GetElementPrefabByName(this.data.prefab)))
					{
						int specialsCurrentAmount = 0;

						FieldController.Instance.GetField().ForEveryActiveInnerCell(
							(ActiveCell cell) =>
							{
								if (cell.pToken != null && cell.pToken.ElementType == elementType)
									specialsCurrentAmount++;
							}
						);

						LevelData levelData = Config.Instance.match3Data.levelDataManager.GetLevelData<LevelData>();
						specialState = new VM_LevelTargetSpace.SpecialState(
							Config.Instance.match3Data.GetElementPrefabByName(this.data.prefab),
							elementType,
							specialsCurrentAmount,
							amount.Value,
							levelData.specialsFirstSpawnDelay,
							levelData.specialsSpawnDelay);
					}
				}
			}
			else
			{
                sprite.Value = null;
			}
		}
	}

	public void RegisterFieldGameListeners ()
	{
		var field = FieldController.Instance.GetField();

		field.onElementDestroyed.AddListener(OnElementDestroyedListener);
		field.onElementExpunged.AddListener(OnElementExpungedListener);
		field.onElementSpawned.AddListener(OnElementSpawnedListener);
	}

	public void UnregisterFieldGameListeners ()
	{
		var field = FieldController.Instance.GetField();

		field.onElementDestroyed.RemoveListener(OnElementDestroyedListener);
		field.onElementExpunged.RemoveListener(OnElementExpungedListener);
		field.onElementSpawned.RemoveListener(OnElementSpawnedListener);
	}

	void OnElementDestroyedListener (IElement element)
	{
		if (elementType == null || go.Value == null)
			return;

        // Elements without a color are matched under the random color's name; the prefab name is
        // the instance name with Unity's "(Clone)" suffix cut off.
        string color = element.ColorType != null ? element.ColorType.name : Config.Instance.match3Data.randomColor.name;
        string prefab = element.Transform.name.Substring(0, element.Transform.name.IndexOf("(Clone)"));

		AccountForDestroyedElement(element, color, prefab);
	}

	void OnElementExpungedListener (IElement element)
	{
		if (elementType == null || go.Value == null)
			return;

		string color = element.ColorType != null ? element.ColorType.name : Config.Instance.match3Data.randomColor.name;
		string prefab = element.Transform.name.Substring(0, element.Transform.name.IndexOf("(Clone)"));

		int tmp = 0;

		// Hack...
		if (int.TryParse (prefab.Substring (prefab.Length - 1), out tmp))
		{
			// A trailing digit is replaced by 1, so "Box3" becomes "Box1" and every numbered
			// variant counts against the target prefab ending in 1.
			prefab = prefab.Substring (0, prefab.Length - 1) + "1";
		}

		AccountForDestroyedElement(element, color, prefab);
	}

	void AccountForDestroyedElement (IElement element, string color, string prefab)
	{		
		bool bCountAsTarget = false;

		// When both this target's type and the element's type count as tokens, only the color has
		// to match; otherwise the prefab names must match.
		if (element.ElementType != null && element.ElementType.bCountAsToken && elementType != null && elementType.bCountAsToken)
		{
			bCountAsTarget = color == this.color.name;

		}
		else
		{
			bCountAsTarget = prefab == this.prefab.name;
		}

		// Changes in Target collecting
		if (bCountAsTarget && amount.Value > 0 && reached.Value == false)
		{
			if (element.ElementType != null && element.ElementType.bTweenToGUI)
			{
				EventManager.TriggerEvent("OnTargetTweenStarted");

				VM_LevelHUD.Instance.AddTargetTween
				(
					collectableTweenObjectPrefab, 
					sprite.Value,
					FieldController.Instance.GetField().ParentTransform, 
					element.Transform.position, 
					go.Value.transform.position, 
					0.5f, 
					collectablesEase, 
					() => 
					{
						// amount drops only when a tween finishes, so several tweens can start for
						// the last remaining units; Max keeps the value from going below zero.
						amount.Value = Mathf.Max(0, amount.Value - 1);
                        EventManager.TriggerEvent("OnTargetTweenFinished");
					}
				);
			}
			else
			{
				amount.Value--;
			}
		}

		// Changes in tracking elements on the Field
		if (elementType != null && elementType.bTrackFieldAmountOnly && elementType == element.ElementType)
		{
			// For field-only tracking, the recount overwrites whatever the target branch above did
			// to amount.
			amount.Value = CountFieldElements(elementType);
		}
	}

	void OnElementSpawnedListener (GameObject go)
	{
		if (elementType == null)
			return;

		// Changes in tracking elements on the Field
		if (elementType != null && elementType.bTrackFieldAmountOnly)
		{
			amount.Value = CountFieldElements(elementType);
		}
			
		if (specialState != null)
		{
			specialState.OnElementSpawned(go);
		}
	}

	/// <summary>
	/// totalCount counts unblocked active inner cells, while elementCount counts every active inner
	/// cell holding the type. With inverse tracking, 40 unblocked cells and 12 matching cells
	/// return 28.
	/// </summary>
	int CountFieldElements (ElementType elementType)
	{
        int totalCount = 0;
		int elementCount = 0;

		var highlightedCells = new List<string>();

        FieldController.Instance.GetField().ForEveryActiveInnerCell(
			(ActiveCell cell) => 
         	{
                totalCount += cell.IsBlocked ? 0 : 1;

				if (cell.ContainsElementWithType(elementType))
					elementCount++;

				if (cell.ContainsElementWithType(elementType))
					highlightedCells.Add("" + cell.Row + ":" + cell.Column);
			}
		);

		if (elementType.bInverseTracking)
			return totalCount - elementCount;
		else
			return elementCount;
	}
}
