/*
 * Runs PrefabPreload entries in a coroutine, one entry per frame after an initial one-frame wait,
 * reports progress as a fraction and then calls the finish callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LandeLor {
	public class PrefabsPreloader : MonoBehaviour {
		public PrefabsPreloader() { }

		System.Action<float> progressCallback;
		System.Action finishCallback;

		public void PreloadAsync(PrefabPreload[] preloads, System.Action<float> progressCallback, System.Action finishCallback) {
			this.progressCallback = progressCallback;
			this.finishCallback = finishCallback;
			StartCoroutine(PreloadAssets(preloads));
		}

		IEnumerator PreloadAssets(PrefabPreload[] preloads) {
			
			yield return null;
			yield return StartCoroutine(Preload(preloads));
		}

		IEnumerator Preload(PrefabPreload[] preloads) {
			
			int preloaded = 0;
			
			while (preloaded < preloads.Length) {
				preloads[preloaded].Preload();
				preloaded++;
				// Reports the fraction of entries done: with four entries it reports 0.25, 0.5,
				// 0.75 and then 1. An empty array skips progress reports and finishes right after
				// the first wait.
				progressCallback((float)preloaded / preloads.Length);
				yield return null;
			}

			finishCallback();
		}
	}
}
