/*
 * Aura effects attached to 2D display objects. Each AuraDisplay spawns a full or mini aura prefab
 * on Show, adds an AuraLocationSync that follows its target, and drops it on Hide. Live sync
 * components are held in a static list so that all auras can be toggled or destroyed together. A
 * component removes itself from that list when it is destroyed.
 */
using System.Collections.Generic;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Battles.Views
{
    public class AuraDisplay
    {
		pumpkin.display.DisplayObject target = null;
        AuraLocationSync Aura = null;
		bool IsMini;

		public AuraDisplay(pumpkin.display.MovieClip guide, bool isMini)
        {
			target = guide;
            IsMini = isMini;
		}

        static AuraDisplay()
        {
            allAuras = new List<AuraLocationSync>();
        }

		internal static readonly List<AuraLocationSync> allAuras;

		public static bool Visible
		{
            set
            {
                if (allAuras == null) return;
                // Toggles only the auras in the list now; auras created later are not affected.
                allAuras.ForEach(aura => aura.gameObject.SetActive(value));
            }
		}

        public static void DestroyAll()
        {
            if (allAuras == null) return;

            // Object.Destroy takes effect later in the frame, so the list is cleared here
            // directly.
            allAuras.ForEach(GameObject.Destroy);
            allAuras.Clear();
        }

        public bool IsShow { get; private set; }

        public void Show()
		{
            BattleEmbededResource res = IsMini ? BattleEmbededResource.Aura_mini : BattleEmbededResource.Aura;
			GameObject auraGo = BattleEmbededResourceLoader.Instantiate<GameObject>(res);
			// If instantiation fails, IsShow stays false and nothing is tracked.
			if (auraGo != null)
			{
                Aura = auraGo.AddComponent<AuraLocationSync>();
				Aura.Target = target;
                Aura.Offset = Vector2.zero;
                allAuras.Add(Aura);
				IsShow = true;
			}
		}

		public void Hide()
		{
			IsShow = false;

			if (Aura != null)
			{
                if ( allAuras.Contains (Aura) ) {
                    allAuras.Remove(Aura);
                }
				// Destroys the component; its OnDestroy then destroys the GameObject.
				UnityEngine.Object.Destroy(Aura);
			}

            Aura = null;
		}
    }

    public class AuraLocationSync : SyncLocation3D
    {
        private void Awake()
        {
            Transform parent = transform;
            // Rotation is added only when the prefab has exactly two children. The second child
            // gets a RotZ2 with value -0.2.
            if (parent.childCount != 2) return;

			GameObject effect = parent.gameObject.transform.GetChild(1).gameObject;
            RotZ2 rotz = effect.AddComponent<RotZ2>();
            rotz.Val = -0.2f;
        }

        void OnDestroy()
        {
            if ( AuraDisplay.allAuras.Contains(this) ) {
                AuraDisplay.allAuras.Remove(this);
            }
            Destroy(gameObject);
        }
    }
}
