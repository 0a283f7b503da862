namespace BraleZo.ReversiD.Main
{
    public enum MainLayer
    {
        /// <summary> BackGround </summary>
        BG,
        /// <summary> UserInterface </summary>
        UI,
        /// <summary> PvPReadyInfo </summary>
        PVP_READY,
        /// <summary> ModalWindow/IndicatorWindow/StampWindow </summary>
        MODAL,
        /// <summary> Alert </summary>
        ALERT
    }
}
