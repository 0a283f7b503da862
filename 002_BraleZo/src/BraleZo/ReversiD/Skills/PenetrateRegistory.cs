/*
 * Keeps the penetrate skills that are in play and answers whether placing a card of a given tribe
 * in a region is penetrated. Register adds skills, IsPenetrating queries them, and Update prunes
 * them. Clone copies the list so a simulation can change its own registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills.Effects;

namespace BraleZo.ReversiD.Skills
{
    public class PenetrateRegistory
    {
        List<ISkill> penetrates = new List<ISkill>();

        public bool IsPenetrating(Region region, Tribe placedCardTribe)
        {
            // A match needs a registered skill in the same region that is still alive and whose
            // tribe filter accepts the placed card.
            return penetrates.Any(skill => skill.Region == region && !skill.IsDead && IsValidPenetrate(skill, placedCardTribe));
        }

        public void Register(ISkill skill, bool isSimulation)
        {
            // Only PENETRATE skills are accepted. Anything else is logged and ignored.
            if (skill.Type != SkillType.PENETRATE)
            {
                UnityEngine.Debug.LogError(string.Format("貫通スキル以外を登録しようとしている: {0}", skill.Id));
                return;
            }

            // 同スキルを既に登録している場合は何もしない
            if (penetrates.Any(keepingskill => keepingskill.UqId == skill.UqId))
            {
                return;
            }

            // Skills are deduplicated by UqId, so registering the same skill twice leaves one
            // entry.
            penetrates.Add(skill);
        }

        public void Update()
        {
            // After this runs, only skills that are both IsKeep and alive remain. Non-keep skills
            // last until the next Update.
            penetrates.RemoveAll(skill => ((skill.IsKeep && skill.IsDead) || !(skill.IsKeep)));
        }

        public PenetrateRegistory Clone()
        {
            PenetrateRegistory regi = new PenetrateRegistory();
            // The new list holds the same ISkill references, so skill state such as IsDead is
            // still shared with the original.
            regi.penetrates = new List<ISkill>(this.penetrates);
            return regi;
        }

        bool IsValidPenetrate(ISkill skill, Tribe placedCardTribe)
        {
            // If the effect is not a Penetrate, or its tribe is UNKNOWN or ALL, every tribe is
            // accepted. Otherwise the tribes must match exactly.
            Penetrate pene = skill.Effect as Penetrate;

            if (pene == null)
            {
                return true;
            }

            Tribe penetrateTribe = pene.SpecTribe;

            if (penetrateTribe == Tribe.UNKNOWN)
            {
                return true;
            }

            if (penetrateTribe == Tribe.ALL)
            {
                return true;
            }

            return penetrateTribe == placedCardTribe;
        }
    }
}
