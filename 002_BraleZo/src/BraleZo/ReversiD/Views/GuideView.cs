using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.UIControls;
#if UNITY_4_3
#else
using TMPro;
#endif

namespace BraleZo.ReversiD.Views {
    /// <summary>
    /// ガイド用の画面。画面の上下余白がガイドに使われる
    /// </summary>
    public class GuideView : AppDisplayObjectContainer {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="martinTop">上マージン</param>
        /// <param name="marginBottom">下マージン</param>
        public GuideView(float martinTop, float marginBottom) {
            Rect rect = LayoutUtils.CalculateContentRect(martinTop, marginBottom);
            var mc = new MovieClip();
            mc.mouseEnabled = false;
            this.addChild(mc);
            mc.x = rect.x;
            mc.y = rect.y;
            mc.graphics.drawSolidRectangle(new Color(255, 0, 0, 0.2f), 0, 0, rect.width, rect.height);
        }

        public static GuideView CreateFullScreen(DisplayObjectContainer container) {
            var v = new GuideView(0, 0);
            container.addChild(v);
            return v;
        }

        /// <summary>
        /// ガイド用の画面を生成
        /// </summary>
        /// <param name="martinTop">上マージン</param>
        /// <param name="marginBottom">下マージン</param>
        /// <returns>生成した画面</returns>
        public static GuideView Create(DisplayObjectContainer container, float martinTop, float marginBottom)
        {
            var v = new GuideView(martinTop, marginBottom);
            container.addChild(v);
            return v;
        }

        /// <summary>
        /// ガイド用の画面を生成
        /// </summary>
        /// <returns>ナビゲーションバーを除いた画面</returns>
        public static GuideView CreateExcludeNavigationBar(DisplayObjectContainer container)
        {
            var v = new GuideView(LayoutUtils.NAV_BAR_H, LayoutUtils.TAB_BAR_H);
            container.addChild(v);
            return v;
        }

        /// <summary>
        /// ガイド用の画面を生成
        /// </summary>
        /// <returns>PvP/PvEのメニューバーを除いた領域</returns>
        public static GuideView CreateExcludePvPNavBar(DisplayObjectContainer container)
        {
            var v = new GuideView(LayoutUtils.PVP_NAV_BAR_H, 0);
            container.addChild(v);
            return v;
        }

        /// <summary>
        /// ガイド用の画面を生成
        /// </summary>
        /// <returns>プロフィールヘッダを除いた領域</returns>
        public static GuideView CreateExcludeProfileHeader(DisplayObjectContainer container)
        {
            var v = new GuideView(LayoutUtils.PROFILE_HEADER_H, LayoutUtils.TAB_BAR_H);
            container.addChild(v);
            return v;
        }
    }
}
