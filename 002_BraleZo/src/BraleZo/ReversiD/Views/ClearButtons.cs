/*
 * Puts the result screen's button asset in a container. The constructor picks the asset frame from
 * the BattleResult value. It sets up one button on a win (top) or two on any other result (retry
 * and give-up). Layout must run before Show, because Show slides from locationY + height to the
 * locationY that Layout stores. Destroy releases the UIShiftDownButton wrappers.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using pumpkin.display;
using pumpkin.events;
using pumpkin.geom;
using pumpkin.text;

using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;

/// <summary>
/// ボタン２つ
/// </summary>
namespace BraleZo.ReversiD.Views
{
    public class ClearButtons : DisplayObjectContainer
    {

        MovieClip _asset;
        float locationY;
        UIShiftDownButton uibutton;
        UIShiftDownButton uibutton2;
        public ClearButtons(MovieClip asset,BattleResult result, bool isEvent)
        {
            // Stays hidden until Show's OnStart sets it visible.
            visible = false;

            asset.x = 0;
            asset.y = 0;
            addChild(asset);
            _asset = asset;

            // The frame number is the enum's integer value, so the asset's frames must follow the
            // order of BattleResult.
            asset.gotoAndStop((int)result);
            if (result == BattleResult.WIN)
            {

                MovieClip btn_top = asset.getChildByName<MovieClip>("btn_top");
                // The callback turns off mouseChildrenEnabled on the clip, and the clip also
                // starts with it off.
                uibutton = new UIShiftDownButton(btn_top, (b) =>
                {
                    btn_top.mouseChildrenEnabled = false;
                });
                btn_top.mouseChildrenEnabled = false;
                // Frame 1 is the normal button; frame 2 is used for event battles.
                btn_top.gotoAndStop(!isEvent ? 1 : 2);
            }
            else
            {
                //リトライ
                MovieClip btn_retry = asset.getChildByName<MovieClip>("btn_retry");
                uibutton = new UIShiftDownButton(btn_retry, (b) =>
                {
                    btn_retry.mouseChildrenEnabled = false;
                });
                uibutton.EnabledFrame = false;
                btn_retry.mouseChildrenEnabled = false;
                // Frame 2 is used only for GIVEUP; every other non-win result uses frame 1.
                btn_retry.gotoAndStop(result != BattleResult.GIVEUP ?
                	1 :
                	2);

                //棄権
                MovieClip btn_giveup = asset.getChildByName<MovieClip>("btn_giveup");
                uibutton2 = new UIShiftDownButton(btn_giveup, (b) =>
                {
                    btn_giveup.mouseChildrenEnabled = false;
                });
                btn_giveup.mouseChildrenEnabled = false;
            }

            // Null checks are needed because uibutton2 exists only on the non-win path.
            if (uibutton != null)
            {
                uibutton.SeClickEnabled = null;
            }

            if (uibutton2 != null)
            {
                uibutton2.SeClickEnabled = null;
            }
        }

        /// <summary>
        /// Releases only the button wrappers, not the asset. The fields are set to null, so a
        /// second call does nothing.
        /// </summary>
        public void Destroy()
        {
            if (uibutton != null)
            {
                uibutton.Destroy();
            }
            if (uibutton2 != null)
            {
                uibutton2.Destroy();
            }
            uibutton = null;
            uibutton2 = null;
        }

        public UnityEngine.Vector2 GuideY {
            get { 
                // Turns the point (0, guide.y) from the asset's local space into global
                // coordinates and returns the whole point.
                var guide = _asset.getChildByName ("guide");
                return _asset.localToGlobal (new UnityEngine.Vector2 (0, guide.y));
            }
        }

        public void Layout ()
        {
            // Uses integer division for the width, so 1080 gives 540 and 1081 also gives 540. The
            // point is then turned into the parent's local space.
            var screenCenter = new UnityEngine.Vector2 (Screen.width / 2, Screen.height);
            screenCenter = parent.globalToLocal (screenCenter);

            x = screenCenter.x;
            // Show needs locationY as the resting position, so it is stored here.
            y = locationY = screenCenter.y;
        }

        public IEnumerator Show ()
        {
            // Tweens y from locationY + height to locationY, so the container slides in by its own
            // height and becomes visible when the tween starts.
            return Tween.Create (locationY + height, locationY, 0.6f, 0, Easing.easeOutExpo)
                .OnStart (() => {
                    visible = true;
                })
                .OnUpdate ((v) => {
                    y = v;
                })
                .ToRoutine ();
        }

    }
}
