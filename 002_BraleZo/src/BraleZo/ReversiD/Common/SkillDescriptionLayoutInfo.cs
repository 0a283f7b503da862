/*
 * Chooses the text format and vertical offset for a skill description from its length, with a
 * separate format when there is no description.
 */
namespace BraleZo.ReversiD.Common
{
    /// <summary>
    /// スキルの説明文のレイアウト用情報
    /// </summary>
    public struct SkillDescriptionLayoutInfo
    {
        public bool IsTinyLayout { get; private set; }
        public FMT Format { get; private set; }
        public int OffsetY { get; private set; }

        public SkillDescriptionLayoutInfo(string desc)
        {
            IsTinyLayout = false;
            Format = FMT.MODEMIN_BLACK_40;
            OffsetY = 0;
            if (string.IsNullOrEmpty(desc))
            {
                Format = FMT.RODIN_WHITE_29;
                return;
            }
            // Descriptions over 83 characters switch to the smaller format and shift up by 4;
            // exactly 83 characters still use the normal layout.
            IsTinyLayout = desc.Length > 83;
            Format = IsTinyLayout ? FMT.MODEMIN_BLACK_20 : FMT.MODEMIN_BLACK_40;
            OffsetY = IsTinyLayout ? -4 : 0;
        }
    }
}
