/*
 * Keeps a static list of summoner/summoned card pairs, with the piece and character materials
 * built for each summoned card, and wires a summoned card's skills into the turn state machine
 * during play. LoadAssets fills the list from both decks, then hands back an enumerator that loads
 * two textures per entry and turns them into materials. The lookups read the same list by the
 * summoner's unique id or by the summoned card's Id. Summon can append entries when a summoned
 * card is itself a summoner. Initialize is the only thing that empties the list; every other path
 * only appends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Battles.Models;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Skills
{
    public static class SummonsRegistory
    {
        /// <summary>
        /// Both shaders are looked up once, when the class is first used. Piece materials use the
        /// first shader and character materials use the second.
        /// </summary>
        private static readonly Shader summonShader = Shader.Find("Custom/Summon");
        private static readonly Shader substanceShader = Shader.Find("Custom/Chara");

        /// <summary>
        /// Several entries can share a summoned Id. Every lookup takes the first match in list
        /// order.
        /// </summary>
        private static List<SummonCache> _summonsCache = new List<SummonCache>();

        public static void Initialize()
        {
            _summonsCache.Clear();
        }

        public static IEnumerator LoadAssets(IDeck deck_player, IDeck deck_enemy)
        {
            // Player cards come before enemy cards, so player entries sit first in the list.
            var allCharas = deck_player.AllCards.Concat(deck_enemy.AllCards);
            BuildSummonCache(allCharas);
            // Each entry contributes one Routine2.Parallel of its two loaders, and the sequence is
            // handed to Routine2.Serial. Both the loaders and Select are lazy, so nothing loads
            // until the caller steps the returned enumerator.
            return
                Routine2.Serial(
                    _summonsCache
                        .Select(summonCache => Routine2.Parallel(
                            LoadPieceTextureThenCreateMaterial(summonCache),
                            LoadCharaTextureThenCreateMaterial(summonCache)
                        ))
                        .Cast<IEnumerator>()
                );
        }

        public static void BuildSummonCache(IEnumerable<ICard> allCharas)
        {
            // This appends rather than replaces, so calling LoadAssets twice without Initialize
            // doubles the entries.
            _summonsCache = _summonsCache.Concat(ExtractSummonCharaIds(allCharas)).ToList();
        }

        public static ICard GetSummonedBySummonerUqId(string summonerUqId)
        {
            // Returns null when the summoner has no entry.
            return _summonsCache.FirstOrDefault(i => i.Summoner.UqId == summonerUqId)?.Summoned;
        }

        public static bool IsSummonedId(string summonedId)
        {
            // This matches on the summoned card's Id, not a unique id, so any summoner of that
            // card makes it true.
            return _summonsCache.Any(i => i.Summoned.Id == summonedId);
        }

        public static Material GetPieceMaterial(string charaId)
        {
            // Materials are attached by the Register methods, and this reads the first entry with
            // that Id. A later entry for the same card is never read here.
            var sc = _summonsCache.FirstOrDefault(i => i.Summoned.Id == charaId);
            return sc.Material_Piece;
        }

        public static Material GetCharaMaterial(string charaId)
        {
            var sc = _summonsCache.FirstOrDefault(i => i.Summoned.Id == charaId);
            return sc.Material_Chara;
        }

        private static IEnumerator LoadPieceTextureThenCreateMaterial(SummonCache cache)
        {
            // The loader is polled once per frame until keepWaiting turns false.
            var loader = AssetBundleUtils.LoadChara(cache.Summoned.Id, "Piece");
            while (loader.keepWaiting) { yield return null; }

            // A load error ends the coroutine with no material and no log. The error log in
            // RegisterPieceMaterial only covers a null asset.
            if (loader.error != null) { yield break; }
            RegisterPieceMaterial(loader.GetAsset<Texture2D>(), cache, AssetType.PIECE);
        }

        private static IEnumerator LoadCharaTextureThenCreateMaterial(SummonCache cache)
        {
            var loader = AssetBundleUtils.LoadChara(cache.Summoned.Id, "512");
            while (loader.keepWaiting) { yield return null; }

            if (loader.error != null) { yield break; }
            RegisterCharaMaterial(loader.GetAsset<Texture2D>(), cache, AssetType.CHARA);
        }

        /// <summary>
        /// A card gets an entry if either skill is SUMMON, and the primary is preferred. Example:
        /// primary BUFF with secondary SUMMON gives an entry from the secondary's Summon card.
        /// </summary>
        public static List<SummonCache> ExtractSummonCharaIds(IEnumerable<ICard> allCharas)
        {
            return allCharas
                .Where(summoner => summoner.Skill_Primary.Type == SkillType.SUMMON
                                   || summoner.Skill_Secondary.Type == SkillType.SUMMON)
                .Select(summoner =>
                {
                    var skillDef = summoner.Skill_Primary.Type == SkillType.SUMMON
                        ? summoner.Skill_Primary
                        : summoner.Skill_Secondary.Type == SkillType.SUMMON
                            ? summoner.Skill_Secondary
                            : null;

                    var summoned = skillDef.Summon;
                    // A summon skill with no Summon card is logged, and the entry is built with the
                    // summoner summoning itself.
                    if (summoned == null)
                    {
                        Debug.LogError($"[{skillDef.Id}/{skillDef.Type}] is summon skill but Summon is null.");
                        summoned = summoner;
                    }

                    return new SummonCache(summoner, summoned);
                })
                .ToList();
        }

        /// <summary>
        /// The first entry for the same summoned Id is checked first, and its material is attached
        /// to this cache if it has one. This lets several summoners of one card share a single
        /// material. A new material is created only when neither that entry nor this cache has one.
        /// </summary>
        private static void RegisterPieceMaterial(Texture2D texture, SummonCache cache, AssetType type)
        {
            if (texture == null)
            {
                Debug.LogError($"召喚キャラ[{cache.Summoned.Id}]の駒テクスチャロードに失敗");
                return;
            }

            var material = GetPieceMaterial(cache.Summoned.Id);
            if (material != null)
            {
                cache.AddMaterial(type, material);
                return;
            }

            if (cache.HasMaterial(type)) { return; }

            // The tribe colour step runs on the texture with the summoned card's Tribe before the
            // material is built from it.
            PieceAtlasGenerator.DrawTribeColorToTexture(texture, cache.Summoned.Tribe);
            var newMaterial = CreatePieceMaterial(texture);
            cache.AddMaterial(type, newMaterial);
        }

        /// <summary>
        /// Same reuse order as RegisterPieceMaterial, but without the tribe colour step.
        /// </summary>
        private static void RegisterCharaMaterial(Texture texture, SummonCache cache, AssetType type)
        {
            if (texture == null)
            {
                Debug.LogError($"召喚キャラ[{cache.Summoned.Id}]のテクスチャロードに失敗");
                return;
            }

            var material = GetCharaMaterial(cache.Summoned.Id);
            if (material != null)
            {
                cache.AddMaterial(type, material);
                return;
            }

            if (cache.HasMaterial(type))
            {
                return;
            }

            var newMaterial = CreateCharaMaterial(texture);
            cache.AddMaterial(type, newMaterial);
        }

        private static Material CreatePieceMaterial(Texture texture)
        {
            // The name is the prefix plus the texture name; a texture named "x" gives
            // "summon_piece_x".
            var material = new Material(summonShader) {name = "summon_piece_" + texture.name};
            material.mainTexture = texture;
            return material;
        }

        private static Material CreateCharaMaterial(Texture texture)
        {
            var material = new Material(substanceShader) {name = "summon_chara_" + texture.name};
            material.mainTexture = texture;
            return material;
        }

        /// <summary>
        /// First builds SummonInfo from the entry found by the summoner's unique id. Only when both
        /// mVisitor and stateMachine are given does it also create the summoned card's primary and
        /// secondary skills and register them in turn states.
        /// </summary>
        public static SummonInfo Summon(string summonerUqId, ICell cell, ISkill summonerSkill,
            ModelVisitor mVisitor, TurnStateMachine stateMachine)
        {
            var cache = _summonsCache.FirstOrDefault(c => c.Summoner.UqId == summonerUqId);
            if (cache == null)
            {
                Debug.LogError($"cacheがない: {summonerUqId}");
            }

            var summonInfo = cache.CreateSummonInfo(cell, summonerSkill);

            var summoned = summonInfo.Summoned;
            var skillDef = summoned.Skill_Primary;
            var comboDef = summoned.Skill_Secondary;
            // This runs before the early return, so a summoned summoner gets an entry even when no
            // skills are wired.
            AddCacheIfSummonedIsSummoner(skillDef, comboDef, summoned);
            if (mVisitor == null || stateMachine == null) { return summonInfo; }
            
            var location = cell.Location;
            var region = mVisitor.TurnRegion;
            // During a clock bomb traversal, registrations go to OriginalTSM. The cast requires
            // stateMachine to be a ClockBombTurnStateMachine whenever IsClockBombTraverse is true.
            var tsm = mVisitor.IsClockBombTraverse
                ? ((ClockBombTurnStateMachine) stateMachine).OriginalTSM
                : stateMachine;

            if (skillDef != NullSkillDef.Instance)
            {
                // Region and location are set on the def before the skill is created, so the skill
                // acts from the summoned card's cell and turn region.
                skillDef.Region = region;
                skillDef.SetLocation(location);
                skillDef = SkillUtils.ReplaceSkillDefForClockSkill(skillDef);
                var skill = SkillFactory.Create(skillDef);
                mVisitor.TrapComboStatusManager.Register(skill);
                skill.IsSummonedSkill = true;
                // Outside a traversal, the primary also goes into state "4C", on top of its own
                // timings.
                if (!mVisitor.IsClockBombTraverse) { tsm.GetState("4C").RegisterInvokingSkill(skill); }
                // Both-counter skills are registered through TurnState.RegisterBothCounter instead
                // of their InvokeTiming list.
                if (SkillUtils.IsBothCounter(skill))
                {
                    TurnState.RegisterBothCounter(tsm, skill);
                }
                else
                {
                    skillDef.InvokeTiming.ForEach(state => { tsm.GetState(state).RegisterInvokingSkill(skill); });
                }
                
                // This uses the passed stateMachine, not OriginalTSM, so a traversal BUFF lands in
                // the clock bomb machine's "2D" state.
                if (mVisitor.IsClockBombTraverse && skillDef.Type == SkillType.BUFF)
                {
                    stateMachine.GetState("2D").RegisterInvokingSkill(skill);
                }

                tsm.AllSkills.Add(skill);
                TurnState.CreateLifeTimeSkillIfNeed(skill, tsm, mVisitor);
                summonInfo.CreatedSkill_Primary = skill;
            }

            if (comboDef != NullSkillDef.Instance)
            {
                comboDef.Region = region;
                comboDef.SetLocation(location);

                var combo = SkillFactory.Create(comboDef);
                // The secondary goes into "4E" plus each InvokeTiming state whether or not a
                // traversal is running. It gets no trap registration, clock replacement or
                // lifetime skill.
                tsm.GetState("4E").RegisterInvokingSkill(combo);
                comboDef.InvokeTiming.ForEach(state => { tsm.GetState(state).RegisterInvokingSkill(combo); });
                tsm.AllSkills.Add(combo);
            }

            return summonInfo;
        }

        // 召喚済みのキャラが召喚持ちだった場合、キャッシュに加える
        public static void AddCacheIfSummonedIsSummoner(ISkillDef skillDef, ISkillDef comboDef, ICard summoned)
        {
            var summonerSkillDef =
                skillDef.Type == SkillType.SUMMON
                    ? skillDef
                    : comboDef.Type == SkillType.SUMMON
                        ? comboDef
                        : null;

            // Only a summon skill with no Summon card adds an entry, pairing the card with itself.
            // A summon skill naming another card adds nothing here.
            if (summonerSkillDef != null && summonerSkillDef.Summon == null)
            {
                _summonsCache.Add(new SummonCache(summoned, summoned));
            }
        }
    }
}
