/*
 * Reads one material required for an evolution. Depending on "item_type", the material is either a
 * card (Card) or an evolution item (EvoItem). NeedCount and Count compare the required amount with
 * the owned amount. SelectedCards starts empty and has a protected setter, as Count does, so
 * subclasses can update the selection. GetDisplayCard, Purchasable, IsReadyCompleted and
 * ValidateMaterialCard each branch on which of Card or EvoItem was set.
 */
using UniLinq;
using System.Collections.Generic;

using BraleZo.ReversiD.Models;

using UnityEngine;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableEvolutionNeedItemModel : AppModel
    {
        public int NeedCount { get; private set; }

        public int Count { get; protected set; }

        public ImmutableCardModel Card { get; private set; }

        public ImmutableEvolutionItemModel EvoItem { get; private set; }

        /// <summary>
        /// For example, NeedCount 3 with Count 2 is short, while Count 3 or more is not.
        /// </summary>
        public bool IsShort { get { return NeedCount > Count; } }

        public List<ImmutableCardModel> SelectedCards { get; protected set; }

        public ImmutableEvolutionNeedItemModel( JSONNode node )
        {
            Parse( node );
        }
        /// <summary>
        /// 表示カードを取得する
        /// </summary>
        /// <returns>The display card.</returns>
        public ImmutableCardModel GetDisplayCard()
        {
            // The selected card with the lowest Level is shown, with ties broken by the lowest
            // Rarity. With nothing selected, the required Card is shown, which is null for an item
            // material.
            if ( SelectedCards.Count > 0 )
            {
                return ( SelectedCards.OrderBy ( card => card.Level ).ThenBy( card => card.Rarity )).First();
            }

            return Card;
        }

        /// <summary>
        /// Determines whether this instance is purchasable the specified now.
        /// </summary>
        /// <returns><c>true</c> if this instance is purchasable the specified now; otherwise, <c>false</c>.</returns>
        /// <param name="now">Now.</param>
        public bool Purchasable( double now )
        {
            // Card materials cannot be bought. An item material can be bought only while it is
            // still short and its item reports it as purchasable at now.
            if ( Card != null )
            {
                return false;
            }

            return EvoItem.Purchasable( now ) && IsShort;
        }

        /// <summary>
        /// 素材アイテムが不足しているかを判定する
        /// </summary>
        /// <returns>The ready completed.</returns>
        public bool IsReadyCompleted()
        {
            if ( IsShort )
            {
                return false;
            }

            // An item material is ready once its count is met. A card material also needs exactly
            // NeedCount cards selected, for example 2 selected when NeedCount is 2.
            if ( EvoItem != null )
            {
                return true;
            }

            return SelectedCards.Count == NeedCount;
        }

        /// <summary>
        /// 指定されたカードが進化可能なカードかどうか判定する
        /// </summary>
        /// <returns><c>true</c>, if material card was validated, <c>false</c> otherwise.</returns>
        /// <param name="materialCard">Material card.</param>
        public bool ValidateMaterialCard( ImmutableCardModel materialCard )
        {
            if ( ( Card == null ) ||
                ( materialCard == null ) )
            {
                return false;
            }

            // A candidate is valid if it is the required card itself, or if its id appears among
            // the required card's EvolutionCards.
            if ( Card.Id == materialCard.Id )
            {
                return true;
            }

            if ( Card.EvolutionCards == null )
            {
                return false;
            }

            var hasCard = Card.EvolutionCards.Any( card => card.CardId == materialCard.Id );

            return hasCard;
        }

        protected virtual ImmutableEvolutionItemModel CreateEvoItem( JSONNode node )
        {
            return new ImmutableEvolutionItemModel( node );
        }

        private void Parse( JSONNode node )
        {
            NeedCount = ParseJSONValue<int>( node, "need_count", 0 );
            Count = ParseJSONValue<int>( node, "count", 0 );

            // The string "null" is the fallback when "item_type" is missing, so that case falls
            // through to the error branch.
            var type = ParseJSONValue<string>( node, "item_type", "null" );

            if ( type == "card" )
            {
                Card = new ImmutableCardModel( node );
            }

            else if ( type == "evoitem" )
            {
                EvoItem = CreateEvoItem( node );
            }

            else
            {
                // An unknown type leaves both Card and EvoItem null.
                UnityEngine.Debug.LogError( "Invalid type. " + type );
            }

            // The list is created after the type branch, so SelectedCards is never null after
            // parsing.
            SelectedCards = new List<ImmutableCardModel>();
        }
    }
}
