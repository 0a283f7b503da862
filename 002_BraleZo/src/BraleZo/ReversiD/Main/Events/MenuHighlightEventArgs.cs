/*
 * Reports updated highlight flags for menu targets as a map from target to a bool. The dictionary
 * is stored as passed, not copied. It uses the parameterless AppEventArgs base, so APIError stays
 * null and IsSucceedAPI is true.
 */
using System.Collections.Generic;

namespace BraleZo.ReversiD.Main.Events
{
  /// <summary>
  /// ハイライトメニュー一覧の更新イベント
  /// </summary>
  public class MenuHighlightEventArgs : AppEventArgs
  {
    public MenuHighlightEventArgs(Dictionary<MenuHighlightTarget, bool> updatedInfo)
    {
      UpdatedInfo = updatedInfo;
    }

    public Dictionary<MenuHighlightTarget, bool> UpdatedInfo { get; private set; }
  }
}
