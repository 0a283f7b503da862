/*
 * Shows and removes the confusion particle effect on a battle target. ConfusionDisplay takes a
 * pooled pair of objects, a transition effect and a looping confusion effect, and keeps both
 * attached to a display object through ConfusionLocationSync components. Every active sync is kept
 * in a static list so visibility and teardown can be applied to all of them at once. Show plays
 * the transition and starts the confusion effect 55 frames later. Hide returns the pair to its
 * pool and unregisters both syncs.
 */
using System;
using UnityEngine;
using pumpkin.display;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Presentations;

namespace BraleZo.ReversiD.Battles.Views {

    /// <summary>
    /// Pair of particle objects handled as one pooled unit. Either may be null, and every member
    /// skips the null one.
    /// </summary>
    public class ConfusionParticle : IGameObjectContainer {

        public GameObject confusion;
        public GameObject transition;

        public List<GameObject> Children {
            get {
                // A new list is built on each access, so changing it does not affect the pair.
                var list = new List<GameObject>();
                if (confusion != null) {
                    list.Add(confusion);
                }
                if (transition != null) {
                    list.Add(transition);
                }
                return list;
            }
        }

        public void SetActive(bool value) {
            if (confusion != null) {
                confusion.SetActive(value);
            }
            if (transition != null) {
                transition.SetActive(value);
            }
        }

        public void Destroy() {
            // Both references are cleared after destroying, so the pair cannot be reused once
            // destroyed.
            UnityEngine.Object.Destroy(confusion);
            confusion = null;

            UnityEngine.Object.Destroy(transition);
            transition = null;
        }
    }

	public class ConfusionDisplay {

		/// <summary>
		/// Syncs of every confusion currently shown, across all displays. Show adds to it, and Hide
		/// and ConfusionLocationSync.OnDestroy remove from it.
		/// </summary>
		internal static readonly List<ConfusionLocationSync> allConfusions;
		DisplayObject _target;
		bool _isMini;

		ConfusionLocationSync _locSync, _locSync2;

		public ConfusionDisplay(MovieClip guide, bool isMini, Vector2 offset)
		{
			_target = guide;
			_isMini = isMini;
			_offset = offset;
		}

		static ConfusionDisplay() {
			allConfusions = new List<ConfusionLocationSync>();
		}

		public static bool Visible {
			set {
				if (allConfusions == null) return;
				// Toggles every registered effect at once without changing which displays are
				// shown.
				allConfusions.ForEach(aura => aura.gameObject.SetActive(value));
			}
		}

		public static void DestroyAll()
		{
			if (allConfusions == null) return;
			// Destroys the sync components themselves, not their game objects, then empties the
			// registry.
			allConfusions.ForEach(UnityEngine.Object.Destroy);
			allConfusions.Clear();
		}

		ConfusionParticle _confuse;
		Vector2 _offset;

		public IEnumerator Show()
		{
			// A display that is already showing does nothing, so repeated Show calls do not take a
			// second pair from the pool.
			if (_confuse != null) yield break;
			_confuse = _isMini ? BattleObjectPool.ConfusionMiniPool.New() : BattleObjectPool.ConfusionPool.New();
			// An empty pool leaves the display unshown, so a later Show can try again.
			if(_confuse == null) yield break;
			_locSync = _confuse.confusion.GetComponent<ConfusionLocationSync>();
			// Pooled objects keep their sync component, so it is added only the first time.
			if (_locSync == null) _locSync = _confuse.confusion.AddComponent<ConfusionLocationSync>();
			_locSync.Target = _target;
			_locSync.Offset = _offset;
			// Registered for Visible and DestroyAll, and unregistered in Hide or in
			// ConfusionLocationSync.OnDestroy.
			allConfusions.Add(_locSync);
			_locSync2 = _confuse.transition.GetComponent<ConfusionLocationSync>();
			// The transition sync gets only the target; its offset is left as it was.
			if (_locSync2 == null) _locSync2 = _confuse.transition.AddComponent<ConfusionLocationSync>();
			_locSync2.Target = _target;
			allConfusions.Add(_locSync2);

			_confuse.transition.SetActive(true);
			var transitionParticles = _confuse.transition.GetComponentsInChildren<ParticleSystem>();
			transitionParticles.ToList().ForEach(p => ParticleManager.PlayParticle(p));
			// Keeps the pair this call started with, to check after the wait.
			var shown = _confuse;
			for(int frm = 0; frm < 55; frm++) {
				yield return null;
			}
			// If Hide, or a Hide followed by a new Show, replaced _confuse during the 55 frames,
			// the confusion effect is not started on a pair that has been handed back.
			if (_confuse != shown) yield break;
			_confuse.confusion.SetActive(true);
			var confusionParticles = _confuse.confusion.GetComponentsInChildren<ParticleSystem>();
			confusionParticles.ToList().ForEach(p => ParticleManager.PlayParticle(p));
		}

		public void Hide()
		{
			// Returns the pair to the pool it came from, chosen by _isMini.
			if (_isMini) {
				if(BattleObjectPool.ConfusionMiniPool != null) BattleObjectPool.ConfusionMiniPool.Return(_confuse);
			} else {
				if(BattleObjectPool.ConfusionPool != null) BattleObjectPool.ConfusionPool.Return(_confuse);	
			}
			allConfusions.Remove(_locSync);
			allConfusions.Remove(_locSync2);
			// Clearing the fields lets a later Show take a fresh pair and makes any Show still
			// waiting stop at its check.
			_locSync = null;
			_locSync2 = null;
			_confuse = null;
		}
	}

	public class ConfusionLocationSync : SyncLocation3D {

		/// <summary>
		/// Keeps the static registry from holding a destroyed component when the object is
		/// destroyed without Hide.
		/// </summary>
		void OnDestroy() {
			if (ConfusionDisplay.allConfusions.Contains(this)) {
				ConfusionDisplay.allConfusions.Remove(this);
			}		
		}
	}
}
