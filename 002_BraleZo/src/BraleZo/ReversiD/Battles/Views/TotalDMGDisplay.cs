/*
 * Shows a running damage or heal total above a player's or enemy's HP bar, centred horizontally on
 * screen. Callers add hits with AppendValue, which clears the total when the turn number changes,
 * then call ShowCurrentValue to count the number up, show it, kick a bounce and restart a hide
 * timer. The Bounce coroutine runs every frame from the first show until Destroy and moves the
 * container by _up and _offset, while the hide timer fades the number out LIFE_TIME seconds after
 * the latest show.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
    public class TotalDMGDisplay : DisplayObjectContainer, IDestroyable
    {
        private readonly DisplayObjectContainer _container;
        private int _currentTurn;
        /// <summary>
        /// Each frame a rising (negative) _up is scaled by _decrease and a falling one by
        /// _increase, then _grav is added; _acc is the upward kick given by each ShowCurrentValue.
        /// </summary>
        private readonly float _increase = 1.4f;
        private readonly float _decrease = 0.97f;
        private readonly float _grav = 1.5f;
        private readonly float _acc = 15f;
        /// <summary>
        /// ライフタイム
        /// </summary>
        private readonly float LIFE_TIME = 1.2f;

        public TotalDMGDisplay(int startValue, NumberStyle style, int size, PlayerType type)
        {
            // Styles whose name contains RED get a leading minus and all others a plus; it is set
            // first because UpdateValue during construction already uses it.
            prefix = style.ToString().Contains("RED") ? "-" : "+";
            var hpbar = type == PlayerType.PLAYER ? PlayerUI.Instance.Hpbar : EnemyUI.Instance.Hpbar;
            SetLocation(hpbar);

            _currentTurn = 1;
            _currentValue = startValue;

            _container = new DisplayObjectContainer();
            addChild(_container);

            DmgNum = CreateBasicATK(style, size);
            _container.addChild(DmgNum);
            UpdateValue(_currentValue);

            IsDirty = false;

            alpha = 0f;
            visible = false;

            Overlay2DCamera.AddToDisplayList(this, true, Layer.CONTENT);
        }

        private int _currentValue;
        private int _previousValue;

        public BitmapFontDisplay DmgNum { get; protected set; }
        public bool IsDirty { get; protected set; }

        private Routine2 _twn;
        private Routine2 _timer;

        public void Destroy()
        {
            StopAnim();

            if (DmgNum != null)
            {
                DmgNum.Destroy();
                DmgNum = null;
            }

            UnityUtils.StopCoroutine(bounce);
            bounce = null;
        }

        /// <summary>
        /// Stops the running tween and puts the container back at y 0; the bounce offset itself is
        /// not cleared here.
        /// </summary>
        public void ResetAnimation()
        {
            StopAnim();
            _container.y = 0f;
        }

        public void ResetCurrentValue()
        {
            _previousValue = 0;
            _currentValue = 0;
            UpdateValue(_currentValue);
            IsDirty = false;
        }

        public void SetLocation(HpBar hpbar)
        {
            // Player HP bars get 77 subtracted from the bar's y and other bars get 13 added, and
            // the point is converted to global coordinates through the bar's parent.
            var y = hpbar.parent is PlayerUI ? hpbar.y - 77f : hpbar.y + 13f;
            var pos = (hpbar.parent as DisplayObjectContainer).localToGlobal(new Vector2(0f, y));

            // Player, Enemyは画面の左端と右端に配置されているため座標は正規化して中央に寄せる
            pos.x = Screen.width / 2;

            x = pos.x;
            this.y = pos.y;
        }

        public IEnumerator Show()
        {
            return Routine2.Lazy(
                () => Routine2.Serial(
                    Routine2.Func(() =>
                    {
                        alpha = 1f;
                        visible = true;
                    }),
                    Routine2.Func(StartBounce),
                    Routine2.Func(ResetAndStartHideTimer)
                )
            );
        }
        private void StartBounce()
        {
            if (bounce != null)
            {
                return;
            }
            bounce = Bounce();
            UnityUtils.StartCoroutine(bounce);
        }
        private IEnumerator bounce;

        public IEnumerator Hide()
        {
            StopAnim();

            // A display that is already transparent or part-way through a fade gets no second
            // fade.
            if (alpha < 1f)
            {
                return Routine2.Empty();
            }

            // Over 0.6 s alpha goes from 1 to 0 while the container moves toward -70; at v = 0.5
            // it sits at -35.
            _twn =
                Tween.Create( 1f, 0f, 0.6f, 0f, Easing.easeOutExpo )
                .OnUpdate( v=>{
                    alpha       = v;
                    _container.y = ( 1f - v ) * -70f;
                }).ToRoutine();
            return _twn;
        }

        /// <summary>
        /// Counts from _previousValue to _currentValue over 0.4 s while showing the display;
        /// OnComplete writes the exact total because each tween step is cast to int. Subtracting
        /// _acc adds an upward kick to whatever bounce is still running.
        /// </summary>
        public void ShowCurrentValue()
        {
            IsDirty = false;
            StopAnim();
            StopTimer();

            _twn =
                Routine2.Parallel(
                    Show(),
                    Tween.Create( _previousValue, _currentValue, 0.4f, 0f, Easing.linear )
                    .OnUpdate( v=>{
                        UpdateValue((int)v);
                    }).OnComplete(()=>{
                        UpdateValue(_currentValue);
                    }).ToRoutine()
                );
            UnityUtils.StartCoroutine(_twn);

            _up -= _acc;
        }

        public void AppendValue(int addValue, int turnCount)
        {
            // A new turn number wipes the old total so the new turn starts from zero; the
            // constructor starts at turn 1.
            if (_currentTurn != turnCount)
            {
                ResetAnimation();
                ResetCurrentValue();
            }

            _currentTurn = turnCount;
            // Keeping the old total lets ShowCurrentValue count up from it, e.g. 120 followed by
            // AppendValue(30) counts from 120 to 150.
            _previousValue = _currentValue;
            _currentValue += addValue;

            IsDirty = true;
        }

        private float _up;
        private float _offset;
        private string prefix;

        public void ResetAndStartHideTimer()
        {
            // 初回(1Hit目)では発火しない
            if (_currentValue == 0)
            {
                return;
            }

            // Restarting the timer on every show keeps the number up for LIFE_TIME after the
            // latest hit.
            StopTimer();
            _timer = Routine2.FromEnumerator(StartHideTimer());
            UnityUtils.StartCoroutine(_timer);
        }

        private IEnumerator StartHideTimer()
        {
            // Waits LIFE_TIME (1.2 s), fades out through Hide, then resets the tween and the
            // container position.
            return Routine2.Serial(
                Routine2.Wait(LIFE_TIME),
                Routine2.Lazy(Hide),
                Routine2.Func(ResetAnimation)
            );
        }

        private void StopTimer()
        {
            if (_timer != null)
            {
                _timer.Stop();
            }
            _timer = null;
        }

        private void StopAnim()
        {
            if (_twn == null)
            {
                return;
            }
            _twn.Stop();
            _twn = null;
        }

        private void UpdateValue(int v)
        {
            if (DmgNum == null)
            {
                return;
            }
            DmgNum.String = prefix + v;
        }

        private BitmapFontDisplay CreateBasicATK(NumberStyle style, int size)
        {
            var bm          = BitmapFontDisplay.Create( LinkageSWF.BATTLE_HP_BAR, style, Align.CENTER, 0.9f );
            bm.Size = size;
            bm.name = string.Format("TOTAL_{0}", style);

            return bm;
        }

        /// <summary>
        /// Trace after one kick from rest: _up = -15, so _offset becomes -15 and _up becomes -15 ×
        /// 0.97 + 1.5 = -13.05. It keeps rising while _up shrinks, then _up turns positive, grows
        /// by 1.4 and the number falls. On passing 0 the offset is clamped and _up is reversed at a
        /// tenth of its size, and the motion stops once that rebound is under 0.5 in size. Beyond
        /// -70 the offset jumps back to -50.
        /// </summary>
        private IEnumerator Bounce()
        {
            while (true)
            {
                if (_up != 0)
                {
                    _offset += _up;

                    _up *= _up < 0f ? _decrease : _increase;
                    _up += _grav;

                    if (_offset > 0)
                    {
                        _offset = 0;
                        _up *= -0.1f;

                        if (_up > 0 && _up < 0.5f ||
                            _up < 0 && _up > -0.5f)
                        {
                            _up = 0f;
                        }
                    }
                    else if (_offset < -70)
                    {
                        _offset = -50;
                    }

                    _container.y = _offset;
                }
                yield return null;
            }
        }
    }
}
