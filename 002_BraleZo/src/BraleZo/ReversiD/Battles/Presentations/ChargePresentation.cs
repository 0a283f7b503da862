/*
 * Keeps one pooled ChargeView per charge-type skill, keyed by the skill's UqId, and drives its
 * flash and value display during battle. Initialize must run first: it drops any existing views
 * and stores the registry that adds and flashes consult for charged values. AddChargeEffect
 * validates a skill and returns a routine that takes a view from BattleObjectPool, attaches it
 * under the matching backstage piece and records it. RemoveChargeEffect and ClearChargeEffect hand
 * views back to the pool. FlashAll runs GetFlashPresentation for every recorded view on the
 * player's turn, which stores the current value and max state on each view for ShowValue to read
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using UniLinq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Presentations
{
    public static class ChargePresentation
    {
        /// <summary>
        /// Extra time appended through EndTime to FlashAll's parallel routine, used only when at
        /// least one view exists.
        /// </summary>
        private const float FlashWaitDuration = 0.8f;

        /// <summary>
        /// Maps a skill UqId to its live view; a key appears only after the routine returned by
        /// AddChargeEffect has run and found a parent container.
        /// </summary>
        private static Dictionary<string, ChargeView> _chargeViews = new Dictionary<string, ChargeView>();
        private static ChargedValueRegistry _chargedValueRegistry;

        public static void Initialize(ChargedValueRegistry chargedValueRegistry)
        {
            // Clearing before the registry is swapped returns views made for the previous registry
            // to the pool, so none stay keyed under old skill ids.
            ClearChargeEffect();
            _chargedValueRegistry = chargedValueRegistry;
        }

        public static IEnumerator AddChargeEffect(ISkillDef skillDef)
        {
            // Each failed check below logs and returns an empty routine, so callers can always run
            // the result without checking it for null.
            if (_chargedValueRegistry == null)
            {
                Debug.LogError("ChargedValueRegistry not found.");
                return Routine2.Empty();
            }

            var skillUqId = skillDef.UqId;

            if (!_chargedValueRegistry.HasChargedValue(skillUqId))
            {
                Debug.LogError(string.Format("{0} is not registered.", skillUqId));
                return Routine2.Empty();
            }

            // Blocks a second view for the same skill, since Dictionary.Add inside the routine
            // would throw on a duplicate key.
            if (_chargeViews.ContainsKey(skillUqId))
            {
                Debug.LogError(string.Format("{0} is already added.", skillUqId));
                return Routine2.Empty();
            }

            // The pool is touched only when the returned routine runs, not when AddChargeEffect is
            // called.
            return Routine2.Func(() =>
            {
                var chargeView = BattleObjectPool.ChargeViewPool.New();
                var parentView = GetChargeViewContainer(skillDef);

                // With no backstage piece to attach to, the view just taken goes straight back to
                // the pool and nothing is recorded.
                if (parentView == null)
                {
                    BattleObjectPool.ChargeViewPool.Return(chargeView);
                    return;
                }

                chargeView.Initialize(skillDef.UqId, skillDef.Id, parentView);
                _chargeViews.Add(skillUqId, chargeView);
            });
        }

        private static DisplayObjectContainer GetChargeViewContainer(ISkillDef skillDef)
        {
            var chargeViewName = skillDef.UqId;
            // The parent is looked up on the player's backstage UI by the skill UqId; the as-cast
            // gives null both when no piece exists and when the piece is not a
            // DisplayObjectContainer.
            var parent = BackstagePresentation.PlayerBS.BattleUI.GetBackStagePieceByUqID(chargeViewName) as DisplayObjectContainer;

            if (parent == null)
            {
                Debug.LogError(string.Format("invalid BackStagePiece: {0}", chargeViewName));
            }

            return parent;
        }

        public static IEnumerator AddChargeEffect(List<ICard> entry)
        {
            if (entry == null)
            {
                return Routine2.Empty();
            }

            // Only cards whose primary skill is a charge type get a view, and their add routines
            // are combined in parallel; with three cards of which two are charge type, two
            // AddChargeEffect routines are combined.
            return Routine2.Parallel(entry
                .Where(card => SkillUtils.IsChargeType(card.Skill_Primary))
                .ToList()
                .Select(card => AddChargeEffect(card.Skill_Primary)));
        }

        public static IEnumerator RemoveChargeEffect(string skillUqId)
        {
            // Removing an id with no view is a no-op rather than an error.
            if (!_chargeViews.ContainsKey(skillUqId))
            {
                return Routine2.Empty();
            }

            return Routine2.Func(() =>
            {
                // The value is hidden immediately before the view goes back to the pool, so a
                // reused view does not start out showing the old number.
                _chargeViews[skillUqId].HideValue_Immediately();
                BattleObjectPool.ChargeViewPool.Return(_chargeViews[skillUqId]);
                _chargeViews.Remove(skillUqId);
            });
        }

        public static void ClearChargeEffect()
        {
            if (_chargeViews.Count == 0)
                return;

            // When the pool is not initialized the views are not returned to it, but the map is
            // still emptied.
            if (BattleObjectPool.IsInitialized)
            {
                _chargeViews.Keys
                    .ToList()
                    .ForEach(key => BattleObjectPool.ChargeViewPool.Return(_chargeViews[key]));
            }
            _chargeViews.Clear();
        }

        public static IEnumerator FlashAll(int turnCount, bool isPlayersTurn)
        {
            // Charge views flash only on the player's turn; on the opponent's turn an empty
            // routine is returned.
            if (!isPlayersTurn)
            {
                return Routine2.Empty();
            }

            // The key set and count are read inside the lambda given to Routine2.Lazy, not when
            // FlashAll is called. EndTime is 0 with no views and FlashWaitDuration (0.8)
            // otherwise, so an empty set adds no wait.
            return Routine2.Lazy(() => Routine2.Parallel(_chargeViews.Keys.Select(key => GetFlashPresentation(key, turnCount)))
                .EndTime(_chargeViews.Count <= 0 ? 0 : FlashWaitDuration));
        }

        public static IEnumerator GetFlashPresentation(string skillUqId, int turnCount)
        {
            if (!_chargeViews.ContainsKey(skillUqId))
            {
                return Routine2.Empty();
            }

            if (_chargedValueRegistry == null)
            {
                Debug.LogError("ChargedValueRegistry not found.");
                return Routine2.Empty();
            }

            var view = _chargeViews[skillUqId];
            // The value comes from the registry for this turn count, and IsMax is asked about that
            // same value, so both reflect the given turn.
            var chargedValue = _chargedValueRegistry.GetChargedValue(skillUqId, turnCount);
            var isMax = _chargedValueRegistry.IsMax(skillUqId, chargedValue);

            // These are assigned when GetFlashPresentation is called, before the returned routine
            // runs, and they stay on the view; ShowValue relies on the stored IsMax to pick
            // FlashMax or Flash.
            view.ChargedValue = chargedValue;
            view.IsMax = isMax;

            // The flash animation and the on-charge value display are started together.
            return Routine2.Parallel(
                                    isMax ? view.FlashMax() : view.Flash(),
                                    Routine2.Func(() => view.ShowValue_OnCharge())
                                );
        }

        public static void ShowValue(string skillUqId)
        {
            if (!_chargeViews.ContainsKey(skillUqId))
            {
                return;
            }

            var view = _chargeViews[skillUqId];
            // The flash runs as a separate coroutine that is not awaited, so the value is shown
            // straight away while it plays.
            UnityUtils.StartCoroutine(view.IsMax ? view.FlashMax() : view.Flash());
            view.ShowValue();
        }

        public static void HideValue(string skillUqId)
        {
            if (!_chargeViews.ContainsKey(skillUqId))
            {
                return;
            }

            _chargeViews[skillUqId].HideValue();
        }

        public static void ClearValue()
        {
            // Hides the value on every view at once without removing any view or returning it to
            // the pool.
            _chargeViews.Keys
                        .ToList()
                        .ForEach(key => _chargeViews[key].HideValue_Immediately());
        }
    }
}
