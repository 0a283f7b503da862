/// <summary>
/// 画面の位置.
/// </summary>
public enum ScreenPosition
{
    /// <summary>
    /// 左上.
    /// </summary>
    UpperLeft,

    /// <summary>
    /// 中央上部.
    /// </summary>
    UpperMiddle,

    /// <summary>
    /// 右上.
    /// </summary>
    UpperRight,

    /// <summary>
    /// 左中央.
    /// </summary>
    Left,

    /// <summary>
    /// 中央.
    /// </summary>
    Middle,

    /// <summary>
    /// 右中央.
    /// </summary>
    Right,

    /// <summary>
    /// 左下.
    /// </summary>
    LowerLeft,

    /// <summary>
    /// 中央下部.
    /// </summary>
    LowerMiddle,

    /// <summary>
    /// 右下.
    /// </summary>
    LowerRight,
}
