/*
 * Works out which special effects a deck type gives one card, so a caller can show or apply them.
 * The constructor calls CheckCostCut and then CheckElementCorrection, and both add entries to the
 * shared Types list. So the order in Types is the cost effect first, then HP, then ATK. TypeCount
 * and HasSpecial are set only after both checks have run. They hold the list's size at that
 * moment. IsPositiveType and the two correction properties then read that result.
 */
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Models;

using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Models
{
    public class CardSpecialInfo
    {
        /// <summary>
        /// Kinds of special effect. UNKNOWN and NONE are the same value, so a card with no effect
        /// and an unknown value cannot be told apart.
        /// </summary>
        public enum CardSpecialInfoType
        {
            UNKNOWN,
            // No special, as the thumbnails name it.
            NONE = UNKNOWN,
            COST_DOWN,
            COST_UP,
            ATK_DOWN,
            ATK_UP,
            HP_DOWN,
            HP_UP,
        }

        // コストダウン、コストアップ分
        public int CostCut { get; private set; }

        // 種別
        public List<CardSpecialInfoType> Types { get; private set; }

        // 種別の数
        public int TypeCount { get; private set; }

        // プラス系の種別かどうか
        public bool IsPositiveType(CardSpecialInfoType type)
        {
            // COST_DOWN, ATK_UP and HP_UP count as positive. The three opposite kinds count as
            // negative.
            switch ( type ) {
                case CardSpecialInfoType.COST_UP:
                    return false;

                case CardSpecialInfoType.COST_DOWN:
                    return true;

                case CardSpecialInfoType.ATK_UP:
                    return true;

                    case CardSpecialInfoType.ATK_DOWN:
                    return false;

                case CardSpecialInfoType.HP_UP:
                    return true;

                case CardSpecialInfoType.HP_DOWN:
                    return false;

            }

            // Only UNKNOWN (and so NONE) reaches this point. It is logged and treated as not
            // positive.
            UnityEngine.Debug.LogError( "Invalid tyep: " + type );

            return false;
        }

        /// <summary>
        /// This is true when at least one effect was found.
        /// </summary>
        public bool HasSpecial { get; private set; }

        /// <summary>
        /// This is true if the deck type's element correction raised or lowered this card's attack.
        /// </summary>
        public bool HasATKElementCorrection {
            get {
                return Types.Contains( CardSpecialInfoType.ATK_UP ) || Types.Contains( CardSpecialInfoType.ATK_DOWN );
            }
        }

        public bool HasHPElementCorrection {
            get {
                return Types.Contains( CardSpecialInfoType.HP_UP ) || Types.Contains( CardSpecialInfoType.HP_DOWN );
            }
        }

        /// <summary>
        /// The effects are added in cost, HP, ATK order. TypeCount and HasSpecial must be read only
        /// after both checks have filled Types.
        /// </summary>
        public CardSpecialInfo( DeckTypeInfoModel info, ImmutableCardModel card )
        {
            Types = new List<CardSpecialInfoType>();

            CheckCostCut( info, card );
            CheckElementCorrection( info, card );

            TypeCount = Types.Count;
            HasSpecial = ( TypeCount > 0 );
        }

        public override string ToString()
        {
            return $"[{nameof( CardSpecialInfo )}: " +
                $"{nameof( CostCut )}={CostCut},  " +
                $"{nameof( HasSpecial )}={HasSpecial}, " +
                $"{nameof( Types )}={Types}, " +
                $"{nameof( TypeCount )}={TypeCount}]";
        }

        private void CheckCostCut( DeckTypeInfoModel info, ImmutableCardModel card )
        {
            // The sign of CostCut decides the effect. For example, CostCut = 2 adds COST_DOWN,
            // CostCut = -1 adds COST_UP, and 0 adds nothing.
            CostCut = DeckHelper.GetCostCut( info, card );

            if ( CostCut > 0 ) {
                Types.Add( CardSpecialInfoType.COST_DOWN );
            } else if ( CostCut < 0 ) {
                Types.Add( CardSpecialInfoType.COST_UP );
            }
        }

        private void CheckElementCorrection( DeckTypeInfoModel info, ImmutableCardModel card )
        {
            // A deck type without element correction adds no HP or ATK effect.
            if ( info.ElementCorrection == null ) {
                return;
            }

            IElementCorrection c = info.ElementCorrection;
            // The coefficients start at 1, meaning no change. Tribes other than GOD, DEMON and
            // DRAGON keep 1 and add nothing.
            float hp = 1, atk = 1;

            switch ( card.Tribe ) {
                case Tribe.GOD:
                    hp = c.GodHPCoefficient;
                    atk = c.GodAttackCoefficient;
                    break;

                case Tribe.DEMON:
                    // The DEMON tribe reads the Evil coefficients.
                    hp = c.EvilHPCoefficient;
                    atk = c.EvilAttackCoefficient;
                    break;

                case Tribe.DRAGON:
                    hp = c.DragonHPCoefficient;
                    atk = c.DragonAttackCoefficient;
                    break;
            }

            // The HP and ATK coefficients are checked on their own. For example, a GOD card with
            // HP 1.2 and attack 0.8 adds HP_UP and then ATK_DOWN.
            if ( hp > 1 ) {
                Types.Add( CardSpecialInfoType.HP_UP );
            } else if ( hp < 1 ) {
                Types.Add( CardSpecialInfoType.HP_DOWN );
            }

            if ( atk > 1 ) {
                Types.Add( CardSpecialInfoType.ATK_UP );
            } else if ( atk < 1 ) {
                Types.Add( CardSpecialInfoType.ATK_DOWN );
            }
        }
    }
}
