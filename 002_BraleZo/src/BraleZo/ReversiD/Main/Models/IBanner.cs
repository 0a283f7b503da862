using System;

namespace BraleZo.ReversiD.Main.Models
{
    public interface IBanner
    {
        /// <summary> No </summary>
        int Index { get; }
        /// <summary> BannerURL </summary>
        string BannerUrl { get; }
        /// <summary> TypeDisplay </summary>
        BannerType Type { get; }
        /// <summary> BannerURLをタップした時のアクションが有るかどうか </summary>
        bool ButtonEnabled { get; }
        /// <summary> FromTime 開始時間 </summary>
        double FromTime { get; }
        /// <summary> ToTime 終了時間 </summary>
        double ToTime { get; }
        /// <summary> barがあるかどうか </summary>
        bool HasDuration { get; }
        /// <summary> Description </summary>
        string Description { get; }
        /// <summary> バナーをタップした時の遷移先URL </summary>
        string WebUrl { get; }
    }
}
