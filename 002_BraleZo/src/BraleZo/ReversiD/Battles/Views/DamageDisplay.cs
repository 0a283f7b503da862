/*
 * Floats a damage, heal or poison number over the board, attaches modifier expressions that can
 * rescale the value, then flies the number into a target HpBar and hands the value to it.
 * Initialize builds the container, the number and the expression row, and starts the floating
 * animation. Show/Hide and Show_Label/HideLabel drive its appearance, Calc applies the
 * expressions, and GoToHPBar moves it to the bar, calls HpBar.Damaged and ends in ReachedHPBar.
 * Two static per-side lists track displays that need HP sync, so the last arrival can raise
 * OnLastDmgDispDestroied once both lists are empty. Sleep keeps the cached number for a later
 * Initialize, while Destroy releases everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Battles.Views
{
    /// <summary>
    /// Most members return IEnumerator routines built with Routine2, so nothing visible changes
    /// until the caller runs the routine.
    /// </summary>
    public class DamageDisplay : FloatingObject2D, IHpBarEffector, ICalculatable, IDamageDisplay, IDisplay
    {
        /// <summary>
        /// Leaves every field unset, so Initialize must be called before any other member is used.
        /// </summary>
        public DamageDisplay() : base()
        {
        }

        /// <summary>
        /// The range is passed both to the base constructor and again through Initialize, which
        /// calls the base Initialize(range) itself.
        /// </summary>
        public DamageDisplay(UnityEngine.GameObject cell, NumberStyle style, SkillType skillTYpe, float value, HpBar dest, SkillDamageType dmgType, bool reqHpSync, UnityEngine.Rect? range = null) : base(range)
        {
            Initialize(cell, style, skillTYpe, value, dest, dmgType, reqHpSync, range);
        }

        /// <summary>
        /// Displays registered for HP sync, split by the side of the target bar. An entry is
        /// removed only by Destroy or Sleep, which lets CallbackOnLastDmgDispDestroied wait until
        /// both lists empty out.
        /// </summary>
        private static List<IDamageDisplay> _toPlayerHpBarDisps = new List<IDamageDisplay>();
        private static List<IDamageDisplay> _toEnemyHpBarDisps = new List<IDamageDisplay>();

        /// <summary>
        /// Raised with the bar's side once the last synced display has arrived, or with
        /// PlayerType.UNKNOWN when the target bar's Current is at or below zero.
        /// </summary>
        public static Action<PlayerType> OnLastDmgDispDestroied { get; set; }

        /// <summary>
        /// Adds the display and re-sorts the list by SkillDamageType in ascending order. The
        /// element at the end, which has the highest type, becomes the shared _lastDisplay, so only
        /// the most recent registration in either list decides which display is last.
        /// </summary>
        private static void RegisterDispForHpSync(List<IDamageDisplay> disps, IDamageDisplay disp)
        {
            disps.Add(disp);
            // List.Sort is not stable, so displays with equal Type may change order between
            // registrations.
            disps.Sort((a, b) => {
                if (a.Type == b.Type)
                {
                    return 0;
                }

                return (a.Type <= b.Type) ? -1 : 1;
            });
            _lastDisplay = disps.Last();
        }

        /// <summary>
        /// Waits frame by frame until both side lists are empty and only then invokes the callback.
        /// If no handler is set when the coroutine starts, it ends at once and never fires later.
        /// </summary>
        private static IEnumerator CallbackOnLastDmgDispDestroied(PlayerType type, IDamageDisplay disp)
        {
            if (OnLastDmgDispDestroied == null)
            {
                yield break;
            }

            while (_toPlayerHpBarDisps.Count > 0 || _toEnemyHpBarDisps.Count > 0)
            {
                yield return null;
            }

            OnLastDmgDispDestroied(type);
        }

        /// <summary>
        /// Fires the callback immediately, with no waiting on the side lists.
        /// </summary>
        public static void BroardcastOnLastDmgDispDestroied(PlayerType type)
        {
            if (OnLastDmgDispDestroied != null)
                OnLastDmgDispDestroied(type);
        }

        public BitmapFontDisplay DmgNum { get; protected set; }
        public SkillType SkillType { get; private set; }
        public SkillDamageType Type { get; protected set; }
        public BraleZo.ReversiD.Presentations.SyncLocation2D Sync { get; set; }
        public float Offset_Y { get; set; }

        /// <summary>
        /// Used as the size of the main number and as the gap from the number down to the
        /// expression row.
        /// </summary>
        protected virtual int PrimaryDispSize
        {
            get { return 90; }
        }

        protected virtual int ExpressionDispSize
        {
            get { return 80; }
        }

        /// <summary>
        /// With the default sizes, the expression row therefore sits at 30 + 90 = 120.
        /// </summary>
        private const int DMGNUM_DEFAULT_Y = 30;   //ダメージ数値のdefault座標
        /// <summary>
        /// Shared by both side lists and by every instance; it is set in RegisterDispForHpSync and
        /// compared by IsLastDisplay.
        /// </summary>
        private static IDamageDisplay _lastDisplay = null;

        protected HpBar _dest;  //渡し先
        /// <summary>
        /// Starts equal to _value_final. Calc overwrites it with the rounded result, so a later
        /// Calc multiplies from the new value.
        /// </summary>
        protected float _value_base;
        protected float _value_final;
        private UnityEngine.Vector2 _begin = UnityEngine.Vector2.zero;
        protected pumpkin.display.DisplayObject _label;
        /// <summary>
        /// Number displays keyed by style. The cache lives per instance and survives Sleep, so a
        /// re-initialized display reuses its number object rather than building a new one.
        /// </summary>
        private Dictionary<NumberStyle, BitmapFontDisplay> _styleCache = new Dictionary<NumberStyle, BitmapFontDisplay>();
        /// <summary>
        /// Multiplier collected through AddProtection. Any value other than 1 sends the number to
        /// the bar's protection destination instead of the normal one.
        /// </summary>
        private float _protection;

        /// <summary>
        /// Target point chosen when the flight tween starts, then read by _GotoLocation on every
        /// update.
        /// </summary>
        private UnityEngine.Vector2 destLoc;
        private pumpkin.display.DisplayObjectContainer expressionContainer;
        private Dictionary<ExpressionType, ExpressionDisplay> Expressions;

        protected pumpkin.display.DisplayObjectContainer _container;
        protected bool _isShow;
        /// <summary>
        /// Set as soon as GoToHPBar is first called, before its routine runs, so a second call
        /// returns an empty routine.
        /// </summary>
        public bool IsGone { get; protected set; }
        public bool IsLastDisplay { get { return _lastDisplay == this; } }

        /// <summary>
        /// 初期化関数
        /// </summary>
        /// <param name="style">適用する番号スタイル</param>
        /// <param name="dest">衝突先</param>
        /// <param name="dmgType">ダメージのタイプ、主に被反射などに使用</param>
        public void Initialize(UnityEngine.GameObject cell, NumberStyle style, SkillType skillTYpe, float value, HpBar dest, SkillDamageType dmgType, bool reqHpSync, UnityEngine.Rect? range)
        {
            // The base initializer has to run first because the rest of this method adds children
            // and starts floating on the base object.
            Initialize(range);

            if (cell != null)
            {
                // The component added to the cell keeps the display tracking that cell until
                // GoToHPBar, Destroy or Sleep destroys it.
                Sync = cell.AddComponent<BraleZo.ReversiD.Presentations.SyncLocation2D>();
                Sync.Display = this;
            }
            Type = dmgType;

            SkillType = skillTYpe;

            _dest = dest;

            _value_base = value;
            _value_final = value;
            _protection = 1f;
            // The six hex characters from a new Guid only make the name unique enough to tell
            // instances apart in the scene.
            name = string.Format("DamageDisplay[{0}/{1}]", skillTYpe, Guid.NewGuid().ToString().Substring(0, 6));

            Expressions = new Dictionary<ExpressionType, ExpressionDisplay>();

            _container = new pumpkin.display.DisplayObjectContainer();
            addChild(_container);
            // A zero value creates no number and no expression row, so DmgNum and
            // expressionContainer stay unset. AddExpression and Calc check for a zero base before
            // they use them.
            if (_value_base != 0f)
            {
                if (!_styleCache.ContainsKey(style))
                {
                    DmgNum = CreateBasicATK(style, _value_base);
                    _styleCache[style] = DmgNum;
                }
                else
                {
                    DmgNum = _styleCache[style];
                    // A reused cached number can keep an old scale and value from earlier use, so
                    // both are reset here. The display's own scale is reset to 1 as well.
                    DmgNum.scaleX = DmgNum.scaleY = scaleX = scaleY = 1.0f;
                    DmgNum.Num = (int)UnityEngine.Mathf.Round(_value_base);
                }
                DmgNum.y = DMGNUM_DEFAULT_Y;
                // The number starts at scale 0 so that Show can zoom it up from nothing.
                DmgNum.scaleX = DmgNum.scaleY = 0.0f;

                expressionContainer = new pumpkin.display.DisplayObjectContainer();
                expressionContainer.y = DmgNum.y + PrimaryDispSize;
                _container.addChild(expressionContainer);
                // The number is added after the expression row, so it draws on top of it.
                _container.addChild(DmgNum);
            }

            // Only synced displays with a target bar are registered. A bar whose Type is neither
            // PLAYER nor OPPONENT is not tracked.
            if (reqHpSync && dest != null)
            {
                if (dest.Type == PlayerType.PLAYER)
                {
                    RegisterDispForHpSync(_toPlayerHpBarDisps, this);
                }
                else if (dest.Type == PlayerType.OPPONENT)
                {
                    RegisterDispForHpSync(_toEnemyHpBarDisps, this);
                }
            }


            //浮遊アニメーション
            StartFloating();
            // Hidden and not yet gone, so the next Show plays its animation and GoToHPBar is
            // allowed to run.
            _isShow = false;
            IsGone = false;
            UniSWFUtils.AddToDisplayList(this,true ,Layer.CONTENT);
        }

        /// <summary>
        /// Returns an empty routine unless the skill is POISON. The type change happens only when
        /// the lazy routine runs, and is followed by the smoke effect and then the number flip.
        /// </summary>
        public IEnumerator PoisonToHeal()
        {
            if (SkillType != SkillType.POISON) return Routine2.Empty();
            return Routine2.Lazy(() => {
                SkillType = SkillType.HEAL;
                this.Type = SkillDamageType.HEAL;
                return Routine2.Serial(
                    UndeadExchangeSmoke.Create(this),
                    RecreateNumberDisplay()
                );
            });
        }
        public IEnumerator HealToPoison()
        {
            if (SkillType != SkillType.HEAL) return Routine2.Empty();
            return Routine2.Lazy(() => {
                SkillType = SkillType.POISON;
                this.Type = SkillDamageType.POISON;
                return Routine2.Serial(
                    UndeadExchangeSmoke.Create(this),
                    RecreateNumberDisplay()
                );
            });
        }

        /// <summary>
        /// Drain turns into poison, and the type changes only when the returned routine runs.
        /// </summary>
        public IEnumerator DrainToPoison()
        {
            if (SkillType != SkillType.DRAIN) return Routine2.Empty();
            return Routine2.Lazy(() => {
                SkillType = SkillType.POISON;
                this.Type = SkillDamageType.POISON;
                return Routine2.Serial(
                    UndeadExchangeSmoke.Create(this),
                    RecreateNumberDisplay()
                );
            });
        }

        /// <summary>
        /// Builds a number in the style of the current SkillType from _value_final, then flips the
        /// old number over 0.6 seconds while the label fades out and a sound plays.
        /// </summary>
        protected IEnumerator RecreateNumberDisplay()
        {
            // The new number starts hidden and is added to the container before the tween, so it
            // can be swapped in mid-flip without building anything during the animation.
            var newDmgNum = CreateBasicATK(
                CommonDefinition.SkillTypeToStyle(SkillType, NumberFontStyle.DEFAULT),
                _value_final
            );
            newDmgNum.y = DMGNUM_DEFAULT_Y;
            newDmgNum.visible = false;
            _container.addChild(newDmgNum);
            var changed = false;
            var numY = newDmgNum.y;
            var numH = newDmgNum.height;
            // scaleY follows cos(v) as v runs from 2π to 0. The scale goes from 1 to 0 at 3π/2, to
            // -1 at π, and back to 1, so the number turns over completely.
            return Routine2.Parallel(
                Routine2.Func(new Action(delegate {
                    AudioManager.PlayAudioEvent("sfx_btl039");
                })),
                HideLabel(),
                Tween.Create(UnityEngine.Mathf.PI * 2f, 0f, 0.6f, 0f, Easing.easeInOutQuad)
                    .OnUpdate(v => {
                        // 3π/2 is the point where cos is 0 and the number is edge-on. The swap is
                        // made there, and the flag keeps it to a single swap.
                        if (!changed && v <= UnityEngine.Mathf.PI * 3f / 2f)
                        {
                            changed = true;
                            // Replaces the old number exactly once per flip. The old display is
                            // destroyed here and taken out of _styleCache.
                            if (this.DmgNum != null)
                            {
                                if (_styleCache != null)
                                {
                                    // The keys are copied into a list first, because the
                                    // dictionary cannot be changed while it is being enumerated.
                                    foreach (var key in _styleCache.Where(kvp => kvp.Value == this.DmgNum).Select(kvp => kvp.Key).ToList())
                                    {
                                        _styleCache.Remove(key);
                                    }
                                }
                                this.DmgNum.Destroy();
                                this.DmgNum = null;
                            }
                            this.DmgNum = newDmgNum;
                            this.DmgNum.visible = true;
                        }
                        var cos = UnityEngine.Mathf.Cos(v);
                        this.DmgNum.scaleY = cos;
                        // This keeps the visual top and bottom in place while scaleY shrinks and
                        // turns negative. With numH = 100, cos = 0 gives y = numY + 50 and cos =
                        // -1 gives y = numY + 100.
                        this.DmgNum.y = numY + (1 - cos) * numH / 2;
                    })
                    .ToRoutine()
            );
        }

        /// <summary>
        /// Sets the flag as soon as the routine runs, then yields once, so it can sit inside
        /// Parallel next to the animations.
        /// </summary>
        protected IEnumerator SetVisibleFlag(bool value)
        {
            _isShow = value;
            yield return null;
        }

        /// <summary>
        /// FloatingObject2D.Show	Showの外観を変えたいなら、こっちをオーバーライドしましょう
        /// </summary>
        public override IEnumerator Show()
        {
            // The check is lazy so that _isShow is read when the routine runs and not when it is
            // built. A display already showing gets an empty routine.
            return Routine2.Lazy(() => {
                if (!_isShow)
                {
                    return Routine2.Parallel(
                        Routine2.Func(Reset),       //座標移動
                        SetVisibleFlag(true),       //フラグを立てる
                        Show_Label(),                //ラベルを表示する
                        BraleZo.ReversiD.Presentations.BasicAnimation.ZoomUp(DmgNum, 0f, 1f, 1.2f, 0.3f, 0.4f)
                    );
                }
                return Routine2.Empty();
            });
        }

        /// <summary>
        /// FloatingObject2D.Hide	Hideの外観を変えたいなら、こっちをオーバーライドしましょう
        /// </summary>
        public override IEnumerator Hide()
        {
            // Fades the whole display from alpha 1 to 0 over 0.4 seconds and clears both visible
            // flags. The label is not removed.
            return Routine2.Parallel(
                Tween.Create(1f, 0f, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnUpdate(v => alpha = v)
                    .ToRoutine(),
                SetVisibleFlag(false),      //フラグを消す
                SetLabelVisibleFlag(false)      //ラベルを消す
            );
        }

        /// <summary>
        /// DisplayObjectの状態を初期化
        /// </summary>
        public void Reset()
        {
            // Only alpha is restored to 1. The number and the label go to scale 0, ready for the
            // zoom in Show and Show_Label.
            alpha = 1f;
            if (DmgNum != null)
            {
                DmgNum.scaleY = DmgNum.scaleX = 0f;
            }
            if (HasLabel)
            {
                _label.scaleY = _label.scaleX = 0f;
            }
        }

        /// <summary>
        /// 削除
        /// </summary>
        public override void Destroy()
        {
            // The label is released first, and that also stops any running label tween.
            RemoveLabel();

            UnityEngine.Object.Destroy(Sync);

            if (_styleCache != null)
            {
                // Every cached number is destroyed, including the current DmgNum. After this the
                // cache is null, so the instance cannot be initialized again.
                _styleCache
                    .ToList()
                    .ForEach(kvp =>
                    {
                        kvp.Value.Destroy();
                    });
                _styleCache = null;
            }

            if (this.Expressions != null)
            {
                Expressions.Values
                    .ToList()
                    .ForEach(exp =>
                    {
                        exp.Destroy();
                    });
                Expressions.Clear();
            }

            // Removing the display from the side lists lets a waiting
            // CallbackOnLastDmgDispDestroied finish once the other displays are also gone.
            if (_toPlayerHpBarDisps.Contains(this))
                _toPlayerHpBarDisps.Remove(this);
            if (_toEnemyHpBarDisps.Contains(this))
                _toEnemyHpBarDisps.Remove(this);

            base.Destroy();
        }

        /// <summary>
        /// Tears down like Destroy but keeps _styleCache and the base object. It only takes the
        /// display out of the display list and resets it, so a later Initialize can reuse it.
        /// </summary>
        public virtual void Sleep()
        {
            RemoveLabel();

            UnityEngine.Object.Destroy(Sync);

            if (Expressions != null)
            {
                Expressions.Values
                    .ToList()
                    .ForEach(exp =>
                    {
                        exp.Destroy();
                    });
                Expressions.Clear();
            }

            if (_toPlayerHpBarDisps.Contains(this))
                _toPlayerHpBarDisps.Remove(this);
            if (_toEnemyHpBarDisps.Contains(this))
                _toEnemyHpBarDisps.Remove(this);

            UniSWFUtils.RemoveFromDisplayList(this);

            Reset();
        }

        /// <summary>
        /// コメント表示を追加する
        /// </summary>
        public virtual void AddLabel(IDisplay label, string labelName)
        {
            // Only one label is kept, so any previous label is released first.
            RemoveLabel();
            // The label must be a DisplayObjectContainer, because it is added as a child of
            // _container.
            _label = label as pumpkin.display.DisplayObjectContainer;
            _label.name = labelName;
            // Starts at scale 0 until Show_Label zooms it in.
            _label.scaleX = _label.scaleY = 0f;
            _container.addChild(_label);
        }

        public void RemoveLabel()
        {
            // Stopping the tween first keeps a running fade or zoom from touching a label that has
            // been removed.
            if (labelTween != null)
            {
                labelTween.Stop();
            }

            UniSWFUtils.RemoveFromDisplayList(_label);

            // Only SkillNameDisplay labels are destroyed here. Any other label is just taken out
            // of the display list.
            var skillname = _label as SkillNameDisplay;
            if (skillname != null)
            {
                skillname.Destroy();
            }
            _label = null;
        }

        protected IEnumerator SetLabelVisibleFlag(bool value)
        {
            IsLabelShow = value;
            yield return null;
        }

        public bool HasLabel { get { return _label != null; } }
        public bool IsLabelShow { get; protected set; }

        /// <summary>
        /// Holds the most recent show or hide routine for the label, so a new one, or RemoveLabel,
        /// can stop it before starting.
        /// </summary>
        private Routine2 labelTween;
        public IEnumerator Show_Label()
        {
            // Returns an empty routine when there is no label or it is already shown. Otherwise it
            // stops any running label tween, then resets alpha to 1 and scale to 0 before zooming
            // in.
            return Routine2.Lazy(() =>
            {
                if (!HasLabel)
                {
                    return Routine2.Empty();
                }
                if (IsLabelShow)
                {
                    return Routine2.Empty();
                }

                if (labelTween != null)
                {
                    labelTween.Stop();
                }
                labelTween = Routine2.Parallel(
                    SetLabelVisibleFlag(true),
                    Routine2.Func(new Action(delegate
                    {
                        _label.alpha = 1f;
                        _label.scaleY = _label.scaleX = 0f;
                    })),
                    BraleZo.ReversiD.Presentations.BasicAnimation.ZoomUp(_label, 0f, 1f, 1.2f, 0.3f, 0.4f)
                );

                return labelTween;
            });
        }

        /// <summary>
        /// Fades from the label's current alpha to 0, so a hide that interrupts a show continues
        /// from the alpha the label has at that point.
        /// </summary>
        public IEnumerator HideLabel()
        {
            return Routine2.Lazy(() =>
            {
                if (!HasLabel)
                {
                    return Routine2.Empty();
                }
                if (!IsLabelShow)
                {
                    return Routine2.Empty();
                }

                if (labelTween != null)
                {
                    labelTween.Stop();
                }
                labelTween = Tween.Create(_label.alpha, 0f, 0.4f, 0f, Easing.easeInOutExpo)
                    .OnStart(new Action(delegate
                    {
                        // The flag is cleared when the tween actually begins, not when the routine
                        // is built.
                        IsLabelShow = false;
                    }))
                    .OnUpdate(v =>
                    {
                        _label.alpha = v;
                    })
                    .ToRoutine();

                return labelTween;
            });
        }

        /// <summary>
        /// Values compound: 0.5 and then 0.8 give 0.4.
        /// </summary>
        public void AddProtection(float protection)
        {
            _protection *= protection;
        }

        public bool HasExpression(ExpressionType exprType)
        {
            // ANY is true when at least one expression is present.
            if (exprType == ExpressionType.ANY)
            {
                return Expressions.Count > 0;
            }
            return Expressions.ContainsKey(exprType);
        }

        /// <summary>
        /// When the type is missing, this creates it, and it can still return null for a zero-value
        /// display.
        /// </summary>
        public Battles.Views.IExpression GetExpression(ExpressionType exprType)
        {
            if (Expressions.ContainsKey(exprType))
            {
                return Expressions[exprType];
            }
            return this.AddExpression(exprType);
        }

        /// <summary>
        /// ダメージの数値計算に影響を与える要素を付与する
        /// 効果ダメージとか台詞とか補正が付いた感じのやつ
        /// </summary>
        public virtual IExpression AddExpression(ExpressionType exprType)
        {
            // Displays built with a zero value have no expression row, so no expression is created
            // for them.
            if(ReversidUtils.IsEqualsFloat(_value_base,0f))
            {
                return null;
            }
            NumberStyle style = exprType == ExpressionType.OVERRIDE ? NumberStyle.MODIFIER_STYLE_EXPR : NumberStyle.MODIFIER_STYLE_DEFAULT;
            // Every new expression gets the current _value_base and starts centred.
            var exp = new ExpressionDisplay(style, ExpressionDispSize, _value_base, Align.CENTER);

            // A duplicate type logs an error and returns the existing expression. The new one is
            // not added.
            if (Expressions.ContainsKey(exprType))
            {
                UnityEngine.Debug.LogError(string.Format("なぜか{0}が既にある", exprType));
                return Expressions[exprType];
            }

            Expressions.Add(exprType, exp);
            var index = 0;
            var count = Expressions.Keys.Count;
            // Every expression is re-added in dictionary order. With one expression it is centred;
            // with two, the first is right-aligned and the second left-aligned, so they sit on
            // either side of the centre. With three or more, each expression keeps the alignment
            // it already had.
            expressionContainer.removeAllChildren();
            Expressions.Values.Cast<ExpressionDisplay>().ToList().ForEach(expr =>
            {
                if (count == 1)
                {
                    expr.NumDisp.Align = Align.CENTER;
                }
                else if (count == 2)
                {
                    if (index == 0)
                    {
                        expr.NumDisp.Align = Align.RIGHT;
                    }
                    else if (index == 1)
                    {
                        expr.NumDisp.Align = Align.LEFT;
                    }
                }
                expr.NumDisp.Arrange();

                expressionContainer.addChild(expr);

                index++;
            });


            return exp;
        }

        /// <summary>
        /// HPBarに行く
        /// </summary>
        public IEnumerator GoToHPBar(int turnCount, float delay = 0f, int count = 0)
        {
            // IsGone is set right away, outside the lazy routine, so repeated calls made before
            // the routine runs do not send the number twice.
            if (IsGone)
            {
                return Routine2.Empty();
            }
            this.IsGone = true;
            return Routine2.Lazy(() =>
            {
                return Routine2.Parallel(
                    Routine2.Func(new Action(delegate{
                        // This resets the bar's total display timer and stops floating, so the
                        // number no longer bobs while it flies.
                        _dest.ResetTotalDispTimer();
                        StopFloating();                     //浮遊アニメーションを止める

                        alpha = 1.0f;
                    })),
                    HideLabel(),
                    Tween.Create(0f, 1f, 0.45f, delay, Easing.easeInBack)
                        .OnStart(new Action(delegate
                        {
                            // The cell-sync component is removed here, so it stops moving the
                            // number while the flight tween moves it.
                            UnityEngine.Object.Destroy(Sync);
                            _begin = new UnityEngine.Vector2(x, y);            //飛んできた起点座標
                            if (_protection == 1f)
                            {
                                destLoc = _dest.DamageDisplayDestination;
                            }
                            else
                            {
                                // A protected hit registers with the bar while it is in flight and
                                // flies to the protection point. It is unregistered after Damaged
                                // completes.
                                _dest.RegisterProgressDmgDisp(this);
                                destLoc = _dest.ProtectionDestination;
                            }
                        }))
                        .OnUpdate(v => _GotoLocation(v, _begin))      //移動
                        .ToRoutine(),
                    Routine2.Serial(
                        //こいつはダメージ通知タイミング用
                        Routine2.Lazy(
                            () => _dest.Damaged(
                                turnCount,
                                this,
                                (!HasExpression(ExpressionType.BONUS) && !HasExpression(ExpressionType.PENALTY))
                                    ? (int)UnityEngine.Mathf.Round(_value_base)
                                    : (int)UnityEngine.Mathf.Round(_value_final),
                                _protection,
                                this.Type,
                                count
                            )
                        ),
                        Routine2.Func(new Action(delegate
                        {
                            _dest.RemoveProgressDmgDisp(this);

                            ReachedHPBar();
                        }))
                    )
                );
            }).EndTime(0.5f);
        }

        /// <summary>
        /// 位置の設定
        /// </summary>
        /// <param name="v">移動量</param>
        private void _GotoLocation(float v, UnityEngine.Vector2 begin)
        {
            // The number moves in a straight line toward destLoc and shrinks with progress: at v =
            // 0.5 it is halfway there and at half of UniSWFUtils.fluidScale.
            UnityEngine.Vector2 pos = UnityEngine.Vector2.Lerp(begin, destLoc, v);
            x = pos.x;
            y = pos.y;

            var scale = 1f - v;
            scaleX = scale * UniSWFUtils.fluidScale;
            scaleY = scale * UniSWFUtils.fluidScale;
        }

        protected virtual void ReachedHPBar()
        {
            // Destroy takes this display out of the side lists before any last-display callback is
            // started.
            Destroy();
            // When the bar's Current is at or below zero, the callback fires immediately with
            // UNKNOWN instead of waiting for the other displays.
            if (_dest != null && _dest.Current <= 0)
            {
                DamageDisplay.BroardcastOnLastDmgDispDestroied(PlayerType.UNKNOWN);
            }
            else
            {
                this.DoCallbackOnLastDmgDispDestroied();
            }
        }

        protected void DoCallbackOnLastDmgDispDestroied()
        {
            // Only the display stored as _lastDisplay starts the wait, and only when it has a
            // target bar.
            if (IsLastDisplay && _dest != null)
            {
                UnityUtils.StartCoroutine(
                    CallbackOnLastDmgDispDestroied(_dest.Type, this)
                );
            }
        }

        /// <summary>
        /// Builds a centred number at PrimaryDispSize showing the value rounded to an int; for
        /// example, 12.5 rounds to 12 under Unity's round-half-to-even.
        /// </summary>
        private BitmapFontDisplay CreateBasicATK(NumberStyle style, float value)
        {
            BitmapFontDisplay disp = BitmapFontDisplay.Create(style, Align.CENTER, 0.9f);
            disp.Size = PrimaryDispSize;
            disp.Num = (int)UnityEngine.Mathf.Round(value);
            disp.name = "ATK";
            return disp;
        }

        /// <summary>
        /// Widens the letter spacing from 0 to 1 over 0.4 seconds with ease-in.
        /// </summary>
        protected virtual Routine2 Letter(BitmapFontDisplay nDisp)
        {
            return Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInQuad)
                .OnUpdate(v =>
                {
                    nDisp.LetterSpace = v;
                })
                .ToRoutine();
        }

        public bool IsCalcurating { get; private set; }

        public virtual IEnumerator Calc()
        {
            // Returns an empty routine when a Calc is already running, when there are no
            // expressions, when the base is zero, or when the expressions multiply to exactly 1.
            return Routine2.Lazy(() =>
            {
                if (IsCalcurating)
                {
                    return Routine2.Empty();
                }

                if (Expressions.Keys.Count == 0)
                {
                    return Routine2.Empty();
                }

                if (_value_base == 0f)
                {
                    return Routine2.Empty();
                }

                // Expression values multiply together: a base of 100 with expressions 1.5 and 0.8
                // gives a total of 1.2 and a final of 120.
                var total = Expressions.Values.Select(expr => expr.Value).Aggregate((a, b) => a * b);
                if (total == 1f)
                {
                    return Routine2.Empty();
                }
                _value_final = UnityEngine.Mathf.Round(_value_base * total);

                var srcValue = _value_base;
                // The base is overwritten before the animation runs, so GoToHPBar and any later
                // Calc see the new value even while the count-up is still playing.
                _value_base = _value_final;
                return Routine2.Serial(
                    Routine2.Func(new Action(delegate
                    {
                        // IsCalcurating is set only when the serial routine starts, then cleared
                        // once the zoom, the count-up from the old rounded value to the new one,
                        // and every expression's own Calc have finished.
                        IsCalcurating = true;
                    })),
                    Routine2.Parallel(
                        BraleZo.ReversiD.Presentations.BasicAnimation.ZoomUp(DmgNum, 1f, 1f, 1.7f, 0.3f, 0.4f),
                        DmgNum.CountUp(
                            (int)UnityEngine.Mathf.Round(srcValue),
                            (int)UnityEngine.Mathf.Round(_value_final),
                            0.2f,
                            0.3f
                        ),
                        Routine2.Parallel(Expressions.Values.Cast<ICalculatable>().Select(expr => expr.Calc()).ToArray())
                    ),
                    Routine2.Func(new Action(delegate
                    {
                        IsCalcurating = false;
                    }))
                );
            });
        }
    }
}
