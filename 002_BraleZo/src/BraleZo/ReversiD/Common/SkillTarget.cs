namespace BraleZo.ReversiD.Common
{
    public enum SkillTarget
    {
        /// <summary> プログラム上の未指定 DBには反映されてはならない </summary>
        UNKNOWN,
        /// <summary> スキルを所持しているカード自体 </summary>
        SELF,
        /// <summary> スキルを所持しているカードを配置した側の相手 不正な値 </summary>
        ENEMY,
        /// <summary> 敵味方関係なく作用 </summary>
        BOTH,
    }
}
