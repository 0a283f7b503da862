/*
 * Shows a floating damage or heal number that can later fly into an HP bar and apply its value
 * there. Initialize builds the number, optional bonus or penalty expression displays and an
 * optional label, then adds the display to the stage. Show and Hide animate it; the conversion
 * methods swap its skill type with a flip animation; Calc folds the expression multipliers into
 * the value. GoToHPBar flies it to its HpBar, calls Damaged and then destroys it. Static per-side
 * lists track the displays still heading for each HP bar, so that one callback can fire after the
 * last of them has landed.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using pumpkin.display;

using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Views
{
    public class DamageDisplay: FloatingObject2D, ICalculatable, IDamageDisplay
    {
        /// <summary>
        /// ダメージ全数値のデフォルトのy座標
        /// </summary>
        const int DMGNUM_DEFAULT_Y = 15;

        /// <summary>
        /// Builds no number, container or expression table, so Initialize must run before any other
        /// member is used.
        /// </summary>
        public DamageDisplay() : base(null)
        {

        }

        /// <summary>
        /// Invoked once both static lists are empty after the display marked IsLastDisplay has
        /// reached its HP bar; the argument is the PlayerType of that display's HpBar.
        /// </summary>
        public static System.Action<PlayerType> OnLastDmgDispDestroied { get; set; }

        /// <summary>
        /// Displays registered for HP sync, one list per side; entries leave only through Destroy
        /// or Sleep.
        /// </summary>
        private static List<IDamageDisplay> _toPlayerHpBarDisps = new List<IDamageDisplay>();
        private static List<IDamageDisplay> _toEnemyHpBarDisps = new List<IDamageDisplay>();

        /// <summary>
        /// Keeps exactly one last flag per list: registering A and then B clears A's flag and sets
        /// B's.
        /// </summary>
        private static void RegisterDispForHpSync(ICollection<IDamageDisplay> disps, IDamageDisplay disp)
        {
            if (disps.Count > 0)
            {
                disps.Last().IsLastDisplay = false;
            }

            disp.IsLastDisplay = true;
            disps.Add(disp);
        }

        /// <summary>
        /// The callback only fires once both sides have drained, not just the side of the display
        /// that started this wait.
        /// </summary>
        private static IEnumerator CallbackOnLastDmgDispDestroied(PlayerType type, IDamageDisplay disp)
        {
            if (OnLastDmgDispDestroied == null)    yield break;

            // Polls once per frame, because the remaining displays leave the lists on their own
            // schedules.
            while (_toPlayerHpBarDisps.Count > 0 || _toEnemyHpBarDisps.Count > 0)
            {
                yield return null;
            }

            OnLastDmgDispDestroied(type);
        }

        public DamageDisplay(GameObject cell,NumberStyle style, SkillType skillTYpe, float value, HpBar dest, SkillDamageType dmgType, bool reqHpSync, Rect? range = null) : base(range)
        {
            Initialize(cell, style, skillTYpe, value, dest, dmgType, reqHpSync, range);
        }

		/// <summary>
		/// Can run again on a slept object; each call rebuilds the expression table and container
		/// and resets the show and gone flags, but keeps the number cache.
		/// </summary>
		public void Initialize(GameObject cell, NumberStyle style, SkillType skillTYpe, float value, HpBar dest, SkillDamageType dmgType, bool reqHpSync, Rect? range)
        {
			base.Initialize(range);

			if (cell != null)
			{
	            // Destroys any earlier SyncLocation2D before adding a new one, so a reused object
	            // is not bound to two cells.
	            if (Sync != null)   Object.Destroy(Sync);
	            Sync = cell.AddComponent<SyncLocation2D>();
	            Sync.Display = this;
			}
			
            Type = dmgType;
            SkillType = skillTYpe;
            _dest = dest;
            _value_base = value;
            _value_final = value;
            _protection = 1.0f;
            // The skill type plus the first six characters of a new GUID give each instance a
            // distinguishable name.
            name = string.Format("DamageDisplay[{0}/{1}]", skillTYpe, System.Guid.NewGuid().ToString().Substring(0,6));
            Expressions = new Dictionary<ExpressionType, ExpressionDisplay>();
            _container = new DisplayObjectContainer();
            addChild(_container);

            // With a zero value no number or expression container is created, and AddExpression
            // refuses to add expressions for it.
            if (_value_base != 0.0f)
            {
                // NumberDisplays are cached by style, so a re-initialised object reuses the same
                // widget and only resets its scale and number.
                if (!_styleCache.ContainsKey(style))
                {
                    DmgNum = CreateBasicATK(style, _value_base);
                    _styleCache[style] = DmgNum;
                }
                else
                {
                    DmgNum = _styleCache[style];
                    this.scaleY = this.scaleX = DmgNum.scaleY = DmgNum.scaleX = 1.0f;
                    DmgNum.Num = Mathf.RoundToInt(_value_base);
                }

                DmgNum.y = DMGNUM_DEFAULT_Y;
                // Scale starts at zero so the number stays hidden until Show zooms it up.
                DmgNum.scaleY = DmgNum.scaleX = 0;
                expressionContainer = new DisplayObjectContainer();
                // Puts the expressions one primary size below the number: 15 + 90 = 105 with the
                // default size.
                expressionContainer.y = DmgNum.y + PrimaryDispSize;
                _container.addChild(expressionContainer);
                _container.addChild(DmgNum);
            }


            // 同期トークン追加
            if (reqHpSync && dest != null)
            {
                // Only PLAYER and OPPONENT bars take part in HP sync; other types and a null dest
                // skip registration.
                if (dest.Type == PlayerType.PLAYER)
                {
                    RegisterDispForHpSync(_toPlayerHpBarDisps, this);
                }
                else if (dest.Type == PlayerType.OPPONENT)
                {
                    RegisterDispForHpSync(_toEnemyHpBarDisps, this);
                }
            }


            StartFloating();

            // Initialize also starts floating and adds the display to the stage, but it stays
            // unshown until Show runs.
            _isShow = false;
            IsGone = false;

            // Stageに追加
            this.AddToDisplayList(true, Layer.CONTENT);
        }

        private DisplayObjectContainer expressionContainer;
        public NumberDisplay DmgNum{ get; protected set; }

        /// <summary>
        /// Each value is destroyed by Destroy; Sleep leaves the cache intact.
        /// </summary>
        private Dictionary<NumberStyle, NumberDisplay> _styleCache = new Dictionary<NumberStyle, NumberDisplay>();

        public SkillType SkillType{ get; private set;}
        public SkillDamageType Type{ get; protected set;}
        public SyncLocation2D Sync{ get; set;}
        public float Offset_Y{ get; set;}

        protected DisplayObjectContainer _container;

        /// <summary>
        /// Sets the size of the main number and the vertical offset of the expression row.
        /// </summary>
        protected virtual int PrimaryDispSize{ get {return 90;} }
        protected virtual int ExpressionDispSize{ get {return 80;} }

        /// <summary>
        /// 効果時間の終了
        /// </summary>
        public bool IsGone{ get; protected set;}
        public bool IsLastDisplay{ get; set; }

        /// <summary>
        /// The type is checked when the method is called, but the change to HEAL happens only when
        /// the returned routine first runs.
        /// </summary>
        public IEnumerator PoisonToHeal()
        {
            if (SkillType != SkillType.POISON)
            {
                return Routine2.Empty();
            }

            return Routine2.Lazy(() => {
                SkillType = SkillType.HEAL;
                Type = SkillDamageType.HEAL;
                return Routine2.Serial(UndeadExchangeSmoke.Create(this), RecreateNumberDisplay());
            });
        }

        /// <summary>
        /// Mirrors PoisonToHeal: the HEAL check happens at call time, and the switch to POISON
        /// happens when the routine runs.
        /// </summary>
        public IEnumerator HealToPoison()
        {
            if (SkillType != SkillType.HEAL)
            {
                return Routine2.Empty();
            }

            return Routine2.Lazy(() => {
                SkillType = SkillType.POISON;
                Type = SkillDamageType.POISON;
                return Routine2.Serial(UndeadExchangeSmoke.Create(this), RecreateNumberDisplay());
            });
        }

        /// <summary>
        /// Same pattern as the other conversions; only a DRAIN display becomes POISON.
        /// </summary>
        public IEnumerator DrainToPoison()
        {
            if (SkillType != SkillType.DRAIN)
            {
                return Routine2.Empty();
            }

            return Routine2.Lazy(() => {
                SkillType = SkillType.POISON;
                Type = SkillDamageType.POISON;
                return Routine2.Serial(UndeadExchangeSmoke.Create(this), RecreateNumberDisplay());
            });
        }

        /// <summary>
        /// 現在のスキル種別で数値表示を作り直し、回転させて差し替える
        /// </summary>
        protected IEnumerator RecreateNumberDisplay()
        {
            // Ensures the old number is swapped out only once across the tween's updates.
            bool changed = false;
            // Uses the multiplied final value, so a conversion after Calc keeps the calculated
            // number.
            NumberDisplay newDmgNum = CreateBasicATK(CommonDefinition.SkillTypeToStyle(SkillType, NumberFontStyle.DEFAULT ), _value_final);
            newDmgNum.y = (DMGNUM_DEFAULT_Y);
            newDmgNum.visible = false;
            _container.addChild(newDmgNum);

            // The new number's position and height are captured up front and used for both the old
            // and the new widget during the flip.
            float numY = newDmgNum.y;
            float numH = newDmgNum.height;

            return Routine2.Parallel(
                Routine2.Func( ()=>AudioManager.PlayAudioEvent("sfx_btl039") ),
                HideLabel(),
                Tween.Create(2 * Mathf.PI, 0.0f, 0.6f, 0.0f, Easing.easeInOutQuad)
                .OnUpdate( (v) => {
                    // The tween runs from 2π down to 0, so 1.5π is the first point where cos is 0
                    // and the number has no height, which hides the swap.
                    if (!changed && v <= 1.5f * Mathf.PI)
                    {
                        changed = true;
                        if (DmgNum != null)
                        {
                            DmgNum.Destroy();
                            DmgNum = null;
                        }
                        DmgNum = newDmgNum;
                        DmgNum.visible = true;
                    }

                    // cos gives 1 → 0 → -1 → 1 across the tween: the number folds shut, opens
                    // mirrored, then returns upright.
                    float scale = Mathf.Cos(v);
                    DmgNum.scaleY = scale;
                    // Shifts y by half the lost height to keep the flip centred: at scale 0, y =
                    // numY + numH/2; at scale -1, y = numY + numH.
                    DmgNum.y = numY + (1 - scale) * numH / 2;
                })
                .ToRoutine()
            );
        }

        /// <summary>
        /// As an iterator, the flag is set only when the routine is first advanced, not when the
        /// method is called.
        /// </summary>
        protected IEnumerator SetVisibleFlag(bool value)
        {
            _isShow = value;
            yield return null;
        }

        public bool HasLabel
        {
            get{ return _label != null; }
        }

        public bool IsLabelShow{ get; protected set; }

        protected DisplayObject _label;

        public override IEnumerator Show()
        {
            // Lazy defers the _isShow check to run time, so a second Show queued before the first
            // one runs does nothing.
            return Routine2.Lazy(() => {
                if (!_isShow)
                {
                    return Routine2.Parallel(
                        Routine2.Func(Reset),
                        SetVisibleFlag(true),
                        Show_Label(),
                        BasicAnimation.ZoomUp(DmgNum, 0.0f, 1.0f, 1.2f, 0.3f, 0.4f)
                    );
                }
                else
                {
                    return Routine2.Empty();
                }
            });
        }

        /// <summary>
        /// Shared by Show_Label and HideLabel so each can stop the other's running animation.
        /// </summary>
        private Routine2 labelTween = null;

        protected IEnumerator SetLabelVisibleFlag(bool value)
        {
            IsLabelShow = value;
            yield return null;
        }

        public IEnumerator Show_Label()
        {
            return Routine2.Lazy(() => {
                if (!HasLabel)
                {
                    return Routine2.Empty();
                }

                if (IsLabelShow)
                {
                    return Routine2.Empty();
                }

                // もし、Hide_Labelが動いていたら、止める
                if (labelTween != null)
                {
                    // Stops a fade in progress so it cannot keep lowering alpha while the label
                    // zooms back in.
                    labelTween.Stop();
                }

                labelTween = Routine2.Parallel(
                    SetLabelVisibleFlag(true),
                    Routine2.Func( () => { 
                        _label.alpha = 1;
                        // Alpha is restored because HideLabel may have left it partly or fully
                        // faded.
                        _label.scaleY = _label.scaleX = 0;
                    }),
                    BasicAnimation.ZoomUp(_label, 0.0f, 1.0f, 1.2f, 0.3f, 0.4f)
                );

                return labelTween;
            });
        }

        /// <summary>
        /// Fades the whole display and clears both flags; the display stays in the display list.
        /// </summary>
        public override IEnumerator Hide()
        {
            return Routine2.Parallel(
                Tween.Create(1.0f, 0.0f, 0.4f, 0.0f, Easing.easeInOutExpo).
                OnUpdate( (v) => { this.alpha = v; }).
                ToRoutine(),
                SetVisibleFlag(false),
                SetLabelVisibleFlag(false)
            );
        }

        public IEnumerator HideLabel()
        {
            return Routine2.Lazy(() => {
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

                // Starting from the current alpha lets a fade that interrupted a zoom continue
                // without a jump.
                labelTween =  Tween.Create(_label.alpha, 0.0f, 0.4f, 0.0f, Easing.easeInOutExpo).
                    OnStart( () => IsLabelShow = false).
                    OnUpdate( (v) => { _label.alpha = v; }).
                    ToRoutine(); 
                
                return labelTween;
            });
        }

        /// <summary>
        /// Restores full opacity and zeroes the number and label scales, ready for the next
        /// zoom-up.
        /// </summary>
        public void Reset()
        {
            this.alpha = 1;
            if (DmgNum != null)     DmgNum.scaleY = DmgNum.scaleX = 0;
            if (HasLabel)           _label.scaleY = _label.scaleX = 0;
        }

        /// <summary>
        /// Full teardown: after the cache is nulled, only Sleep leaves the object ready for another
        /// Initialize.
        /// </summary>
        public override void Destroy()
        {
            RemoveLabel();

            Object.Destroy(Sync);
            if (_styleCache != null)
            {
                _styleCache.ToList().ForEach(kvp => kvp.Value.Destroy());
                _styleCache = null;
            }
            if (Expressions != null)
            {
                Expressions.Values.ToList().ForEach(exp => exp.Destroy());
                Expressions.Clear();
            }

            // HPBar同期から退避
            if (_toPlayerHpBarDisps.Contains(this))     _toPlayerHpBarDisps.Remove(this);
            // Leaving the sync lists lets any pending last-display coroutine see the lists drain.
            if (_toEnemyHpBarDisps.Contains(this))      _toEnemyHpBarDisps.Remove(this);

            base.Destroy();
        }

        /// <summary>
        /// Unlike Destroy, Sleep keeps the number cache and Sync, so the object can be initialised
        /// again and reuse the cache; Initialize with a cell replaces Sync.
        /// </summary>
        public virtual void Sleep()
        {
            // Removes the label and expressions and leaves the sync lists, but keeps the number
            // cache and Sync.
            RemoveLabel();
            if (Expressions != null)
            {
                Expressions.Values.ToList().ForEach(exp => exp.Destroy());
                Expressions.Clear();
            }
            // HPBar同期から退避
            if (_toPlayerHpBarDisps.Contains(this))     _toPlayerHpBarDisps.Remove(this);
            if (_toEnemyHpBarDisps.Contains(this))      _toEnemyHpBarDisps.Remove(this);

            // Stageから削除
            this.RemoveFromDisplayList();

            // Zeroes the scales so a later Show starts its zoom from nothing.
            Reset();
        }

        /// <summary>
        /// Any earlier label is removed first; the new label is stored as a DisplayObjectContainer.
        /// </summary>
        public virtual void AddLabel(IDisplay label,string labelName)
        {
            RemoveLabel();
            _label = label as DisplayObjectContainer;
            _label.name = labelName;
            // Starts at zero scale, so the label stays invisible until Show_Label zooms it.
            _label.scaleY = _label.scaleX = 0;
            _container.addChild(_label);
        }

        /// <summary>
        /// Is also safe with no label; HasLabel is false afterwards.
        /// </summary>
        public void RemoveLabel()
        {
            if (labelTween != null)
            {
                labelTween.Stop();
            }

            UniSWFUtils.RemoveFromDisplayList(_label);

            // Only SkillNameDisplay labels are destroyed; any other label is just detached from
            // the display list.
            var skillName = _label as SkillNameDisplay;
            if (skillName != null)
            {
                skillName.Destroy();
            }

            _label = null;
        }

        /// <summary>
        /// 効果に状況バフが掛かっているか
        /// </summary>
        /// <returns><c>true</c>, if an expression has a bonus/penalty display, <c>false</c> othewise.</returns>
        public bool HasExpression(ExpressionType exprType)
        {
            // ANY matches when at least one expression exists; any other type must be present as a
            // key.
            return (exprType == ExpressionType.ANY) ? (Expressions.Count > 0) : (Expressions.ContainsKey(exprType));
        }

        /// <summary>
        /// 状況バフ文字を返す
        /// </summary>
        public IExpression GetExpression(ExpressionType exprType)
        {
            // Can return null, because AddExpression refuses to add when the base value is zero.
            if (Expressions.ContainsKey(exprType))
            {
                var result = Expressions[exprType] as IExpression;
                return result;
            }
            else
            {
                // なけりゃ新しく
                return AddExpression(exprType);
            }
        }

        /// <summary>
        /// 特定の状況バフ表示を生成する
        /// </summary>
        public virtual IExpression AddExpression(ExpressionType exprType)
        {
            // The comparison goes through IsEqualsFloat rather than exact equality.
            if (ReversidUtils.IsEqualsFloat(_value_base, 0))
            {
                return null;
            }

            // Only BONUS gets the plus style; every other type, PENALTY included, gets the minus
            // style.
            NumberStyle style = (exprType == ExpressionType.BONUS) ? NumberStyle.EF_STATE_PLUS : NumberStyle.EF_STATE_MINUS;
            var expr = new ExpressionDisplay(style, ExpressionDispSize, _value_base);
            // On a duplicate the new display is dropped, the error is logged, and the existing
            // entry is returned.
            if (Expressions.ContainsKey(exprType))
            {
                Debug.LogError(string.Format("なぜか{0}が既にある", exprType));
                return Expressions[exprType];
            }
            else
            {
                Expressions.Add(exprType, expr);

                {
                    int num = 0;
                    int size = Expressions.Keys.Count;

                    // Rebuilds the row from scratch in the dictionary's enumeration order, so the
                    // alignments match the current count.
                    expressionContainer.removeAllChildren();
                    Expressions.Values.Cast<ExpressionDisplay>().ToList().ForEach(expr2 =>
                    {
                        // One expression is centred. With two, the first is right-aligned and the
                        // second left-aligned, so they sit side by side. With three or more, the
                        // alignment is left as it was.
                        if (size == 1)
                        {
                            expr2.NumDisp.Align = Align.CENTER;
                        }
                        else if (size == 2)
                        {
                            if (num == 0)
                            {
                                expr2.NumDisp.Align = Align.RIGHT;
                            }
                            else if (num == 1)
                            {
                                expr2.NumDisp.Align = Align.LEFT;
                            }
                        }

                        expr2.NumDisp.Arrange();

                        expressionContainer.addChild(expr2);
                        num ++;
                    });
                }

                return expr;
            }
        }

        /// <summary>
        /// IsGone is set at call time, so any later call returns an empty routine even before the
        /// first flight starts.
        /// </summary>
        public IEnumerator GoToHPBar(float delay = 0.0f, int count = 0)
        {
            // 既に行っているダメージ表示はしまい
            if (IsGone)
            {
                return Routine2.Empty();
            }
            else
            {
                IsGone = true;
                // Runs setup, label fade and flight together. After the flight, Damaged gets the
                // final value if a BONUS or PENALTY expression exists, otherwise the base value,
                // together with the protection factor, the damage type and the count.
                return Routine2.Lazy(() => Routine2.Parallel(
                    Routine2.Func(() => {
                        // Floating stops and alpha returns to 1 in case Hide had faded the
                        // display.
                        _dest.ResetTotalDispTimer();
                        StopFloating();
                        this.alpha = 1;
                    }),
                    HideLabel(),
                    Routine2.Serial(
                        Tween.Create(0.0f, 1.0f, 0.45f, delay, Easing.easeInBack).
                        OnStart(()=> { 
                            // Removing Sync stops the display following its cell, and the flight
                            // then starts from the current position.
                            Object.Destroy(Sync); 
                            _begin = new Vector2( x, y );
                            // A protection of exactly 1.0 means no protection was added, so the
                            // normal destination is used. Otherwise the display is registered as
                            // in progress and flies to the protection point.
                            if (_protection == 1.0f)
                            {
                                destLoc = _dest.DamageDisplayDestination;
                            }
                            else
                            {
                                _dest.RegisterProgressDmgDisp(this);
                                destLoc = _dest.ProtectionDestination;
                            }
                        }).
                        OnUpdate( (v) => { 
                            _GotoLocation(v, _begin);
                        }).
                        ToRoutine(),
                        Routine2.Lazy(() => _dest.Damaged(this, 
                            (HasExpression(ExpressionType.BONUS) || HasExpression(ExpressionType.PENALTY)) 
                            ? Mathf.RoundToInt(_value_final) 
                            : Mathf.RoundToInt(_value_base),
                            _protection,
                            Type,
                            count
                        )),
                        Routine2.Func( () => {
                            // Runs after Damaged; the display is then destroyed through
                            // ReachedHPBar.
                            _dest.RemoveProgressDmgDisp(this);
                            ReachedHPBar();
                        })
                    )
                )).EndTime(0.5f);
            }
        }

        // ダメージ報告が表示部に到着した
        // 必要に応じて、オーバーライドして長くする
        protected virtual void ReachedHPBar()
        {
            // Destroy must come first, because it removes this display from the sync lists that
            // the callback coroutine waits on.
            Destroy();
            DoCallbackOnLastDmgDispDestroied();
        }

        protected void DoCallbackOnLastDmgDispDestroied()
        {
            // Only the last registered display starts the wait, and only when it still has a
            // destination bar.
            if (IsLastDisplay)
            {
                if (_dest == null)
                {
					return;
                }
                UnityUtils.StartCoroutine(CallbackOnLastDmgDispDestroied(_dest.Type, this));
            }
        }

        /// <summary>
        /// The base value is what the number shows and what is normally sent; the final value is
        /// the base times the expression multipliers, and the two are equal until Calc runs.
        /// </summary>
        protected float _value_base;
        protected float _value_final;

        protected HpBar _dest;

        Vector2 _begin = Vector2.zero;
        Vector2 destLoc;

        /// <summary>
        /// A product of AddProtection factors, reset to 1 by Initialize.
        /// </summary>
        private float _protection;

        private void _GotoLocation(float v, Vector2 begin)
        {
            // v runs 0 to 1: at 0.5 the display is halfway along and at half of fluidScale, and it
            // shrinks to zero at the bar.
            var pos = Vector2.Lerp(begin, destLoc, v);
            x = pos.x;
            y = pos.y;

            var curScale = 1 - v;
            scaleX = curScale * UniSWFUtils.fluidScale;
            scaleY = curScale * UniSWFUtils.fluidScale;
        }

        /// <summary>
        /// スキルレベルから、攻撃力表示ウィジット(SWF)を生成
        /// </summary>
        private NumberDisplay CreateBasicATK(NumberStyle style, float value)
        {
            // Every number uses the primary size and shows the rounded value, for example 12.6 →
            // 13.
            var icon = NumberDisplay.Create(style, Align.CENTER, 0.9f);
            icon.Size = PrimaryDispSize;
            icon.Num = Mathf.RoundToInt(value);
            icon.name = "ATK";

            return icon;
        }

        private Dictionary<ExpressionType, ExpressionDisplay> Expressions;

        protected bool _isShow;

        /// <summary>
        /// Builds a tween of the number's LetterSpace from 0 to 1 over 0.4 s.
        /// </summary>
        protected virtual Routine2 Letter( NumberDisplay nDisp )
        {
            return Tween.Create( 0.0f, 1.0f, 0.4f, 0.0f, Easing.easeInQuad ).
                OnUpdate( (v) => { nDisp.LetterSpace = v; }).
                ToRoutine();
        }

        public bool IsCalcurating{ get; private set; }

        public virtual IEnumerator Calc()
        {
            return Routine2.Lazy(() => {
                if (IsCalcurating)
                {
                    return Routine2.Empty();
                }

                // The guard also keeps CalcValue off an empty sequence, which Aggregate could not
                // fold.
                if (Expressions.Keys.Count == 0)
                {
                    return Routine2.Empty();
                }

                // A zero-value display has no number widget to animate.
                if (_value_base == 0.0f)
                {
                    return Routine2.Empty();
                }

                _value_final = CalcValue();
                // CalcValue already returns an int, so this skips the animation when the shown
                // number would not change.
                if (DmgNum.Num == (int)_value_final)
                {
                    return Routine2.Empty();
                }

                // The base becomes the new value, so any damage sent afterwards uses the
                // multiplied number.
                float prevValue = _value_base;
                _value_base = _value_final;

                return Routine2.Serial(
                    // 計算し終わるまでダメージ表示はストップ
                    Routine2.Func(() => { IsCalcurating = true;} ),
                    
                    // 全てのTweenが終了するまでは待機
                    Routine2.Parallel(
                        BasicAnimation.ZoomUp(DmgNum, 1.0f, 1.0f, 1.7f, 0.3f, 0.4f),
                        DmgNum.CountUp(Mathf.RoundToInt(prevValue), Mathf.RoundToInt(_value_final), 0.2f, 0.3f),
                        Routine2.Parallel( (from expr in Expressions.Values.Cast<ICalculatable>() select expr.Calc()).ToArray() )
                    ),

                    // 計算が終わったのでダメージ表示はOKです (ただし、複数ターン表示だとOKじゃない)
                    Routine2.Func(() => { IsCalcurating = false;} )
                );
            });
        }

        private int CalcValue()
        {
            float value = _value_base;
            // Multiplies all expression values: base 100 with values 1.2 and 0.5 gives 100 × 0.6 =
            // 60.
            float total = Expressions.Values.Select(expr => expr.Value).Aggregate((a,b) => a * b);
            return Mathf.RoundToInt(value *  total);
        }

        /// <summary>
        /// ダメージを食らう時の防禦値を掛ける
        /// </summary>
        public void AddProtection(float protection)
        {
            // Factors compound: 0.5 and then 0.8 leave 0.4, which sends GoToHPBar to the
            // protection destination.
            _protection *= protection;
        }
    }
}
