/*
 * Holds a piece and its character together, with a skill particle table whose primary and
 * secondary slots start empty for later assignment.
 */
namespace BraleZo.ReversiD.Presentations {
    using System.Collections.Generic;
    using BraleZo.ReversiD.Battles.Views;
    using UnityEngine;

    public class CharaAssetPool {
        public enum SkillType {
            PRIMARY,
            SECONDARY
        }

        public GamePiece Piece { get; private set; }
        public GameChara Chara { get; private set; }
        public Dictionary<SkillType, GameObject> Particles { get; set; }

        internal CharaAssetPool(GamePiece piece, GameChara chara) {
            Piece = piece;
            Chara = chara;

            // Prefilling both keys with null lets callers index either skill without a missing-key
            // exception.
            Particles = new Dictionary<SkillType, GameObject>() {
                { SkillType.PRIMARY, null },
                { SkillType.SECONDARY, null }
            };
        }
    }
}
