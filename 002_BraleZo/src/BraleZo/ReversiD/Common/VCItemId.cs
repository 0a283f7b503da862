/*
 * Item ids with explicit values one to three and UNKNOWN at zero.
 */
namespace BraleZo.ReversiD.Common
{
    public enum VCItemId
    {
        UNKNOWN = 0,
        RECOVERY = 1,
        CONTINUEGAME = 2,
        ADDCARDBOXSLOT = 3
    }
}
