/*
 * Plays the opening animation for a promotional match: a dimmed background fades in, a logo grows
 * from nothing, a sound cue plays, and a class-up particle appears shortly after. The constructor
 * builds everything hidden. StartEffect and Hideffect return parallel routines that animate the
 * same fields in and out, and Dispose drops the children and the references. The logo lives on the
 * stage of the front 2D camera's overlay, and that stage is itself added under this container.
 */
using System.Collections;
using System;
using BraleZo.ReversiD.Utils;
using pumpkin.display;
using pumpkin.swf;
using BraleZo.ReversiD.Views.ClassMatch.StageEffect;
using BraleZo.ReversiD.Bridge;
using UnityEngine;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Common;

namespace BraleZo.ReversiD.Views.ClassMatch
{
    public class PromotionalMatchStartLogoEffect : DisplayObjectContainer, IStageEffect
    {
        private BackgroundView _background;
        private MovieClip _logo;
        private GameObject _classUpParticle;
        
        public PromotionalMatchStartLogoEffect (MovieClip asset)
        {
            // The background is moved up and left by a full screen and doubled in size. It stays
            // fully transparent until ShowBackground fades it in.
            _background = new BackgroundView (0.6f, true);
            _background.x = - Screen.width;
            _background.y = - Screen.height;
            _background.alpha = 0;
            _background.scaleY = _background.scaleX = 2;
            this.addChild ( _background );
            // The camera is looked up by name, so if no object named "2D Camera Front" exists,
            // GetComponent is called on null and throws here.
            var cam = GameObject.Find ("2D Camera Front").GetComponent<MovieClipOverlayCameraBehaviour>();
            var stage = cam.stage;
            _logo = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_CLEAR, "PromotionalStartLogo");
            _logo.scaleY = _logo.scaleX = 0;
            stage.addChild (_logo);
            addChild(stage);
            _logo.y = -200;
            // The container stays hidden until the logo tween's OnStart makes it visible.
            this.visible = false;
        }

        public IEnumerator StartEffect ()
        {
            // All four steps start together: the sound cue, the 0.2 s background fade, the 0.4 s
            // logo grow, and the particle, which is created after a 0.2 s delay.
            return Routine2.Parallel (
                       Routine2.Func ( () => AudioManager.PlayAudioEvent("sfx_sys054_s")),
                       ShowBackground (),
                       ShowStartPromotionalMatchLogo (),
                       Routine2.Then (.2f, Routine2.Func( () => ShowClassUpParticle()))
                   );
        }

        public IEnumerator Hideffect ()
        {
            // Reverses the start effect in parallel and destroys the particle object.
            return Routine2.Parallel (
                        HideStartPromotionalMatchLogo (),
                        HideBackground (),
                        Routine2.Func( () => RemoveClassUpParticle())
                   );
        }

        public void Dispose()
        {
            // Removing the children detaches both the background and the camera stage that holds
            // the logo.
            this.removeAllChildren();
            _logo = null;
            _classUpParticle = null;
            _background = null;
        }

        private void ShowClassUpParticle ()
        {
            _classUpParticle = ParticleFactory.CreateClassUp(11);
        }

        private void RemoveClassUpParticle ()
        {
            UnityEngine.Object.Destroy (_classUpParticle);
        }

        private IEnumerator ShowBackground ()
        {
            return Routine2.Serial (
                Tween.Create (0, 1, 0.2f, 0, Easing.easeInOutExpo).OnStart (() => {
                _background.alpha = 0;
                _background.visible = true;
            }).OnUpdate (x => _background.alpha = x).ToRoutine ()
            );
        }

        private IEnumerator HideBackground ()
        {
            return Routine2.Serial (
                        Tween.Create (1, 0, 0.2f, 0, Easing.easeInOutExpo).OnUpdate (x =>{
                _background.alpha = x;
            }).ToRoutine ()
            );
        }

        private IEnumerator ShowStartPromotionalMatchLogo ()
        {
            return Routine2.Serial (
                Tween.Create (0, 1, 0.4f, 0, Easing.easeInOutExpo).OnStart (() => {
                // Alpha and scale are reset to 0 when the tween starts, so the logo grows from
                // nothing even if it was shown before.
                _logo.alpha = _logo.scaleY = _logo.scaleX = 0;
                this.visible = true;
            }).OnUpdate (x => {
                _logo.alpha = x;
                _logo.scaleY = _logo.scaleX = x;
            }).ToRoutine ()
            );
        }

        private IEnumerator HideStartPromotionalMatchLogo ()
        {
            // Fades and shrinks the logo from 1 to 0 over 0.4 s, moving alpha and scale together.
            return Routine2.Parallel (
                        Tween.Create (1, 0, 0.4f, 0, Easing.easeInOutExpo).OnUpdate (x => { 
                _logo.alpha = x;
                _logo.scaleY = _logo.scaleX = x;
            }).ToRoutine ()
            );
        }
    }
}
