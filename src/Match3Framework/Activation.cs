/*
 * Defines an activation effect as a ScriptableObject asset whose subclasses choose the affected
 * cells and drive a process through StartWithProcess and UpdateWithProcess. GetProcess builds an
 * ActivationProcess, either for an originating component or for a bare cell. It raises the field's
 * onActivationProcess event with that process before returning it. TimerUpdate ends a process once
 * its countdown reaches zero.
 */
using Match3Framework.Components;
using Match3Framework.Core;
using Match3Framework.Processess;
using System.Collections.Generic;
using UnityEngine;

namespace Match3Framework {
	public abstract class Activation : ScriptableObject {
		public SoundType soundType;
		protected List<BorderCell> affectedBorderCells;

		protected abstract List<ActiveCell> GetAffectedCells(ICell cell);

		public abstract void StartWithProcess(ActivationProcess process);
		public abstract void UpdateWithProcess(ActivationProcess process);

		public ActivationProcess GetProcess(Activatable originComponent) {
			var process = new ActivationProcess();
			process.Init(originComponent, originComponent.pElement.pCell as IActiveCell, GetAffectedCells(originComponent.pElement.pCell), this);
			originComponent.pElement.pCell.pField.onActivationProcess.Invoke(process);
			return process;
		}

		public ActivationProcess GetProcess(ActiveCell cell) {
			var process = new ActivationProcess();
			process.Init(null, cell, GetAffectedCells(cell), this);
			cell.pField.onActivationProcess.Invoke(process);
			return process;
		}

		protected void TimerUpdate(ActivationProcess process) {
			process.timer -= Time.deltaTime;
			if(process.timer <= 0.0f) {
				process.Finish();
			}
		}

		/// <summary>
		/// Rebuilds the list from scratch on every call and adds each border only once, even where
		/// two affected cells share it.
		/// </summary>
		protected virtual void CompileAffectedBorderCells(List<ActiveCell> affectedCells) {
			this.affectedBorderCells = new List<BorderCell>();

			for(int i = 0; i < affectedCells.Count; i++) {
				List<BorderCell> temp = affectedCells[i].pField.GetSurroundingBorderCells(affectedCells[i]);
				for(int j = 0; j < temp.Count; j++) {
					if(!affectedBorderCells.Contains(temp[j])) affectedBorderCells.Add(temp[j]);
				}
			}
		}
	}
}
