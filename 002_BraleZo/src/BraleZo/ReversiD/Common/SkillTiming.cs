namespace BraleZo.ReversiD.Common
{
    public enum SkillTiming
    {
        /// <summary> 設置時 </summary>
        PLACED,
        /// <summary> 裏返し発動時 </summary>
        FLIP,
        /// <summary> 全入力後　全裏返し終了後 </summary>
        END,
    }
}
