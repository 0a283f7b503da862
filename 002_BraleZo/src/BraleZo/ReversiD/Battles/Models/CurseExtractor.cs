/*
 * Finds which back-stage cards of each deck are targeted by live curse skills, and which are not.
 * The constructor copies the skill list of state "2M" once. Each cursed query then skips dead
 * skills, takes the card held by each skill's SpecificPicker, and keeps the cards whose UqId is in
 * a deck's back stage. The uncursed query runs the cursed query first, so it refreshes both
 * properties.
 */
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Skills;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Models
{
	public class CurseExtractor: ICurseExtractor
	{
		private IDeck _deck_self;
	    private IDeck _deck_enemy;
		private List<ISkill> _invokedCurseSkills;

	    public CurseExtractor(TurnStateMachine stateMachine, IDeck deck_self, IDeck deck_enemy)
		{
			_deck_self = deck_self;
		    _deck_enemy = deck_enemy;
			// Copied into a new list here, so this object keeps the skills the state held at
			// construction.
			_invokedCurseSkills = new List<ISkill>(stateMachine.GetState("2M").InvokingSkills);
		}
	    
	    public CursedPiecesInfo CursedPiecesInfo { get; private set; }
	    public CursedPiecesInfo UncursedPiecesInfo { get; private set; }

        public CursedPiecesInfo GetAllCursedPieces()
        {
            var target_Entries_self = new List<ICard>();
            var target_Entries_enemy = new List<ICard>();

            _invokedCurseSkills.Where(skill => !skill.IsDead)
                .Select(skill => SkillUtils.GetMethod<SpecificPicker>(skill)).Where(method => method != null)
                .Select(method => method.Value<ICard>()).ToList()
                .ForEach(card =>
                {
                    // The two checks are independent, so a card whose UqId is in both back stages
                    // goes into both lists.
                    if (_deck_self.BackStage.AllEntries.Any(s => s.UqId == card.UqId))
                    {
                        target_Entries_self.Add(card);
                    }

                    if (_deck_enemy.BackStage.AllEntries.Any(s => s.UqId == card.UqId))
                    {
                        target_Entries_enemy.Add(card);
                    }
                });

			// Several skills can target one card, so duplicates are removed by UqId.
			CursedPiecesInfo = new CursedPiecesInfo
			{
				Result_self = new List<ICard>(target_Entries_self.Distinct(new EqualityComparer())),
				Result_enemy = new List<ICard>(target_Entries_enemy.Distinct(new EqualityComparer())),
			};

			return CursedPiecesInfo;
		}

        public CursedPiecesInfo GetAllUncursedPieces()
        {
            CursedPiecesInfo cursedPiecesInfo = GetAllCursedPieces();

            // Example: self back stage A, B, C with B cursed gives A, C.
            UncursedPiecesInfo = new CursedPiecesInfo
            {
                Result_self =
                    _deck_self.BackStage.AllEntries
                        .Where(card => !cursedPiecesInfo.Result_self.Any(s => s.UqId == card.UqId))
                        .ToList(),
                Result_enemy =
                    _deck_enemy.BackStage.AllEntries
                        .Where(card => !cursedPiecesInfo.Result_enemy.Any(s => s.UqId == card.UqId))
                        .ToList()
            };

            return UncursedPiecesInfo;
        }
	}

	/// <summary>
	/// Compares cards by UqId only, so Distinct keeps the first card seen for each id.
	/// </summary>
	internal class EqualityComparer : IEqualityComparer<ICard>
	{
		public bool Equals(ICard a, ICard b)
		{
			return a.UqId == b.UqId;
		}

		public int GetHashCode(ICard card)
		{
			return card.UqId.GetHashCode();
		}
	}
}
