/*
 * Banner that creates its battle area as a MutableBattleAreaModel through the factory override and
 * exposes it under that type.
 */
namespace BraleZo.ReversiD.Main.Models
{
    using BraleZo.ReversiD.Common;
    using BraleZo.ReversiD.Models;
    using SimpleJSON;

    public class MutableBannerModel : ImmutableBannerModel
    {
        public MutableBannerModel(JSONNode node) : base(node)
        {
        }

        protected override ImmutableBattleAreaModel CreateBattleAreaModel(BattleAreaType areaType, JSONNode node)
        {
            return new MutableBattleAreaModel(areaType, node);
        }

        public MutableBattleAreaModel EventArea
        {
            get
            {
                // Null when the base area is null or not a MutableBattleAreaModel.
                return (base.EventArea as MutableBattleAreaModel);
            }
        }
    }
}
