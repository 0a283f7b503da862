/*
 * Collects pending cell changes per skill, applies them to the board model through Modify, and
 * plays the matching view animations through Presentation. Each skill key holds one list, and each
 * entry sets a tribe bonus, sets a special cell type, or clears the cell. Modify and Presentation
 * both re-fetch cells from the given board by the stored location, so a registered ICell is used
 * only for its Location.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Views;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Battles.Models
{
    public class CellModifyRegistroy
    {
        private readonly Dictionary<string, List<ModificationInfo>> _registory =
            new Dictionary<string, List<ModificationInfo>>();

        public void RegisterModification(ISkill skill, ICell cell, Tribe tribe, Region owner)
        {
            var info = GetOrCreateInfo(skill);
            info.Add(new ModificationInfo { cell = cell, tribe = tribe, owner = owner });
        }

        public void RegisterModification(ISkill skill, ICell cell, SpecialCellType special, Region owner)
        {
            var info = GetOrCreateInfo(skill);
            info.Add(new ModificationInfo { cell = cell, special = special, owner = owner });
        }

        /// <summary>
        /// Records a clearing entry; toEmpty makes Modify remove both the tribe bonus and the
        /// special type.
        /// </summary>
        public void RegisterModification(ISkill skill, ICell cell)
        {
            var info = GetOrCreateInfo(skill);
            info.Add(new ModificationInfo { cell = cell, toEmpty = true });
        }

        public bool ContainsCell(ICell cell)
        {
            if (cell == null)
                return false;

            // Matches by Location equality across every skill's list rather than by reference, so
            // a different ICell object at the same location still counts.
            return _registory.Values.Any((info) => info.Any((mInfo) => mInfo.cell.Location.Equals(cell.Location)));
        }

        public void Modify(IBoard board)
        {
            _registory.Values.ToList().ForEach((info) =>
            {
                info.ForEach((mInfo) =>
                {
                    var cell = board.GetCellByLocation(mInfo.cell.Location);
                    // A tribe entry wins over a special entry, and a special entry wins over
                    // toEmpty, if one entry carries more than one of them.
                    if (mInfo.tribe != Tribe.UNKNOWN)
                    {
                        cell.ChangeTribeBonus(mInfo.tribe, mInfo.owner);
                    }
                    else if (mInfo.special != SpecialCellType.UNKNOWN)
                    {
                        cell.ChangeSpecialCellType(mInfo.special, mInfo.owner);
                    }
                    else if (mInfo.toEmpty)
                    {
                        cell.RemoveTribeBonusAndSpeciaCellType();
                    }
                });
            });
        }

        private string GetRegistryKey(ISkill skill)
        {
            // A skill's primary and non-primary uses get separate lists; for example UqId "12"
            // gives "12_s" or "12_c".
            return skill.UqId + "_" + (skill.IsPrimary ? "s" : "c");
        }

        /// <summary>
        /// Returns the stored list and adds an empty one on first use, so later registrations under
        /// the same key append to it.
        /// </summary>
        private List<ModificationInfo> GetOrCreateInfo(ISkill skill)
        {
            var registryKey = GetRegistryKey(skill);
            var noRegistoryKey = !_registory.ContainsKey(registryKey);
            List<ModificationInfo> info = (!noRegistoryKey) ? _registory[registryKey] : new List<ModificationInfo>();

            if (noRegistoryKey)
                _registory.Add(registryKey, info);

            return info;
        }

        public List<ModificationInfo> GetInfo(ISkill skill)
        {
            var registryKey = GetRegistryKey(skill);
            var noRegistoryKey = !_registory.ContainsKey(registryKey);

            // Unlike GetOrCreateInfo, a missing key returns a fresh list that is not stored, so
            // adding to it registers nothing.
            List<ModificationInfo> info = (!noRegistoryKey) ? _registory[registryKey] : new List<ModificationInfo>();
            return info;
        }

        public IEnumerator Presentation(IBoard board)
        {
            GameBoardView boardView = GameBoardView.Instance;
            // Skill groups run one after another through Routine.Serial, and all entries inside
            // one group run together through Routine2.Parallel.
            return Routine.Serial(_registory.Values.ToList().Select((info) =>
            {
                return Routine2.Parallel(info.Select<ModificationInfo, IEnumerator>((mInfo) =>
                {
                    var cell = board.GetCellByLocation(mInfo.cell.Location);
                    var loc = cell.Location;
                    // A null location or a missing view logs the cell and substitutes an empty
                    // routine, so the rest of the group still plays.
                    if (loc == null)
                    {
                        UnityEngine.Debug.LogError(string.Format("cell.Location is null. {0},{1}", cell.Col, cell.Row));
                        return Routine2.Empty();
                    }
                    var cellView = boardView.GetCellByLocation(loc);
                    if (cellView == null)
                    {
                        UnityEngine.Debug.LogError(string.Format("cellView is null. {0},{1}", loc.Col, loc.Row));
                        return Routine2.Empty();
                    }

                    // Uses the same precedence as Modify: tribe first, then special, then
                    // clearing.
                    return (mInfo.tribe != Tribe.UNKNOWN) ? ChangeCell(loc, mInfo.tribe, mInfo.owner) :
                        (mInfo.special != SpecialCellType.UNKNOWN) ? ChangeCell(loc, mInfo.special, mInfo.owner) :
                        (mInfo.toEmpty) ? ChangeCell(loc) : Routine2.Empty();
                })).EndTime(0.7f);
            }).Cast<IEnumerator>());
        }

        /// <summary>
        /// Sets the view's tribe and owner and starts its effect on the first step, then yields
        /// once.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc, Tribe tribe, Region owner)
        {
            AudioManager.PlayAudioEvent("sfx_btl037");
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            cellView.Tribe = tribe;
            cellView.SpecialCellOwner = owner;
            cellView.ShowCellModifyEffect(tribe, owner);

            yield return null;
        }

        private static IEnumerator ChangeCell(ILocation loc, SpecialCellType special, Region owner)
        {
            AudioManager.PlayAudioEvent("sfx_btl037");
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            cellView.SpecialCellType = special;
            cellView.SpecialCellOwner = owner;
            cellView.ShowCellModifyEffect(special, owner);
            yield return null;
        }

        /// <summary>
        /// The view is looked up when the routine is built. The sound and effect run in parallel
        /// with RemoveTribeAndSpecialCellType, which is wrapped in Routine2.Then with 0.5f, and a
        /// missing view gives an empty routine.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc)
        {
            var cellView = GameBoardView.Instance.GetCellByLocation(loc);
            return cellView != null
                ? Routine2.Parallel(Routine2.Func(() =>
                {
                    AudioManager.PlayAudioEvent("sfx_btl037");
                    cellView.ShowCellModifyEffect();
                }), Routine2.Then(0.5f,
                    Routine2.Func(cellView.RemoveTribeAndSpecialCellType)))
                : Routine2.Empty();
        }
    }
}
