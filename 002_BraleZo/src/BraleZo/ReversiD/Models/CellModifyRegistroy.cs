/*
 * Collects cell changes that skills request, grouped per skill. It later applies them to a board
 * model through Modify and plays them on GameBoardView through Presentation. Each entry names a
 * target cell and one change: a tribe bonus with an owner, a special cell type with an owner, or a
 * reset to an empty cell. Registering again for the same skill appends to that skill's list.
 * Modify and Presentation look cells up by location on the board they receive, so entries need not
 * come from that board's own cell objects.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Models
{
    public class CellModifyRegistroy
    {
        /// <summary>
        /// Maps a skill key from GetRegistryKey to its modifications, in registration order within
        /// each list.
        /// </summary>
        private readonly Dictionary<string, List<ModificationInfo>> _registory =
                new Dictionary<string, List<ModificationInfo>>();

        public CellModifyRegistroy()
        {
        }

        /// <summary>
        /// Records a tribe-bonus change. Modify and Presentation test tribe before special, so a
        /// tribe other than NONE decides the entry.
        /// </summary>
        public void RegisterModification(ISkill skill, ICell cell, Tribe tribe, Region owner)
        {
            var modInfo = GetOrCreateInfo(skill);
            modInfo.Add(new ModificationInfo
                        {
                                cell = cell,
                                tribe = tribe,
                                owner = owner
                        });
        }

        /// <summary>
        /// Records a special-cell-type change with its owner. It takes effect only while the
        /// entry's tribe is NONE.
        /// </summary>
        public void RegisterModification(ISkill skill, ICell cell, SpecialCellType special, Region owner)
        {
            var modInfo = GetOrCreateInfo(skill);
            modInfo.Add(new ModificationInfo
                        {
                                cell = cell,
                                special = special,
                                owner = owner
                        });
        }

        /// <summary>
        /// Records a reset that removes both tribe bonus and special type. No owner is stored.
        /// </summary>
        public void RegisterModification(ISkill skill, ICell cell)
        {
            var modInfo = GetOrCreateInfo(skill);
            modInfo.Add(new ModificationInfo
                        {
                                cell = cell,
                                toEmpty = true
                        });
        }

        /// <summary>
        /// A null cell gives false. Matching compares locations across every skill's list, so a
        /// different cell object at the same location counts as contained.
        /// </summary>
        public bool ContainsCell(ICell cell)
        {
            if (cell == null)
            {
                return false;
            }

            return _registory.Values.Any(info => info.Any(mInfo => mInfo.cell.Location.Equals(cell.Location)));
        }

        public void Modify(IBoard board)
        {
            // Snapshot of the per-skill lists, walked skill by skill.
            var modes = _registory.Values.ToList();
            modes.ForEach(info =>
                          {
                              info.ForEach(mInfo =>
                                           {
                                               // Resolves the entry on the board passed in, so the
                                               // change lands on that board's cell rather than on
                                               // the registered cell object.
                                               var cell = board.GetCellByLocation(mInfo.cell.Location);

                                               // Priority is tribe, then special type, then reset.
                                               // An entry with neither a tribe nor a special type
                                               // and with toEmpty false changes nothing.
                                               if (mInfo.tribe != Tribe.NONE)
                                               {
                                                   cell.ChangeTribeBonus(mInfo.tribe, mInfo.owner);
                                               }
                                               else if (mInfo.special != SpecialCellType.NONE)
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

        /// <summary>
        /// 登録に当たって、そのスキルを一意に特定するキーを作る
        /// </summary>
        private string GetRegistryKey(ISkill skill)
        {
            // A primary skill with UqId 12 gives "12_s" and any other gives "12_c", so a card's
            // two skills keep separate lists.
            return skill.UqId + "_" + (skill.IsPrimary ? "s" : "c");
        }

        /// <summary>
        /// スキルごとのデータ置き場を取得する。なければ作る
        /// </summary>
        private List<ModificationInfo> GetOrCreateInfo(ISkill skill)
        {
            // On first use for a key, a new list is created and stored, so later registrations for
            // the same skill append to it.
            string key = GetRegistryKey(skill);
            bool firstAccess = !_registory.ContainsKey(key);
            List<ModificationInfo> info = firstAccess ? new List<ModificationInfo>() : _registory[key];

            if (firstAccess)
            {
                _registory.Add(key, info);
            }

            return info;
        }

        /// <summary>
        /// スキルをキーにして情報を出す
        /// </summary>
        public List<ModificationInfo> GetInfo(ISkill skill)
        {
            // Unlike GetOrCreateInfo, this does not store the new empty list for an unknown skill.
            // Adding to that returned list is not kept, while the list returned for a known skill
            // is the stored one itself.
            string key = GetRegistryKey(skill);
            bool firstAccess = !_registory.ContainsKey(key);
            var info = firstAccess ? new List<ModificationInfo>() : _registory[key];

            return info;
        }

        public IEnumerator Presentation(IBoard board)
        {
            GameBoardView boardView = GameBoardView.Instance;
            // One step per skill, run one after another through Routine.Serial. Inside a step,
            // every cell's routine runs through Routine2.Parallel, and the group is given
            // EndTime(0.7f).
            return Routine.Serial(
                                  _registory.Values.ToList()
                                            .Select(info => Routine2.Parallel(info.Select(mInfo =>
                                                                        {
                                                                            // Finds the model cell by location first, then uses
                                                                            // its Location to find the matching view cell.
                                                                            var cell =
                                                                                    board.GetCellByLocation(
                                                                                                            mInfo.cell
                                                                                                                 .
                                                                                                                 Location);
                                                                            ILocation aIlocation = cell.Location;

                                                                            // A missing location or view cell is logged and
                                                                            // replaced by an empty routine, so the other cells
                                                                            // in the group still animate.
                                                                            if (aIlocation == null)
                                                                            {
                                                                                Debug.LogError(string.Format(
                                                                                                             "cell.Location is null. {0},{1}",
                                                                                                             cell.Col,
                                                                                                             cell.Row));
                                                                                return Routine2.Empty();
                                                                            }

                                                                            var cellView =
                                                                                    boardView.GetCellByLocation(
                                                                                                                aIlocation);

                                                                            if (cellView == null)
                                                                            {
                                                                                Debug.LogError(string.Format(
                                                                                                             "cellView is null. {0},{1}",
                                                                                                             aIlocation
                                                                                                                     .Col,
                                                                                                             aIlocation
                                                                                                                     .Row));
                                                                                return Routine2.Empty();
                                                                            }

                                                                            IEnumerator ret;

                                                                            // Uses the same tribe, then special, then reset
                                                                            // priority as Modify, so the animation matches the
                                                                            // applied change.
                                                                            if (mInfo.tribe != Tribe.NONE)
                                                                            {
                                                                                var changeCell = ChangeCell(aIlocation,
                                                                                                            mInfo.tribe,
                                                                                                            mInfo.owner);
                                                                                ret = changeCell;
                                                                            }
                                                                            else if (mInfo.special !=
                                                                                     SpecialCellType.NONE)
                                                                            {
                                                                                var changeCell =
                                                                                        ChangeCell(aIlocation,
                                                                                                   mInfo.special,
                                                                                                   mInfo.owner);
                                                                                ret = changeCell;
                                                                            }
                                                                            else if (mInfo.toEmpty)
                                                                            {
                                                                                var changeCell = ChangeCell(aIlocation);
                                                                                ret = changeCell;
                                                                            }
                                                                            else
                                                                            {
                                                                                ret = Routine2.Empty();
                                                                            }
                                                                            return ret;
                                                                        }))
                                                         .EndTime(0.7f))
                                            .Cast<IEnumerator>());
        }

        /// <summary>
        /// An iterator, so the sound, the view updates and the effect run only when the routine is
        /// iterated, not when it is created. It then yields once.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc, Tribe tribe, Region region)
        {
            AudioManager.PlayAudioEvent("sfx_btl037", false);

            GameBoardCellView cellView = GameBoardView.Instance.GetCellByLocation(loc);
            cellView.Tribe = tribe;
            cellView.SpecialCellOwner = region;

            cellView.ShowCellModifyEffect(tribe, region);

            yield return null;
        }

        /// <summary>
        /// Same as the tribe overload, but sets the view's special cell type and shows the
        /// special-type effect.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc, SpecialCellType special, Region region)
        {
            AudioManager.PlayAudioEvent("sfx_btl037", false);

            GameBoardCellView cellView = GameBoardView.Instance.GetCellByLocation(loc);

            cellView.SpecialCellType = special;
            cellView.SpecialCellOwner = region;

            cellView.ShowCellModifyEffect(special, region);

            yield return null;
        }

        /// <summary>
        /// Not an iterator, so the view cell is looked up at call time. If no view cell exists, it
        /// returns an empty routine. Otherwise the sound and effect run alongside a step that
        /// clears the view's tribe and special type after 0.5 through Routine2.Then.
        /// </summary>
        private static IEnumerator ChangeCell(ILocation loc)
        {
            GameBoardCellView cellView = GameBoardView.Instance.GetCellByLocation(loc);

            // Board上のセルの特殊マス情報や属性情報を空にする

            return cellView == null
                           ? Routine2.Empty()
                           : Routine2.Parallel(Routine2.Func(() =>
                                                             {
                                                                 AudioManager.PlayAudioEvent("sfx_btl037", false);
                                                                 cellView.ShowCellModifyEffect();
                                                             }),
                                               Routine2.Then(0.5f,
                                                             Routine2.Func(
                                                                           cellView.RemoveTribeAndSpecialCellType)));
        }
    }
}
