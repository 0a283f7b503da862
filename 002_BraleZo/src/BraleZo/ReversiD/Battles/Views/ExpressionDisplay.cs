/*
 * Shows a running multiplier as "x" followed by a number, builds it up step by step, and then
 * applies it to a stored base amount. Increment and Multiple each return a lazy routine that
 * changes one term, plays a sound, and starts a pop-in scale animation. Calc multiplies the base
 * by Value, rounds the result, keeps it as the new base, and then fades the number out. The terms
 * reset to their start values as part of that fade. Only one animation is kept in anim at a time,
 * and each new one stops the one before it.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;

namespace BraleZo.ReversiD.Battles.Views {
	public class ExpressionDisplay : Display, ICalculatable, IExpression {
		#region fields

		/// <summary>
		/// 演算表現を行う際、適用するコマの個数の掛け算値
		/// </summary>
		private float mult_value;
		/// <summary>
		/// 演算表現を行う際、適用する加算値
		/// </summary>
		private float increment_value;

		/// <summary>
		/// The text is set in UpdateDisplay, and its Size drives the vertical offsets and the drift
		/// distance.
		/// </summary>
		internal readonly BitmapFontDisplay NumDisp;

		/// <summary>
		/// Wraps NumDisp so that fades, scales and drift act on the number only, while ZoomUp in
		/// Calc scales this display itself.
		/// </summary>
		private readonly DisplayObjectContainer numDispContainer;
		/// <summary>
		/// Calc overwrites this with each rounded result, so later Calc calls build on the earlier
		/// ones.
		/// </summary>
		private float _base;


		/// <summary>現在再生中のアニメーション</summary>
		private Routine2 anim;
		/// <summary>更新回数</summary>
		private int updateinvokeCount;
		#endregion

		#region constructor

		public ExpressionDisplay( NumberStyle style, int size, float value_primary, Align align )
			: base( null ) {
			this._base = value_primary;
			this.numDispContainer = new DisplayObjectContainer();
			this.addChild( this.numDispContainer );

			this.NumDisp = BitmapFontDisplay.Create( style, align, .9f );
			this.NumDisp.name = "Expression";
			this.NumDisp.Size = size;
			// Centres the glyphs on the container's origin, so a size of 40 gives a y of -20.
			this.NumDisp.y = -size * 0.5f;
			this.numDispContainer.addChild( this.NumDisp );

			this.ResetNum();
			this.ResetDisp();
			// Stays hidden until a routine runs, and UpdateDisplay forces it visible when its
			// first step runs.
			this.visible = false;
		}
		#endregion

		/// <summary>演算値</summary>
		public float Value { get { return this.mult_value * ( this.increment_value != 0f ? this.increment_value : 1f ); } }
		/// <summary>演算最終値</summary>
		public int _value_final { get; private set; }

		private void ResetNum() {
			this.mult_value = 1f;
			this.increment_value = 0f;
		}
		private void ResetDisp() {
			// Puts the container back where it started after Calc's drift; for example, a size of
			// 40 gives a y of 12.
			this.numDispContainer.y = this.NumDisp.Size * 0.5f - 8;
			this.numDispContainer.alpha = 1f;
		}
		/// <summary>アニメーション停止、更新</summary>
		private void StopAnim() {
			if ( this.anim != null ) { this.anim.Stop(); }
			this.anim = null;
		}

		#region IExpression Members

		/// <summary>
		/// 加算アニメーション
		/// </summary>
		/// <param name="initialVisible">表示状態の初期値</param>
		/// <returns>再生するアニメーションロルーチン</returns>
		public IEnumerator Increment( bool initialVisible = true ) {
			return Routine2.Lazy( () => {
				// This count is never reset here, so each step across the display's lifetime picks
				// its sound by a higher count.
				this.updateinvokeCount++;
				this.ResetDisp();
				AudioManager.PlayAudioEvent( SE.GetPieceCountSE( this.updateinvokeCount ) );
				this.visible = initialVisible;
				// The first call raises the term from 0 to 1. A term of 0 counts as 1 in Value, so
				// multiplying alone still reads as mult_value.
				this.increment_value += 1;
				return this.UpdateDisplay( true );
			} );
		}
		/// <summary>
		/// 乗算アニメーション
		/// </summary>
		/// <param name="dest">乗算値</param>
		/// <param name="initialVisible">表示状態の初期値</param>
		/// <returns>再生するアニメーションロルーチン</returns>
		public IEnumerator Multiple( float dest = 1f, bool initialVisible = true ) {
			return Routine2.Lazy( () => {
				this.updateinvokeCount++;
				this.ResetDisp();
				AudioManager.PlayAudioEvent( SE.GetPieceCountSE( this.updateinvokeCount ) );
				this.visible = initialVisible;
				// For example, a factor of 1 and a dest of 1.5 gives 1.5, and with an increment of
				// 2 Value becomes 3.
				this.mult_value *= dest;
				return this.UpdateDisplay( false );
			} );
		}
		private IEnumerator UpdateDisplay( bool isInt ) {
			// Integer mode rounds the number. Decimal mode shows 0 as "0.00", any other value
			// below 0.01 as "0.01", and anything else with two decimals, such as "1.50".
			string finalValueStr = isInt ? UnityEngine.Mathf.RoundToInt( this.Value ).ToString()
				 : this.Value == 0f ? "0.00" : ( this.Value < 0.01f ? "0.01" : this.Value.ToString( "F2" ) );
			// Stops the earlier animation so that it can't keep writing the container's scale
			// while this one runs.
			this.StopAnim();
			this.anim = Routine2.Parallel(
				Routine2.Func( () => {	// スケール、表示状態の初期化
					this.visible = true;
					this.numDispContainer.scaleY = this.numDispContainer.scaleX = 1f;
					this.alpha = this.scaleY = this.scaleX = 1f;
					this.NumDisp.String = "x" + finalValueStr;
					// Starts at 1.5 to match the tween's first value, since v = 1 gives s = 1.5.
					this.numDispContainer.scaleY = this.numDispContainer.scaleX = 1.5f;
					this.numDispContainer.alpha = 1f;
				} ),
				Tween.Create(1f, 0f, 0.3f, 0f, Easing.easeOutBack).OnUpdate((v) => {	// 数表示のスケール変化
					// As v goes from 1 to 0, s goes from 1.5 down to 1.
					var s = v * .5f + 1f;
					this.numDispContainer.scaleY = this.numDispContainer.scaleX = s;
				} ).OnComplete( () => this.numDispContainer.scaleY = this.numDispContainer.scaleX = 1f) .ToRoutine()
				);
			return this.anim;
		}
		public bool IsCalcurating { get; private set; }
		public IEnumerator Calc() {
			// While the fade from an earlier Calc is running, nothing is computed and an empty
			// routine is returned.
			if ( this.IsCalcurating )  return Routine2.Empty();
			// A zero base leaves everything unchanged, and the terms are not reset.
			if ( this._base.IsEqualsFloat( 0f ) ) return Routine2.Empty();

			// For example, a base of 10 and a Value of 1.5 give 15, which becomes the next base.
			this._value_final = UnityEngine.Mathf.RoundToInt( this._base * this.Value );
			this._base = this._value_final;
			// Read before the reset step, so the sound reflects the value that was just applied.
			bool isIncrease = this.Value >= 1f;
			this.StopAnim();
			this.anim = Routine2.Parallel(
				Tween.Create( 0f, 1f, 0.2f, 0.2f, Easing.easeInBack ).OnStart( () => {
					this.IsCalcurating = true;
					AudioManager.PlayAudioEvent( isIncrease ? "sfx_btl014" : "sfx_btl036" );
				} ).OnUpdate( (v) => {
					this.numDispContainer.alpha = 1f - v;
					// The scale follows the alpha at 70%, so it shrinks from 0.7 toward 0 as the
					// number fades.
					this.numDispContainer.scaleY = this.numDispContainer.scaleX = this.numDispContainer.alpha * .7f;
					// Moves up by 5% of the font size on every tween update.
					this.numDispContainer.y -= this.NumDisp.Size * .05f;
				} ).OnComplete( () => this.IsCalcurating = false ).ToRoutine(),
				BasicAnimation.ZoomUp( this, 1f, 1f, 1.2f, 0.3f, 0.4f ),
				Routine2.Func( this.ResetNum )
			);
			return this.anim;
		}
		#endregion
	}
}
