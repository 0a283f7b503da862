/*
 * Attaches a full or mini aura prefab that follows a display object through an AuraLocationSync
 * component. A shared static list tracks every live aura so that all of them can be shown or
 * hidden, or destroyed, at once. Show adds the component to the list; Hide removes it and destroys
 * it.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    /// <summary>
    /// Auraの表示
    /// </summary>
    public class AuraDisplay
    {
        internal static readonly List<AuraLocationSync> allAuras = new List<AuraLocationSync>();
        public static bool Visible
        {
            set
            {
                if (allAuras == null){return;}
                allAuras.ForEach(aura =>
                {
                    // The setter changes the active state of each tracked aura's GameObject.
                    aura.gameObject.SetActive(value);
                });
            }
        }

        DisplayObject target;
        AuraLocationSync Aura;
        bool IsMini;

        public AuraDisplay(MovieClip guide, bool isMini)
        {
            target = guide;
            IsMini = isMini;
        }

        public bool IsShow { get; private set; }

        public static void DestroyAll()
        {
            if (allAuras == null){return;}
            allAuras.ForEach(UnityEngine.Object.Destroy);
            allAuras.Clear();
        }

        public void Show()
        {
            var type = IsMini ? BattleEmbededResource.BATTLE_AURA_MINI : BattleEmbededResource.BATTLE_AURA;
            var tmp = ResourceLoader.Instantiate<GameObject>(type);

            // If instantiation returns null, nothing is tracked and IsShow stays false.
            if (tmp != null)
            {
                Aura = tmp.AddComponent<AuraLocationSync>();
                Aura.Target = target;
                allAuras.Add(Aura);
                IsShow = true;
            }
        }

        public void Hide()
        {
            IsShow = false;
            if (Aura != null)
            {
                if (allAuras.Contains(Aura))
                {
                    allAuras.Remove(Aura);
                }
                // The tracked reference is dropped before destruction so that Visible and
                // DestroyAll no longer reach it.
                Object.Destroy(Aura);
            }
            Aura = null;
        }
    }
}
