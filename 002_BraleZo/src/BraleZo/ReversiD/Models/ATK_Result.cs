namespace BraleZo.ReversiD.Models
{
    public enum ATK_Result
    {
        NORMAL,     // 通常
        GOOD,       // GOOD!
        GREAT,      // GREAT!
        EXCELLENT   // EXCELLENT!
    }
}
