/*
 * Background and overlay effects for the battle stage. Each is a container holding one hidden clip
 * with named state children. Show picks the child for a label and the current Env, tints it when
 * the label-env pair has a colour and plays it from startEffect. Each frame it then syncs the
 * white child's colour, or resets everything once the clip is back on frame 1. The three
 * subclasses differ only in which SWF and linkage their Create loads. These are static fields read
 * by the base constructor, so Create must set them before construction.
 */
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using UnityEngine;
using pumpkin.events;

namespace BraleZo.ReversiD.Battles.Views
{
    public abstract class BackStageEffect : DisplayObjectContainer
    {
        protected MovieClip _mc;
        protected static string[] _pathAndSwfName;
        protected static string _linkageName;

        /// <summary>
        /// Keys are the label followed by the lower-cased env name, as built in Show; for example,
        /// label hp50 with an env whose name lowercases to hell gives hp50hell.
        /// </summary>
        protected readonly Dictionary<string, Color> effectColorMap = new Dictionary<string, Color>
        {
            {"hp25hell"  , ColorUtils.HexToColor(0xA72901)},
            {"hp25heaven", ColorUtils.HexToColor(0xA72901)},
            {"hp50hell"  , ColorUtils.HexToColor(0xD5797C)},
            {"hp50heaven", ColorUtils.HexToColor(0xFEAE48)}
        };	
		
		internal BackStageEffect()
		{
			_mc = LinkageSWF.CreateMovieClip(_pathAndSwfName, _linkageName);
			_mc.mouseEnabled = false;
			_mc.visible = false;
			_mc.stopAll();
			addChild(_mc);
		}

        protected MovieClip TargetEffect { get; set; }
        public Env Env { private get; set; }
        public string PlayingName { get; private set; }

        /// <summary>
        /// Hides the container, rewinds the current effect to frame 1, removes its enter-frame
        /// listeners and clears PlayingName. It works even when no effect has been chosen yet.
        /// </summary>
        public void InitFrame()
		{
			_mc.visible = false;

			if (TargetEffect != null)
			{
				TargetEffect.gotoAndStop(1);
                TargetEffect.removeAllEventListeners(CEvent.ENTER_FRAME);
            }

			PlayingName = string.Empty;
		}

        // HP個数に応じて色を変える処理を追加するために、label, hellかheaven 各オリジナルstring持たせたかったが、
        // 他の場所に波及するので変更できないと思われる
		public void Show(string label)
		{
			// The previous effect is rewound and unhooked first, so its listener does not keep
			// running.
			InitFrame();
            // Env is read here, so it must be assigned before Show.
            string envName = Env.ToString().ToLower();
            string effectLabel = label + envName;

			TargetEffect = FindTargetEffect(label, envName);
			if (TargetEffect != null)
			{
				PlayingName = label;

				_mc.visible = true;
                var white = TargetEffect.getChildByName("white"); //白杭
                // A colour sync is built only when the effect has a child named white.
                var sync = white == null ? null : new ColorSync
                (
                    TargetEffect.getChildByName<MovieClip>("ctfm_r"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_g"),
                    TargetEffect.getChildByName<MovieClip>("ctfm_b"),
                    white
                );
                if (effectColorMap.ContainsKey (effectLabel)) {
                    TargetEffect.colorTransform = effectColorMap[effectLabel];
                }
                TargetEffect.gotoAndPlay("startEffect");

				// When playback wraps back to frame 1, the effect resets itself through InitFrame,
				// which also removes this listener.
				TargetEffect.addEventListener(CEvent.ENTER_FRAME, ev =>
				{
					if (TargetEffect.currentFrame == 1)
					{
						InitFrame();
					}
					else
					{
						if (sync != null)
						{
							sync.Sync(white);
						}
					}
				});
			}
		}

		/// <summary>
		/// Tries state_&lt;env&gt;_&lt;label&gt; first and falls back to state_&lt;label&gt;. For
		/// env heaven and label hp25 it tries state_heaven_hp25, then state_hp25. It returns null
		/// when neither exists.
		/// </summary>
		MovieClip FindTargetEffect(string label, string env = null)
		{
			if (env != null)
			{
				string name = "state_" + env + "_" + label;
				return _mc.getChildByName<MovieClip>(name) ?? FindTargetEffect(label);
			}

            string name2 = "state_" + label;
            return _mc.getChildByName<MovieClip>(name2);
		}
    }

    public class PlayerBackgroundEffect : BackStageEffect
    {
        public PlayerBackgroundEffect()
        {
        }

        public static PlayerBackgroundEffect Create()
        {
            // The statics are set before new because the base constructor reads them.
            _pathAndSwfName = LinkageSWF.BATTLE_PLAYER_UI;
            _linkageName = "player_bgEffect";

            var effect = new PlayerBackgroundEffect();
            effect.name = "playerBackgroundEffect";
            return effect;
        }
    }

    public class EnemyBackgroundEffect : BackStageEffect
    {
        public EnemyBackgroundEffect()
        {
        }

        public static EnemyBackgroundEffect Create()
        {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "bgEffect";

            var effect = new EnemyBackgroundEffect();
            effect.name = "enemyOverlayEffect";
            return effect;
        }
    }

    public class EnemyOverlayEffect : BackStageEffect
    {
        public EnemyOverlayEffect()
        {
        }

        public static EnemyOverlayEffect Create()
        {
            _pathAndSwfName = LinkageSWF.BATTLE_ENEMY_UI;
            _linkageName = "overlayEffect";

            var effect = new EnemyOverlayEffect();
            effect.name = "enemyOverlayEffect";
            return effect;
        }
    }
}
