/*
 * Reads one possible evolution target from JSON: the resulting card, its evolution type and the
 * items it needs. It also answers two readiness questions over those items. HasAllNeedItems checks
 * only the owned counts. IsEvolutionReadyCompleted also asks each item whether its card selection
 * is complete. Both return true when NeedItems is empty.
 */
using UniLinq;
using System.Collections.Generic;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;

using UnityEngine;

using SimpleJSON;

namespace BraleZo.ReversiD.Main.Models
{
    public class ImmutableEvolutionCardModel : AppModel
    {
        public ImmutableCardModel Card { get; private set; }

        public EvolutionType EvoType { get; private set; }

        public List<ImmutableEvolutionNeedItemModel> NeedItems { get; private set; }

        public ImmutableEvolutionCardModel( JSONNode node )
        {
            Parse( node );
        }

        /// <summary>
        /// This is true only when every need item passes IsReadyCompleted. That is stricter than
        /// HasAllNeedItems, because card materials must also be selected.
        /// </summary>
        public bool IsEvolutionReadyCompleted()
        {
            foreach ( ImmutableEvolutionNeedItemModel i in NeedItems ) {
                if ( !i.IsReadyCompleted() ) {
                    return false;
                }
            }

            return true;
        }

        public bool HasAllNeedItems()
        {
            // This fails as soon as any item's owned Count is below its NeedCount.
            foreach( ImmutableEvolutionNeedItemModel i in NeedItems )
            {
                if( i.IsShort )
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Subclasses can override this to supply derived need items. It runs during construction,
        /// before the subclass constructor body.
        /// </summary>
        protected virtual ImmutableEvolutionNeedItemModel CreateNeedItem( JSONNode node )
        {
            return new ImmutableEvolutionNeedItemModel(node);
        }

        private void Parse( JSONNode node )
        {
            Card = new ImmutableCardModel( node );

            EvoType = ParseEnum<EvolutionType>( node, "evolution_type", EvolutionType.UNKNOWN );

            // Each child of "need_item" becomes one need item, in array order.
            NeedItems = node["need_item"].AsArray.Childs.Select( item => CreateNeedItem(item) ).ToList();
        }
    }
}
