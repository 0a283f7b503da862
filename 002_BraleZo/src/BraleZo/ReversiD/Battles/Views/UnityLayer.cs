namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// Unity layers the battle's objects are put on. CharaTarget is 15, the layer the other copy of
    /// GameChara puts the character and its fireballs on.
    /// </summary>
    public static class UnityLayer
    {
        public const int CharaTarget = 15;
    }
}
