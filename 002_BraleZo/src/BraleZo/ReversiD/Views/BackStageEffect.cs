/*
 * Wraps one movie clip built from a SWF linkage and keeps it hidden until Show picks a child clip
 * by environment and label. Show then plays that clip from "startEffect" and resets everything
 * once it is back on frame 1. Each subclass's Create writes the shared static path and linkage
 * name and then constructs, because the base constructor reads those statics.
 */
using System;

using UnityEngine;
using pumpkin.swf;
using pumpkin.display;
using pumpkin.events;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views
{
    public abstract class BackStageEffect : DisplayObjectContainer
    {
        protected MovieClip _mc;
        /// <summary>
        /// One copy of these statics is shared by every subclass, so the most recent Create call
        /// decides which clip the next constructor builds.
        /// </summary>
        protected static string[] _pathAndSwfName;
        protected static string _linkageName;

        protected MovieClip TargetEffect { get; set; }

        public Env Env { private get; set; }

        public string PlayingName { get; private set; }

        /// <summary>
        /// Rewinds and unhooks the previous clip before PlayingName is cleared. Show calls it
        /// before every new effect, and the ENTER_FRAME handler calls it to end one.
        /// </summary>
        public void InitFrame()
        {
            _mc.visible = false;
            if (TargetEffect != null) {
                TargetEffect.gotoAndStop(1);
                TargetEffect.removeAllEventListeners(CEvent.ENTER_FRAME);
            }
            PlayingName = string.Empty;
        }

        public void Show(string label)
        {
            this.InitFrame();
            this.TargetEffect = this.FindTargetEffect(label, this.Env.ToString().ToLower());
            if (this.TargetEffect != null) {
                this.PlayingName = label;
                _mc.visible = true;
                var white = TargetEffect.getChildByName("white");
                // The colour sync is built only when a "white" child exists; the ctfm_r, ctfm_g
                // and ctfm_b children are passed in without checking.
                var colorSync = white == null ? null : new ColorSync(
                    TargetEffect.getChildByName<MovieClip>("ctfm_r"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_g"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_b"),
                    white);
                TargetEffect.gotoAndPlay("startEffect");
                TargetEffect.addEventListener(CEvent.ENTER_FRAME, (CEvent ev) => {
                    // On frame 1 the effect hides and resets itself. On any other frame it calls
                    // Sync on the colour sync, if one was built.
                    if(TargetEffect.currentFrame == 1) {
                      InitFrame();
                    } else
                    if (colorSync != null) {
                      colorSync.Sync(white);
                    }
                });
            }
        }

        private MovieClip FindTargetEffect(string label, string env = null)
        {
            // For env "red" and label "hit", the first lookup is "state_red_hit". If that is
            // missing, the retry looks up "state_hit".
            var name = env != null ? string.Format("state_{0}_{1}", env, label) : string.Format("state_{0}", label);
            var mc = _mc.getChildByName<MovieClip>(name);
            // The retry passes no env, so there is at most one extra lookup before null is
            // returned.
            return mc ?? (env != null ? this.FindTargetEffect(label) : null);
        }

        internal BackStageEffect()
        {
            _mc = LinkageSWF.CreateMovieClip(_pathAndSwfName, _linkageName);
            _mc.mouseEnabled = false;
            _mc.visible = false;
            _mc.stopAll();
            this.addChild(_mc);
        }
    }

    public class PlayerBackgroundEffect : BackStageEffect
    {
        public static PlayerBackgroundEffect Create()
        {
            _pathAndSwfName = LinkageSWF.BATTLE_PLAYER_UI;
            _linkageName = "player_bgEffect";
            return new PlayerBackgroundEffect { name = "playerBackgroundEffect" };
        }
    }

    public class EnemyBackgroundEffect : BackStageEffect
    {
        public static EnemyBackgroundEffect Create()
        {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "bgEffect";
            return new EnemyBackgroundEffect { name = "enemyOverlayEffect" };
        }
    }

    public class EnemyOverlayEffect : BackStageEffect
    {
        public static EnemyOverlayEffect Create()
        {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "overlayEffect";
            return new EnemyOverlayEffect { name = "enemyOverlayEffect" };
        }
    }
}
