namespace BraleZo.ReversiD.Models
{
    public enum SimulatorState
    {
        READY,      // 準備中
        WORKING,    // 処理中
        FINISH,     // 完了
        ERROR       // エラー
    }
}
