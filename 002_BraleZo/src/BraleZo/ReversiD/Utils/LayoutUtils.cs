/*
 * Holds the game's shared screen layout as static state derived from a 1024x1536 design canvas.
 * InitScreenResolution must run first: it may lower the hardware resolution, and it records
 * STAGE_ORIGINAL_W. SetUp then reads the screen size and STAGE_ORIGINAL_W to compute the stage
 * size, the scale factors, the scaled bar heights and the content rectangles. The placement
 * helpers (fit, scale, corner anchoring, centring, vertical stacking) read only those statics, so
 * they give meaningful results only after SetUp has run. Display objects come from
 * pumpkin.display, and y grows downward there, as the corner helpers show.
 */
using System;
using pumpkin.display;
using UnityEngine;

namespace BraleZo.ReversiD.Utils
{
    /// <summary>
    /// リバーシ用レイアウトユーティリティ.
    /// </summary>
    public static class LayoutUtils
    {
        /// <summary>
        /// Samsung Galaxy S3, iOS SAKASHO not working
        /// </summary>
        private const bool REQUIRED_SCREEN_RESOLUTION = true;

        /// <summary>デザインデータのステージ横幅.</summary>
        public const float PSD_W = 1024;
        /// <summary>デザインデータのステージ高さ.</summary>
        public const float PSD_H = 1536;
        /// <summary>デザインデータのナビゲーションバーの高さ.</summary>
        public const float PSD_NAV_BAR_H = 116;
        /// <summary>デザインデータのPvPナビゲーションバーの高さ.</summary>
        public const float PSD_PVP_NAV_BAR_H = 116;
        /// <summary>デザインデータのプロフィールヘッダーの高さ.</summary>
        public const float PSD_PROFILE_HEADER_H = 214;
        /// <summary>デザインデータのタブバーの高さ.</summary>
        public const float PSD_TAB_BAR_H = 179;
        /// <summary>デザインデータのパックフッダーの高さ.</summary>
        public const float PSD_FOOTER_CLOSE_H = 153;
        /// <summary>デザインデータのWebViewフッタの高さ.</summary>
        public const float PSD_WEBVIEW_FOOTER_H = 139;
        /// <summary>デザインデータのPvP待機フッタの高さ.</summary>
        public const float PSD_PVP_READY_FOOTER_H = 233;
        /// <summary>デザインデータのコンテンツ上余白</summary>
        public const float PSD_CONTENT_TOP_MARGIN = 20; // レア度獲得時の演出の都合もあり標準を20に変更

        /// <summary>
        /// 汎用サイズ.
        /// お知らせNOTICE、確認ダイアログ等
        /// </summary>
        public static float STAGE_ORIGINAL_W; //  Stage生成前に代入されるのでinitializeしない
        /// <summary>ステージの横幅.</summary>
        public static float STAGE_W;
        /// <summary>ステージの高さ.</summary>
        public static float STAGE_H;

        /// <summary>PSDからのステージ横幅スケールの倍率.</summary>
        public static float SCALE_X;
        /// <summary>PSDからのステージ縦幅スケールの倍率.</summary>
        public static float SCALE_Y;

        /// <summary>TabBar、NavBar除外の領域スケール横幅のスケール.</summary>
        public static float SCALE_X_EXCLUDE_TAB_NAV_BAR;
        /// <summary>TabBar、NavBar除外の領域スケール縦幅のスケール.</summary>
        public static float SCALE_Y_EXCLUDE_TAB_NAV_BAR;
        /// <summary>一番小さいスケールになる値（アセットサイズをこの値でかけてリサイズ）.</summary>
        public static float MIN_SCALE;
        /// <summary>一番大きいスケールになる値.</summary>
        public static float MAX_SCALE;
        /// <summary>デザインデータからスケールしたタブバーの高さ.</summary>
        public static float TAB_BAR_H;
        /// <summary>デザインデータからスケールしたフッダーの高さ.</summary>
        public static float FOOTER_CLOSE_H;
        /// <summary>デザインデータからスケールしたPvP待機フッタの高さ.</summary>
        public static float PVP_READY_FOOTER_H;
        /// <summary>デザインデータからスケールしたタブバーの高さ.</summary>
        public static float TAB_BAR_H_WEBVIEW;
        /// <summary>デザインデータからスケールしたWebViewフッタの高さ.</summary>
        public static float WEBVIEW_FOOTER_H_WEBVIEW;
        /// <summary>デザインデータからスケールしたナビゲーションバーの高さ.</summary>
        public static float NAV_BAR_H;
        /// <summary>デザインデータからスケールしたナビゲーションバーの高さ.</summary>
        public static float NAV_BAR_H_WEBVIEW;
        /// <summary>デザインデータからスケールしたプロフィールヘッダーの高さ.</summary>
        public static float PROFILE_HEADER_H;
        public static float PVP_NAV_BAR_H;

        /// <summary>
        /// TAB、NavBarを除外した領域.
        /// </summary>
        public static Rect RECT_EXCLUDE_TAB_NAV_BAR;
        public static Rect RECT_EXCLUDE_PROFILE_HEADER;
        public static Rect RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR;
        public static Rect RECT_EXCLUDE_PVP_NAV_BAR;
        public static Rect PSD_RECT_EXCLUDE_TAB_NAV_BAR;
        public static Rect PSD_RECT_EXCLUDE_PROFILE_HEADER;
        public static Rect PSD_RECT_EXCLUDE_PVP_NAV_BAR;
        public static float CONTENT_TOP_MARGIN;

        /// <summary>
        /// スクリーン解像度の初期化
        /// </summary>
        public static void InitScreenResolution()
        {
            float previewScreenWidth = 600; // 3:4

            // The OS name is matched by substring, so "Android OS 5" also catches any version
            // string that starts with it, such as 5.1. Android 4 devices pick a target width by
            // screen-width bucket, and all others keep the native width.
            if (SystemInfo.operatingSystem.IndexOf("Android OS 5") != -1)
            {
                previewScreenWidth = Screen.width;
            }
            else if (SystemInfo.operatingSystem.IndexOf("Android OS 4") != -1)
            {
                if (Screen.width >= 1080)
                {// 4:4.5
                    previewScreenWidth = 800;
                }
                else if (Screen.width >= 720)
                {// 4:4
                    previewScreenWidth = 580;
                }
                else
                {// 4:3
                    // The narrowest Android 4 bucket renders at 85% of native width; for example,
                    // 640 becomes 544.
                    previewScreenWidth = Screen.width * 0.85f;
                }
            }
            else
            {
                previewScreenWidth = Screen.width;
            }

            // This is a shrink factor relative to the current width; for example, 800 / 1080 ≈
            // 0.741 on a 1080-wide Android 4 device.
            var nextHardResolution = (previewScreenWidth / Screen.width);

            // The factor is capped at 1, so the resolution can only be lowered or kept, never
            // raised.
            if (nextHardResolution > 1)
            {// アップスケールしない
                nextHardResolution = 1;
            }
            
            if (REQUIRED_SCREEN_RESOLUTION)
            {
                // Both sides scale by the same factor to keep the aspect ratio, and the int cast
                // truncates; for example, 1080x1920 × 0.741 gives 800x1422. Passing false requests
                // windowed rather than full-screen mode.
                var nextScreenWidth = (int)(Screen.width * nextHardResolution);
                var nextScreenHeight = (int)(Screen.height * nextHardResolution);
                Screen.SetResolution(nextScreenWidth, nextScreenHeight, false);
            }

            // SetUp later reads this width to size the WebView bars independently of STAGE_W.
            STAGE_ORIGINAL_W = Screen.width;
        }

        /// <summary>
        /// メインレイアウトの計算.
        /// 他にも共通で使用するサイズのスケール計算もしています.
        /// </summary>
        public static void SetUp()
        {
            // Each stage dimension is the screen size plus 2, and every derived size below
            // includes those 2 pixels; for example, a 1080x1920 screen gives a 1082x1922 stage.
            STAGE_W = Screen.width + 2;
            STAGE_H = Screen.height + 2;

            // For a 1082x1922 stage, SCALE_X = 1082/1024 ≈ 1.057 and SCALE_Y = 1922/1536 ≈ 1.251,
            // so MIN_SCALE ≈ 1.057 and MAX_SCALE ≈ 1.251.
            SCALE_X = STAGE_W / PSD_W;
            SCALE_Y = STAGE_H / PSD_H;
            MIN_SCALE = ((SCALE_X > SCALE_Y)) ? SCALE_Y : SCALE_X;
            MAX_SCALE = ((SCALE_X > SCALE_Y)) ? SCALE_X : SCALE_Y;
            // Bar and footer heights scale with SCALE_X only, so they keep their design proportion
            // to the stage width whatever the screen's height.
            TAB_BAR_H = PSD_TAB_BAR_H * SCALE_X;
            FOOTER_CLOSE_H = PSD_FOOTER_CLOSE_H * SCALE_X;
            PVP_READY_FOOTER_H = PSD_PVP_READY_FOOTER_H * SCALE_X;

            NAV_BAR_H = PSD_NAV_BAR_H * SCALE_X;
            PROFILE_HEADER_H = PSD_PROFILE_HEADER_H * SCALE_X;
            PVP_NAV_BAR_H = PSD_PVP_NAV_BAR_H * SCALE_X;

            // These content areas are in design units: the tab/nav area starts at y=116 with
            // height 1536-116-179 = 1241, the profile area at y=214 with height 1143, and the PvP
            // area at y=116 with height 1420.
            PSD_RECT_EXCLUDE_TAB_NAV_BAR = new Rect(0, PSD_NAV_BAR_H, PSD_W, PSD_H - PSD_NAV_BAR_H - PSD_TAB_BAR_H);
            PSD_RECT_EXCLUDE_PROFILE_HEADER = new Rect(0, PSD_PROFILE_HEADER_H, PSD_W, PSD_H - PSD_PROFILE_HEADER_H - PSD_TAB_BAR_H);
            PSD_RECT_EXCLUDE_PVP_NAV_BAR = new Rect(0, PSD_PVP_NAV_BAR_H, PSD_W, PSD_H - PSD_PVP_NAV_BAR_H);

            // These are the screen-space counterparts of the design areas above; they depend on
            // SCALE_X and SCALE_Y already being set.
            RECT_EXCLUDE_TAB_NAV_BAR = CalculateContentRect(NAV_BAR_H, TAB_BAR_H);
            RECT_EXCLUDE_PROFILE_HEADER = CalculateContentRect(PROFILE_HEADER_H, TAB_BAR_H);
            RECT_EXCLUDE_PROFILE_HEADER_NAV_BAR = CalculateContentRect(PROFILE_HEADER_H+NAV_BAR_H, TAB_BAR_H);
            RECT_EXCLUDE_PVP_NAV_BAR = CalculateContentRect(PVP_NAV_BAR_H, 0);
            // These give the ratio of the on-screen tab/nav content area to its 1024x1241 design
            // area, per axis.
            SCALE_X_EXCLUDE_TAB_NAV_BAR = RECT_EXCLUDE_TAB_NAV_BAR.width / PSD_RECT_EXCLUDE_TAB_NAV_BAR.width;
            SCALE_Y_EXCLUDE_TAB_NAV_BAR = RECT_EXCLUDE_TAB_NAV_BAR.height / PSD_RECT_EXCLUDE_TAB_NAV_BAR.height;

            // WebView用
            float webViewScale = (STAGE_ORIGINAL_W + 2) / PSD_W;
            // These use webViewScale, derived from STAGE_ORIGINAL_W rather than STAGE_W, so
            // WebView bars follow the width recorded in InitScreenResolution.
            TAB_BAR_H_WEBVIEW = PSD_TAB_BAR_H * webViewScale;
            NAV_BAR_H_WEBVIEW = PSD_NAV_BAR_H * webViewScale;
            WEBVIEW_FOOTER_H_WEBVIEW = PSD_WEBVIEW_FOOTER_H * webViewScale;

            // The top margin uses the smaller axis scale so it never grows faster than the
            // narrower dimension.
            CONTENT_TOP_MARGIN = PSD_CONTENT_TOP_MARGIN * MIN_SCALE;
        }

        /// <summary>
        /// TabBar、NavBarを除外した領域を計算.
        /// </summary>
        /// <returns>TabBar、NavBarを除外した領域</returns>
        /// <param name="top">上側の除外する高さ</param>
        /// <param name="bottom">下側の除外する高さ</param>
        public static Rect CalculateContentRect(float top, float bottom)
        {
            // The rect starts at x 0, with the excluded top height as its y; width and height are
            // filled in below.
            var rect = new Rect(0, top, 0, 0);

            // When SCALE_X > SCALE_Y the stage is wider than the 2:3 design, so the content width
            // is capped at 2/3 of the stage height and centred. For a 1538x2050 stage, width =
            // 1366.67 and x = (1538 - 1366.67) / 2 ≈ 85.7.
            if (SCALE_X > SCALE_Y)
            { // アスペクト比が3:2から3:2.3程度の比率(例:iPad HD)
                rect.width = (STAGE_H * 2f / 3);
                // The height is not clamped, so top + bottom larger than STAGE_H yields a negative
                // height.
                rect.height = STAGE_H - top - bottom;
                rect.x = (STAGE_W - rect.width) * 0.5f;
            }
            else
            {
                rect.width = STAGE_W;
                rect.height = STAGE_H - top - bottom;
            }

            return rect;
        }

        /// <summary>
        /// ターゲットをステージにピッタリあわせるフィットします.
        /// </summary>
        public static void FitToStageWidth(DisplayObject target)
        {
            // Scale is reset to 1 first so that width is the unscaled size; the same ratio is
            // applied to both axes, which keeps the aspect ratio.
            target.scaleX = target.scaleY = 1.0f;
            var ratio = STAGE_W / target.width;
            target.scaleY = ratio;
            target.scaleX = ratio;
        }

        /// <summary>
        /// ターゲットをステージにピッタリあわせるフィットします.
        /// </summary>
        public static void FitToStageHeight(DisplayObject target)
        {
            target.scaleX = target.scaleY = 1.0f;
            // The same reset-then-scale steps as FitToStageWidth, but the ratio comes from the
            // stage height.
            var ratio = STAGE_H / target.height;
            target.scaleY = ratio;
            target.scaleX = ratio;
        }

        /// <summary>
        /// ターゲットをステージにピッタリあわせるフィットします.
        /// </summary>
        public static void FitToStage(this DisplayObject target, float padding = 0, bool toCenter = true)
        {
            // A null target is ignored.
            if (target == null) return;

            target.scaleX = target.scaleY = 1.0f;
            FitToStageWidth(target);
            // This is a cover fit: if fitting the width leaves the height short of the stage, the
            // target is refitted to the height and then overflows horizontally. For a 100x100
            // target on a 1082x1922 stage, the width fit gives height 1082, which is less than
            // 1922, so the height fit gives 1922x1922 and centring sets x to -420.
            if (target.height < STAGE_H)
            {
                FitToStageHeight(target);
            }
            if (toCenter)
            {
                target.x = (STAGE_W - target.width) * 0.5f;
                target.y = (STAGE_H - target.height) * 0.5f;
            }
        }

        /// <summary>
        /// デザインデータで配置したMovieClipを実行スケールにスケールします.
        /// 左上基準のスケールです.
        /// </summary>
        /// <param name="target">Target.</param>
        public static void ScaleToStageScale(DisplayObject target)
        {
            // The target uses the uniform smaller scale, and its position is untouched, so it
            // scales about its top-left.
            target.scaleX = MIN_SCALE;
            target.scaleY = MIN_SCALE;
        }

        /// <summary>
        /// TAB、NavBarを除外した領域に移動.
        /// </summary>
        public static void SetCenterOfRectExcludeTabNavBar(DisplayObjectContainer target_mc)
        {
            // Stageの幅、高さ、Stage上で見えている大きさを超えないように
            SetCenterOfRect(target_mc, RECT_EXCLUDE_TAB_NAV_BAR);
        }

        /// <summary>
        /// 指定した領域にターゲットをスケールして、更に中央にきちんと配置します.
        /// </summary>
        /// <param name="target_mc">ターゲット</param>
        /// <param name="rect">スケールを合わせて配置したい大きさ</param>
        public static void SetCenterOfRect(DisplayObjectContainer target_mc, Rect rect)
        {
            // Stageの幅、高さ、Stage上で見えている大きさを超えないように
            target_mc.scaleX = rect.width / PSD_RECT_EXCLUDE_TAB_NAV_BAR.width;
            // This is width-first: the scale is the rect width over the 1024-unit design width of
            // the tab/nav area, whatever rect is passed. If that makes the target taller than the
            // rect, it is rescaled so that the rect height maps to the 1241-unit design height.
            target_mc.scaleY = target_mc.scaleX;
            if (target_mc.height > rect.height)
            {
                target_mc.scaleY = rect.height / PSD_RECT_EXCLUDE_TAB_NAV_BAR.height;
                target_mc.scaleX = target_mc.scaleY;
            }

            // The target is centred inside the rect using its scaled size.
            target_mc.x = rect.x + (rect.width - target_mc.width) * 0.5f;
            target_mc.y = rect.y + (rect.height - target_mc.height) * 0.5f;
        }

        /// <summary>
        /// 左下に配置します.
        /// </summary>
        public static void BottomLeft(DisplayObject target_mc, float marginLeft, float marginBottom)
        {
            // Margins are multiplied by the target's own scaleX, both horizontally and vertically,
            // so they are given in the target's design units.
            target_mc.x = marginLeft * target_mc.scaleX;
            target_mc.y = STAGE_H - target_mc.height - (marginBottom * target_mc.scaleX);
        }

        /// <summary>
        /// 右下に配置します.
        /// </summary>
        public static void BottomRight(DisplayObject target_mc, float marginRight, float marginBottom)
        {
            // The right edge is STAGE_W minus the scaled width, and the margin is converted with
            // scaleX.
            target_mc.x = STAGE_W - target_mc.width - (marginRight * target_mc.scaleX);
            target_mc.y = STAGE_H - target_mc.height - (marginBottom * target_mc.scaleX);
        }

        /// <summary>
        /// 左上に配置します.
        /// </summary>
        public static void TopLeft(DisplayObject target_mc, float marginLeft, float marginTop)
        {
            target_mc.x = marginLeft * target_mc.scaleX;
            target_mc.y = marginTop * target_mc.scaleX;
        }

        /// <summary>
        /// 右上に配置します.
        /// </summary>
        public static void TopRight(DisplayObject target_mc, float marginRight, float marginTop)
        {
            target_mc.x = STAGE_W - target_mc.width - (marginRight * target_mc.scaleX);
            target_mc.y = marginTop * target_mc.scaleX;
        }

        /// <summary>
        /// This struct pairs a display object with the top and bottom spacing used by
        /// LayoutVertical.
        /// </summary>
        public struct VerticalLayoutInfo
        {
            public DisplayObject Target;
            public float MarginTop;
            public float MarginBottom;

            public VerticalLayoutInfo(DisplayObject target, float marginTop = 0, float marginBottom = 0)
            {
                Target = target;
                MarginTop = marginTop;
                MarginBottom = marginBottom;
            }
        }

        /// <summary>
        /// ターゲットを縦に並べます。<paramref name="baseInfo"/> を下にして、順にずらします。
        /// 間隔には前の要素の下マージンと次の要素の上マージンのうち小さい方を使います。
        /// </summary>
        public static void LayoutVertical(VerticalLayoutInfo baseInfo, params VerticalLayoutInfo[] infos)
        {
            // Each visible target is placed directly under the previous placed item. Null or
            // hidden entries are skipped and do not become the new base, so the next item stacks
            // under the last visible one.
            foreach (var info in infos)
            {
                var target = info.Target;
                var bottom = baseInfo.Target;

                if (target == null || !target.visible) continue;

                // The gap is the smaller of the two margins; for example, a base MarginBottom of
                // 10 and a next MarginTop of 20 give a gap of 10.
                var margin = (baseInfo.MarginBottom > info.MarginTop) ? info.MarginTop : baseInfo.MarginBottom;
                target.y = bottom.y + bottom.height + margin;

                // The struct copy is reassigned, so the item just placed becomes the anchor for
                // the next one.
                baseInfo = info;
            }
        }
    }
}
