/*
 * Reads when a card's evolution of a given type becomes available. Create turns a JSON array into
 * one model per element, and WasReleased compares the stored release time with a time the caller
 * passes in.
 */
using BraleZo.ReversiD.Common;
using SimpleJSON;

using UniLinq;

namespace BraleZo.ReversiD.Models
{
    public class ImmutableEvolutionTypeModel : AppModel
    {
        public string CardId { get; private set; }
        public EvolutionType EvoType { get; private set; }
        public double ReleaseTime { get; private set; }

        public ImmutableEvolutionTypeModel( JSONNode node )
        {
            Parse( node );
        }

        public static ImmutableEvolutionTypeModel[] Create( JSONArray ary )
        {
            if ( ary == null )
            {
                // A null array gives null rather than an empty array.
                return null;
            }

            return ary.Childs
                .Select( node => new ImmutableEvolutionTypeModel( node ) )
                .ToArray();
        }

        public bool WasReleased( double now )
        {
            // The bound is inclusive, so a ReleaseTime of 100 counts as released at now = 100. A
            // missing "release_time" parses as 0, so the evolution counts as released for any now
            // of 0 or more.
            return ReleaseTime <= now;
        }

        private void Parse( JSONNode node )
        {
            CardId = ParseJSONValue<string>( node, "card_id", null );
            EvoType = ParseEnum<EvolutionType>( node, "evolution_type", EvolutionType.UNKNOWN );
            ReleaseTime = ParseJSONValue<double>( node, "release_time", 0 );
        }
    }
}
