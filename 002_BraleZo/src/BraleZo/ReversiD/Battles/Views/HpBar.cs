/*
 * Runs a battle HP gauge built from a linked SWF movie clip. The private constructor looks up the
 * bar, diff, exp, number and protection children once. Initialize must run before any damage call,
 * because it sets the HP values and creates the two TotalDMGDisplay counters and the progress
 * list. Damaged, RecoverHP and the drain, sacrifice and curse effects first assign Current, whose
 * setter records Previous and recolours the bar, and then run UpdateBar, which tweens the diff and
 * flex scales toward the new ratio and redraws the numbers. Protection is held as two flag sets,
 * one temporary and one from kept skills, and their union picks the shield frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
	public class HpBar : DisplayObjectContainer
	{
		/// <summary>
		/// Shared by every bar. Each ProtectionFX call post-increments it, so the first deflected
		/// number spins by 0.8 per update, the next by -0.8, and so on alternately.
		/// </summary>
		static int protextionFxCount = 0;

		protected readonly int HeadOffset = 1;

		/// <summary>
		/// Lifetimes handed to the particle manager by ShowHealFX and ShowPoisonFX.
		/// </summary>
		public static readonly float HPBAR_HEAL_LIFITIME   = 0.8f;
		public static readonly float HPBAR_POISON_LIFITIME = 1.6f;

		protected MovieClip        _flex;
		internal  MovieClip        flex_white;
		internal  MovieClip        flex_body;
		          MovieClip        diff;
		          MovieClip        exp;
		internal  MovieClip        asset;
		internal  MovieClip        protection;
		internal  MovieClip        protection_light;
		internal  MovieClip        counter;
		/// <summary>
		/// It is a mutable static, so a change applies to every bar's colour rule; the orange band
		/// sits between this ratio and 0.5.
		/// </summary>
		internal  static float     WARNING_THRESHOLD = 0.25f; // HPバーを赤くしはじめる比率 25%

		protected DisplayObjectContainer _numberContainer;
		/// <summary>
		/// Unscaled width of the bg child, read once in the constructor; Layout and GetWidth both
		/// derive from it.
		/// </summary>
		private int wholeWidth;

		private DisplayObject slash;
		private Routine2 twn;
		private TotalDMGDisplay totalDmgDisp_red;
		private TotalDMGDisplay totalDmgDisp_green;
		/// <summary>
		/// Target total after every ExpandTotalHP call so far. A new expansion starts from it
		/// rather than from Total, so a call made while the previous tween is still running still
		/// ends at the summed value: 1000 plus 200 and then plus 300 ends at 1500.
		/// </summary>
		private int lastUpdateTotalHp;
		private Routine2 exphpTween;

		public static readonly float BAR_CHANGE_DURATION = 0.4f;

		/// <summary>
		/// Damage displays still in flight; only its count is read, by ProtectionDestination. It is
		/// null until Initialize creates it.
		/// </summary>
		List<DisplayObject> _progressDmgDisp = null;
		/// <summary>
		/// Base point for Translate; set by SetPosition.
		/// </summary>
		private Vector2 InitPosition;

		public HpBar Opposite { get; set; }

		public PlayerType Type { get; private set; }

		/// <summary>
		/// The constructor is private, so this factory is how a bar is obtained; it builds the clip
		/// from the BATTLE_HP_BAR linkage.
		/// </summary>
		public static HpBar Create()
		{
			MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_HP_BAR,"hpbar");
			HpBar hpbar = new HpBar(mc);
			return hpbar;
		}

		public override string ToString()
		{
			// Uses the parent's name, or an empty string while the bar is detached.
			return string.Format("HPBar[{0}]", parent != null ? parent.name : string.Empty);
		}

		/// <summary>
		/// Depends on the clip containing the named children looked up below. The protection state
		/// is reset here and again in Initialize, and the shield starts hidden.
		/// </summary>
		private HpBar(MovieClip asset)
		{
			this.asset = asset;
			this.asset.name = "hpbar_asset";
			this.addChild(this.asset);

			this.wholeWidth = (int)(this.asset.getChildByName("bg").width);
			this.diff = this.asset.getChildByName<MovieClip>("diff");
			this.diff.gotoAndStop(HPBarColor.PINK.ToString().ToLower());

			//DISPLAY BAR
			this._flex = this.asset.getChildByName<MovieClip>("flex");
			this.flex_white = this._flex.getChildByName<MovieClip>("highlight");
			this.flex_white.visible = false;
			this.flex_white.blendMode = BlendMode.ADD;
			this.flex_body  = this._flex.getChildByName<MovieClip>("bar");
			this.flex_body.gotoAndStop(HPBarColor.YELLOW.ToString().ToLower());
			this.exp = this.asset.getChildByName<MovieClip>("exp");
			// A zero width keeps the expansion segment invisible until Initialize sets its scale.
			this.exp.width = 0;

			this._numberContainer = new DisplayObjectContainer();
			this._numberContainer.name = "numberContainer";
			this._numberContainer.y -= 5; //DEMO表示全貌だと下すぎるので 5px 上に上げておく
			this.asset.addChild(this._numberContainer);
			// The slash comes from the clip, but CreateHPNumberDisplay moves it into
			// _numberContainer on every redraw.
			this.slash = this.asset.getChildByName("slash");

			this.protection = this.asset.getChildByName<MovieClip>("protection");
			this.protection.gotoAndStop(1);
			this.protection_light = this.protection.getChildByName<MovieClip>("protection_light");
			this.counter = this.protection.getChildByName<MovieClip>("counter");
			
			currentType = ProtectionType.UNKNOWN;
			keepProtectionType = ProtectionType.UNKNOWN;
			keepProtectionSkills = new List<ISkill>();
			this.HideProtectionEffect ();
		}

		/// <summary>
		/// Total must be assigned before Current, because the Current setter clamps to Total and
		/// colours against it. Previous is then overwritten so the first UpdateBar sees no earlier
		/// change. Example: current 300, total 1200, original 1000 gives Per 0.25, which is red,
		/// and an exp scale of 200/1200 ≈ 0.167.
		/// </summary>
		public void Initialize(int current, int total, int original, PlayerType type)
		{
			this.Total = total;
			this.lastUpdateTotalHp = total;
			this.originalTotal = original;
			this.Current = current;
			this.Previous = current;
			this.Type = type;
			this.CreateHPNumberDisplay(current);
			
			this.diff.scaleX = this.Per;
			this._flex.scaleX = this.Per;
			this.exp.scaleX = (float)(this.Total - this.originalTotal) / (float)this.Total;

			if (this.totalDmgDisp_red != null) {
				this.totalDmgDisp_red.Destroy ();
			}
			// Old counters are destroyed before being replaced. The side is PLAYER when the parent
			// is a PlayerUI and BOSS otherwise, so this call should come after the bar is added to
			// its parent.
			this.totalDmgDisp_red = new TotalDMGDisplay (0, NumberStyle.RED126, 100, (this.parent is PlayerUI) ? PlayerType.PLAYER : PlayerType.BOSS);
			
			if (this.totalDmgDisp_green != null) {
				this.totalDmgDisp_green.Destroy ();
			}
			this.totalDmgDisp_green = new TotalDMGDisplay (0, NumberStyle.GREEN126, 100, (this.parent is PlayerUI) ? PlayerType.PLAYER : PlayerType.BOSS);
			
			// Recreating the list drops every display registered before re-initialisation.
			this._progressDmgDisp = new List<DisplayObject>();

			currentType = ProtectionType.UNKNOWN;
			keepProtectionType = ProtectionType.UNKNOWN;
			keepProtectionSkills = new List<ISkill>();
			this.HideProtectionEffect ();
		}

		/// <summary>
		/// Only the two total-damage counters are released; nulling them makes a second call do
		/// nothing more.
		/// </summary>
		public void Destroy()
		{
			if (this.totalDmgDisp_red != null) {
				this.totalDmgDisp_red.Destroy ();
			}
			this.totalDmgDisp_red = null;
			if (this.totalDmgDisp_green != null) {
				this.totalDmgDisp_green.Destroy ();
			}
			this.totalDmgDisp_green = null;
		}

		public void ResetTotalDispTimer()
		{
			if (this.totalDmgDisp_red != null) {
				this.totalDmgDisp_red.ResetAndStartHideTimer ();
			}
			if (this.totalDmgDisp_green != null) {
				this.totalDmgDisp_green.ResetAndStartHideTimer ();
			}
		}

		/// <summary>
		/// ボスお勝手によって、自身の位置が動くことがあるので、DMG表示のSyncを取らないといけない。。。
		/// </summary>
		public void SyncTotalDmgDispPos()
		{
			if (this.totalDmgDisp_red != null) {
				this.totalDmgDisp_red.SetLocation (this);
			}
			if (this.totalDmgDisp_green != null) {
				this.totalDmgDisp_green.SetLocation (this);
			}
		}

		private void Layout()
		{
			// Right-aligns the numbers with a 10 px margin inside the unscaled bar: a 600 px bar
			// with numbers 180 px wide puts them at x 410.
			this._numberContainer.x = this.wholeWidth - this._numberContainer.width - 10;
		}

		/// <summary> スケール適用後の時のHP管の長さ </summary>
		public int GetWidth()
		{
			return Mathf.RoundToInt(this.wholeWidth * this.asset.scaleX);
		}

		/// <summary> 位置 </summary>
		public void SetPosition(float initX, float initY)
		{
			this.x = initX;
			this.y = initY;
			// Translate offsets from this stored point, not from the current position, so repeated
			// calls don't add up.
			this.InitPosition = new Vector2(initX, initY);
		}
		public void Translate(float dx, float dy)
		{
			this.x = this.InitPosition.x + dx;
			this.y = this.InitPosition.y + dy;
		}

		// THE HP VALUES
		private int originalTotal;
		public int Total { get; private set; }
		/// <summary>
		/// True whenever Total differs from its original value; this switches the number styling
		/// and the slash layout.
		/// </summary>
		private bool IsExpandTotal { get { return this.originalTotal != this.Total; } }
		int current;
		public int Current {
			get { return this.current; }
			// Previous takes the old value on every assignment, including the compound
			// subtractions in Damaged, so UpdateBar's Previous-to-Current interpolation covers
			// only the latest change. With Total 1000, values of 250 or less turn the bar red, 251
			// to 500 orange, and anything above yellow.
			private set {
				this.Previous = this.current;
				this.current = Mathf.Clamp( value, 0, this.Total );

				if( this.current <= this.Total * WARNING_THRESHOLD ) {
					this.flex_body.gotoAndStop(HPBarColor.RED.ToString().ToLower());
				} else if( this.current <= this.Total * 0.5f ) {
					this.flex_body.gotoAndStop(HPBarColor.ORANGE.ToString().ToLower());
				} else {
					this.flex_body.gotoAndStop(HPBarColor.YELLOW.ToString().ToLower());
				}
			}
		}
		private int Previous;
		public bool IsFullHP { get { return this.Current == this.Total; } }
		/// <summary>
		/// The scale both bar clips are tweened to; since Current is clamped to Total, it stays
		/// within 0 to 1.
		/// </summary>
		public float Per { get { return Mathf.Clamp01( (float)this.current / (float)this.Total ); } }

		/// <summary>
		/// Stops any running expansion, then tweens Total from the accumulated target to that
		/// target plus increase. Each step rescales diff and flex, because the same Current is now
		/// a smaller share, and grows exp. Example: 1000 of 1000 with original 1000 and increase
		/// 500 gives, halfway through, Total 1250, Per 0.8 and exp 0.2. The bar colour isn't
		/// re-evaluated here, since only Total changes.
		/// </summary>
		public IEnumerator ExpandTotalHP(int increase)
		{
			if (exphpTween != null)
				exphpTween.Stop ();
			exphpTween = null;
			
			int total_begin = this.lastUpdateTotalHp;
			this.lastUpdateTotalHp += increase;
			System.Action<float> ff = (float value) => {
					this.Total = Mathf.RoundToInt (total_begin + increase * value);
					this.diff.scaleX = this.Per;
					this._flex.scaleX = this.Per;
					this.exp.scaleX = (float)(this.Total - this.originalTotal) / (float)this.Total;
				};
			exphpTween = Tween.Create(0f, 1f, 1.0f, 0f, Easing.linear)
				.OnUpdate((float v)=>{
					ff (v);
					this.CreateHPNumberDisplay (this.Current, this.Total);
				})
				.OnComplete(()=>{ ff (1f); }).ToRoutine();
			
			return exphpTween;
		}

		/// <summary>
		/// Stopping twn keeps a running UpdateBar tween from later pulling the scales back; a
		/// running ExpandTotalHP tween is not stopped.
		/// </summary>
		public void Update_WithoutAnim(int curr)
		{
			this.Current = curr;
			float per = this.Per;
			this.diff.scaleX = per;
			this._flex.scaleX = per;
			this.CreateHPNumberDisplay(this.Current);
			if( this.twn != null ) { this.twn.Stop(); }
		}

		// HP バーの数値表示
		private void CreateHPNumberDisplay(int cur)
		{
			this.CreateHPNumberDisplay (cur, this.Total);
		}

		/// <summary>
		/// Rebuilds the text from scratch on each call: current, slash and total are laid out left
		/// to right, then right-aligned by Layout. An expanded total uses GRAY20 at size 50, with
		/// the slash scaled 1.36 at y 47 and the total at y -3. Otherwise it uses WHITE at size 36,
		/// with the slash at y 41 and the total at y 8.
		/// </summary>
		private void CreateHPNumberDisplay(int cur, int total)
		{
			this._numberContainer.removeAllChildren ();
			this._numberContainer.addChild (this.slash);

			NumberStyle s = this.IsExpandTotal ? NumberStyle.GRAY20 : NumberStyle.WHITE;
			int ssize = this.IsExpandTotal ? 50 : 36;

			var cdisp = this._CreateHPNumberDisplay(cur, "cur", NumberStyle.WHITE84I, 50);
			var ddisp = this._CreateHPNumberDisplay(total, "total", s, ssize);

			this.slash.scaleY = this.slash.scaleX = this.IsExpandTotal ? 1.36f : 1f;
			this.slash.y = this.IsExpandTotal ? 47 : 41;
			this.slash.x = cdisp.x + cdisp.width;

			cdisp.y = -3;
			ddisp.x = this.slash.x + this.slash.width;
			ddisp.y = this.IsExpandTotal ? -3 : 8;
			this.Layout ();
		}

		/// <summary>
		/// Adds the display to the container before returning it, so the caller only has to
		/// position it.
		/// </summary>
		private BitmapFontDisplay _CreateHPNumberDisplay(int num, string nDispName, NumberStyle style, int size)
		{
			BitmapFontDisplay n = BitmapFontDisplay.Create (LinkageSWF.COMMON_NUMBER, style, Align.LEFT, 1f);
			n.name = nDispName;
			n.Size = size;
			n.Num = num;
			this._numberContainer.addChild (n);
			return n;
		}

		//受けたダメージを表示したいテキスト何かの表示場所
		public Vector2 DamageDisplayDestination
		{
			get
			{
				// 20 px left of the flex clip's right end, converted from asset space to global.
				// The flex width follows its scale, so the point tracks the current HP end.
				Vector2 v = new Vector2 (this._flex.width - 20, this._flex.y);
				return this.asset.localToGlobal(v);
			}
		}

		public Vector2 ProtectionDestination
		{
			get
			{
				//受けたダメージを表示したい場所
				Vector2 v = new Vector2( this._flex.width - 20, this._flex.y );

				// With more than one registered display, the point is spread out: at x 200 or
				// beyond it moves left 150 per extra display, otherwise right 300 per extra.
				// Example: x 350 with 3 displays gives 50; x 100 with 2 gives 400.
				int progress_cnt = this._progressDmgDisp.Count;
				if (progress_cnt > 1)
				{
					int sign = v.x >= 200 ? -1 : 1;
					int d = sign == 1 ? 300 : 150;
					v.x += (progress_cnt - 1) * d * sign;
				}
				return this.asset.localToGlobal(v);
			}
		}

		public void RegisterProgressDmgDisp(DisplayObject dmgDisp)
		{
			// Duplicates are ignored so the count reflects distinct displays.
			if (this._progressDmgDisp.Contains(dmgDisp))
				return ;
			this._progressDmgDisp.Add(dmgDisp);
		}

		public void RemoveProgressDmgDisp(DisplayObject dmgDisp)
		{
			if (this._progressDmgDisp.Contains(dmgDisp))
				this._progressDmgDisp.Remove(dmgDisp);
		}

		/// <summary>
		/// Heal and drain negate damage, so Current -= damage raises HP, and the diff clip turns
		/// green. Other types are scaled by pValue and clamped to 0..damage, and the reduced part
		/// goes to ProtectionFX, which also applies the remainder. Example: damage 1000 with pValue
		/// 0.3 gives finalDmg 300 and diffDmg 700. When nothing is reduced and finalDmg is 0, the
		/// bar is left alone. The default count of -1 plays no hit sound in DamageFX.
		/// </summary>
		public IEnumerator Damaged(int turnCount, DisplayObject dmgDisp, int damage, float pValue, SkillDamageType type, int count = -1)
		{
			Routine2 r = Routine2.Parallel();
			int finalDmg = 0;

			if( type == SkillDamageType.HEAL || type == SkillDamageType.DRAIN ) {
				damage *= -1;
				this.diff.gotoAndStop(HPBarColor.GREEN.ToString().ToLower());
				r.Add(Routine2.Parallel(
					Routine2.Func( () => this.Current -= damage ),
					this.DamageFX( turnCount, type, count, damage, false )
				));
			}
			else {
				this.diff.gotoAndStop(HPBarColor.PINK.ToString().ToLower());
				//ダメージ
				finalDmg = Mathf.Clamp(Mathf.RoundToInt(damage * pValue), 0, damage);
				int diffDmg = damage - finalDmg;

				if( diffDmg > 0 ) { // 暗闇で防御
					r.Add(this.ProtectionFX(turnCount, dmgDisp, diffDmg, type, count, finalDmg));
				}
				else if (finalDmg > 0) {
					r.Add(Routine2.Parallel(
						Routine2.Func(() => this.Current -= finalDmg),
						this.DamageFX(turnCount, type, count, finalDmg, false)
						));
				}
			}

			return Routine2.Parallel(
				r,
				BossAnim(finalDmg, type)
			);
		}

		IEnumerator BossAnim(int finalDmg, SkillDamageType type)
		{
			// Chooses the player or boss action by the parent's name, whereas Initialize tests the
			// parent's type. Hit types pass finalDmg as a share of Total (300 of 1200 gives 0.25).
			// Types not listed, and heals carrying a finalDmg of 0, still follow their own branch.
			bool isPlayekUI = this.parent.name == "playerUI";
			if (type == SkillDamageType.NO_SKILL || type == SkillDamageType.DMG) {
				return isPlayekUI ? PlayerAction.DO_DMG_Action ((float)finalDmg / this.Total) : BossAction.DO_DMG_Action ((float)finalDmg / this.Total);
			} else if (type == SkillDamageType.HEAL || type == SkillDamageType.DRAIN) {
				return isPlayekUI ? PlayerAction.DoExec (BattleUIAction.EFFECT_RECOVERY) : BossAction.DoExec (BattleUIAction.EFFECT_RECOVERY);
			} else if (type == SkillDamageType.POISON) {
				return isPlayekUI ? PlayerAction.DoExec (BattleUIAction.EFFECT_POISON) : BossAction.DoExec (BattleUIAction.EFFECT_POISON);
			} else {
				return Routine2.Empty ();
			}
		}

		/// <summary>
		/// Heal and drain run the bar and the heal particles together; poison launches its
		/// particles first and then the bar. Any other type picks a hit sound by count (0, 1, or
		/// more than 1), skipped when count is negative or when ProtectionFX already played its own
		/// sound.
		/// </summary>
		private IEnumerator DamageFX(int turnCount, SkillDamageType fxType, int count, int dmg, bool hasProtection)
		{
			if (fxType == SkillDamageType.HEAL || fxType == SkillDamageType.DRAIN) {
				return Routine2.Parallel(
					this.UpdateBar(turnCount, fxType, dmg, hasProtection),
					this.ShowHealFX()
				);
			}
			if (fxType == SkillDamageType.POISON) {
				return Routine2.Serial(
					this.ShowPoisonFX(),
					this.UpdateBar(turnCount, fxType, dmg, hasProtection)
				);
			}
			return Routine2.Parallel(
				!hasProtection ? Routine2.Func(() => {
					if (count == 0) {
						BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl007");
					} else if (count == 1) {
						BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl008");
					} else if (count > 1) {
						BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl009");
					}
				}) : Routine2.Empty(),
				this.UpdateBar(turnCount, fxType, dmg, hasProtection)
			);
		}

		/// <summary>
		/// A zero amount returns an empty routine, so no green counter or sound appears. Otherwise
		/// the amount goes through Damaged as HEAL, where pValue isn't used.
		/// </summary>
		public IEnumerator RecoverHP(int turnCount, int recoverHP)
		{
			// type
			//  HEAL,  // 回復
			//  DMG,   // 通常ダメージ
			//  SKILL, // スキル（攻撃）ダメージ
			//  DRAIN, // ドレイン
			//  POISON // 毒

			return recoverHP == 0 ? Routine2.Empty() : Damaged(turnCount, null, recoverHP, 0, SkillDamageType.HEAL);
		}
		
		/// <summary>
		/// The clips shrink over 2.5 s from the flex clip's starting scale to 0. OnComplete forces
		/// both scales and Current to 0, so the end state doesn't depend on rounding in the last
		/// update.
		/// </summary>
		public IEnumerator TransitionToZero()
		{
			var s = this._flex.scaleX;
			var cur = this.Current;
			return Tween.Create(1, 0, 2.5f, 0, Easing.easeInOutExpo).OnUpdate( (float v) => {
				v *= s;
				this.Current = Mathf.RoundToInt(cur * v);
				this.diff.scaleX = v;
				this._flex.scaleX = v;
				this.CreateHPNumberDisplay(this.Current);
			}).OnComplete( () => {
				this.diff.scaleX = this._flex.scaleX = 0;
				this.Current = 0;
				this.CreateHPNumberDisplay(this.Current);
			}).ToRoutine();
		}

		/// <summary>
		/// Built lazily, so Current, Previous and the clip scales are read when the routine runs,
		/// not when Damaged builds it.
		/// </summary>
		protected virtual IEnumerator UpdateBar(int turnCount, SkillDamageType fxType, int dmg, bool hasProtection)
		{
			return Routine2.Lazy(() =>
			{
				// Positive dmg feeds the red counter and negative dmg the green one; zero picks
				// neither, and the counter call then does nothing.
				TotalDMGDisplay totalDmgDisp = null;
				if (dmg > 0)
					totalDmgDisp = this.totalDmgDisp_red;
				else if (dmg < 0)
					totalDmgDisp = this.totalDmgDisp_green;
				this.AppendTotalDMGDisplayValue (turnCount, totalDmgDisp, -dmg);
				
				if( this._flex.scaleX == 0 ) {
					return (totalDmgDisp.IsDirty)? Routine2.Func(()=>{ this.ShowTotalDMGDisplay(totalDmgDisp); }) : Routine2.Empty();
				}
				float diff = this.Current - this.Previous;
				float per  = this.Per;
				// 0.0001 s per HP point of change, clamped to 0.1–0.5 s: 300 HP gives 0.1, 4000
				// gives 0.4, and 10000 is capped at 0.5.
				float dur = Mathf.Abs( diff ) * 0.0001f;
				dur = Mathf.Clamp( dur, 0.1f, 0.5f );
				// A diff clip wider than the target means HP fell. Then flex drops in 0.2 s with
				// no offset, while diff trails over dur with the fourth Tween.Create argument set
				// to 1. On a rise, diff moves first in 0.2 s and flex follows with that argument
				// at 1.
				bool dRed = this.diff.scaleX > per;
				float dur0 = !dRed ? BAR_CHANGE_DURATION * 0.5f : dur;
				float dur1 = !dRed ? dur : BAR_CHANGE_DURATION * 0.5f;
				float df = !dRed ? 0 : 1;
				float dt = !dRed ? 1 : 0;
				float begin_diff = this.diff.scaleX;
				// Stops the previous bar tween so two tweens don't write the same scales.
				if( this.twn != null ) { this.twn.Stop(); }
				this.twn = Routine2.Parallel (
					Tween.Create( begin_diff, per, dur0, df, Easing.linear ).OnUpdate( (float v) => {
						this.diff.scaleX = v;
						if (fxType == SkillDamageType.DMG || fxType == SkillDamageType.POISON || fxType == SkillDamageType.NO_SKILL) {
							// For hits the number counts from Previous to Current as diff shrinks,
							// by (begin - v)/(begin - per). Example: begin 0.8, per 0.5, v 0.65
							// gives halfway, so 800 to 500 shows 650.
							CreateHPNumberDisplay (
								this.Previous != this.Current ? Mathf.RoundToInt (Mathf.Lerp ((float)this.Previous, (float)this.Current, (begin_diff - v) / (begin_diff - per))) : this.Current);
						}
					}).ToRoutine(),
                    Tween.Create(this._flex.scaleX, per, dur1, dt, Easing.linear).OnUpdate((float v) => {
						this._flex.scaleX = v;
						if (fxType == SkillDamageType.HEAL || fxType == SkillDamageType.DRAIN)
							this.CreateHPNumberDisplay (v > 0 && per > 0 ? Mathf.RoundToInt (Mathf.Lerp ((float)this.Previous, (float)this.Current, v / per)) : 0);
						else if( fxType == SkillDamageType.DMG || fxType == SkillDamageType.NO_SKILL) {
							// Spawns a hit particle at the bar end on every update step of the
							// flex tween.
							CreateDMGFX();
						} }).ToRoutine(),
					(this.parent.name == "playerUI") ? PlayerAction.BlinkByHPPer(this.Per) : BossAction.BlinkByHPPer(this.Per),
					Routine2.Then(hasProtection ? 0.7f : 0f, Routine2.Func(() => { this.ShowTotalDMGDisplay(totalDmgDisp); }))
				);

                return this.twn;
			});
		}

		/// <summary>
		/// 数値表示
		/// </summary>
		private void CreateDMGFX()
		{
			// The flex clip's right edge, in its parent's space, converted to global coordinates.
			ParticleManager.Instance.CreateBasicParticle_On_OVLPCam (BattleBasicParticle.DMG, this._flex.parent.localToGlobal (new Vector2 (this._flex.x + this._flex.width, this._flex.y)), 1f);
		}
		
		//  RECOVERY
		private IEnumerator ShowHealFX()
		{
			Vector2 v2 = this._flex.parent.localToGlobal(new Vector2(this._flex.x, this._flex.y));
			// Horizontally centred on the screen at the bar's height. The routine ends
			// immediately, so in DamageFX's serial poison chain the bar update starts straight
			// after.
			ParticleManager.Instance.CreateBasicParticle_On_OVLPCam( BattleBasicParticle.HPBAR_HEAL, new Vector2(Screen.width / 2, v2.y), HpBar.HPBAR_HEAL_LIFITIME );
			BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl012");
			yield break;
		}
		
		private IEnumerator ShowPoisonFX()
		{
			Vector2 v2 = this._flex.parent.localToGlobal(new Vector2(this._flex.x, this._flex.y));
			ParticleManager.Instance.CreateBasicParticle_On_OVLPCam( BattleBasicParticle.HPBAR_POISON, new Vector2(Screen.width / 2, v2.y), HpBar.HPBAR_POISON_LIFITIME );
			BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl018");
			yield break;
		}

		/// <summary>
		///  ドレイン
		/// </summary>
		public IEnumerator ShowDrainFX(int turnCount, int drain)
		{
			// The bar change starts as its own coroutine before the particle asset loads, so the
			// bar moves during loading. Drain is passed as a positive value, so UpdateBar adds it
			// to the red counter, and the DRAIN type makes the number follow the flex clip.
			this.Current -= drain;
			UnityUtils.StartCoroutine(this.UpdateBar( turnCount, SkillDamageType.DRAIN, drain, false ));

			var drainXML = AssetBundleUtils.LoadBattleParticle("Drain", true);
			// Waits one frame at a time until the particle asset has loaded.
			while (drainXML.keepWaiting)
				yield return null;

			var particleObj = UnityUtils.CreateParticle(drainXML.GetAsset<GameObject>(), 16, 3f);

			Vector2 v2 = this._flex.parent.localToGlobal(new Vector2(this._flex.x, this._flex.y));
			OverlayParticlesCamera.AddGameObject(particleObj, new Vector2(Screen.width / 2, v2.y));
			UnityUtils.StartCoroutine (this.ShowHpBarFxLabel ("DR"));
			BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl029");
		}

		/// <summary>
		/// 生贄
		/// </summary>
		public IEnumerator ShowSacrificeFX(int turnCount, int sacrifice)
		{
			this.Current -= sacrifice;
			UnityUtils.StartCoroutine(this.UpdateBar(turnCount, SkillDamageType.DRAIN, sacrifice, false));

			var drainXML = AssetBundleUtils.LoadBattleParticle("Sacrifice", true);
			while (drainXML.keepWaiting)
				yield return null;

			var particleObj = UnityUtils.CreateParticle(drainXML.GetAsset<GameObject>(), 16, 0f);
			// Unlike drain and curse, the particle is attached to the flex clip instead of the
			// screen-centred point; Unity destroys it after 3 s.
			OverlayParticlesCamera.AddGameObject(particleObj, this._flex);
			UnityEngine.Object.Destroy(particleObj, 3f);

			UnityUtils.StartCoroutine (this.ShowHpBarFxLabel ("SAC"));
			BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl042");

			if (this.Current <= 0)
				DamageDisplay.BroardcastOnLastDmgDispDestroied (PlayerType.UNKNOWN);
			yield break;
		}

		/// <summary>
		/// 奈落の一撃
		/// </summary>
		public IEnumerator ShowCurseFX(int turnCount, int curseDmg)
		{
			this.Current -= curseDmg;
			UnityUtils.StartCoroutine(this.UpdateBar( turnCount, SkillDamageType.DRAIN, curseDmg, false ));

			var drainXML = AssetBundleUtils.LoadBattleParticle("Curse", true);
			while (drainXML.keepWaiting)
				yield return null;

			var particleObj = UnityUtils.CreateParticle(drainXML.GetAsset<GameObject>(), 16, 0f);
			Vector2 v2 = this._flex.parent.localToGlobal(new Vector2(this._flex.x, this._flex.y));
			OverlayParticlesCamera.AddGameObject(particleObj, new Vector2(Screen.width / 2, v2.y));
			UnityEngine.Object.Destroy(particleObj, 3f);

			UnityUtils.StartCoroutine (this.ShowHpBarFxLabel ("CRS"));
			BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl042");
		}

		/// <summary>
		/// HPバーのラベル表示
		/// </summary>
		private IEnumerator ShowHpBarFxLabel(string label)
		{
			// The label sits 170 px from the bar on opposite sides for the player and the boss.
			// Both scales become 0.8 of the old scaleY, and the label waits 0.3 s before playing
			// for 0.3 s.
			int dy = (this.Type == PlayerType.PLAYER) ? -170 : 170;
			var e = SkillEffectName.Create(label);
			e.scaleX = e.scaleY = e.scaleY * 0.8f;
			e.AddToDisplayList(true, Layer.OVERLAY);
			Vector2 v2 = this._flex.parent.localToGlobal(new Vector2(0, this._flex.y + dy));
			e.x = Screen.width / 2;
			e.y = v2.y;
			return Routine2.Serial(Routine2.Wait(0.3f), e.PlayOneShoot(0.3f));
		}

		#region protection

		// 防御状態
		private ProtectionType currentType;
		private ProtectionType keepProtectionType;
		private List< ISkill > keepProtectionSkills;

		/// <summary>
		/// Clears the temporary flags and the counter, drops dead kept skills (LINQ Except also
		/// removes duplicates), and recomputes the kept flags. ShowProtection with UNKNOWN then
		/// lets the union decide whether the shield stays.
		/// </summary>
		public IEnumerator RemoveProtection()
		{
			this.currentType = ProtectionType.UNKNOWN;
			this.counter.visible = false;
			if (this.keepProtectionSkills != null) {
				this.keepProtectionSkills = keepProtectionSkills.Except(this.keepProtectionSkills.Where(skill => skill.IsDead)).ToList();
				this.RefreshKeepProtectionType();
			}
			return this.ShowProtection(ProtectionType.UNKNOWN, false);
		}

		public IEnumerator AddProtection(ProtectionType type, bool isCounter)
		{
			return this.ShowProtection(type, isCounter);
		}

		private IEnumerator ShowProtection(ProtectionType type, bool isCounter)
		{
			// Flags accumulate by OR; apart from the constructor and Initialize, only
			// RemoveProtection clears them.
			this.currentType |= type;
			// The fade-in starts from alpha 0 only when the shield goes from hidden to shown; an
			// already visible shield keeps its alpha.
			if ((this.currentType | this.keepProtectionType) != 0 && !this.protection.visible) {
				this.protection.alpha = 0;
				this.protection.visible = true;
				this.protection_light.visible = true;
			}
			// A true isCounter forces the counter on; otherwise its current visibility is kept,
			// and RemoveProtection has already hidden it.
			bool counterVisible = isCounter ? isCounter : this.counter.visible;

			// The frame is chosen when the routine runs: ATK gives 1, SKILL 2 and BOTH 3, and any
			// other union hides the shield. Alpha is only ever raised, so an already visible
			// shield doesn't flicker back to 0.
			return Routine2.Lazy (() => {
					int frm = 0;
					switch (this.currentType | this.keepProtectionType) {
					case ProtectionType.ATK:
						frm = 1;
						break;
					case ProtectionType.SKILL:
						frm = 2;
						break;
					case ProtectionType.BOTH:
						frm = 3;
						break;
					}

					if (frm > 0) {
						this.ChangeProtectionEffect (frm, counterVisible);
					} else {
						this.HideProtectionEffect ();
					}

					return (frm <= 0) ? Routine2.Empty ()
						: Tween.Create (0, 1, 0.4f, 0, Easing.easeInOutExpo).OnUpdate ((float v) => {
								if (this.protection.alpha < v)
									this.protection.alpha = v;
							}).ToRoutine ();
				});
		}

		/// <summary>
		/// A skill that is already kept is ignored and gives an empty routine.
		/// </summary>
		public IEnumerator AddKeepProtection(ISkill skill)
		{
			if (this.keepProtectionSkills == null) {
				this.keepProtectionSkills = new List< ISkill > ();
			}
			if (!this.keepProtectionSkills.Contains (skill)) {
				this.keepProtectionSkills.Add (skill);
				this.RefreshKeepProtectionType ();
				return this.ShowProtection (ProtectionType.UNKNOWN, false);
			}
			return Routine2.Empty ();
		}

		public IEnumerator RemoveKeepProtection(ISkill skill)
		{
			if (this.keepProtectionSkills != null && this.keepProtectionSkills.Contains (skill)) {
				this.keepProtectionSkills.Remove (skill);
				this.RefreshKeepProtectionType ();
				return this.ShowProtection (ProtectionType.UNKNOWN, false);
			}
			return Routine2.Empty ();
		}

		private void RefreshKeepProtectionType()
		{
			this.keepProtectionType = ProtectionType.UNKNOWN;
			if (this.keepProtectionSkills != null) {
				this.keepProtectionSkills.ForEach ((ISkill skill) => {
					// Each skill contributes 3, 2, 1 or 0 by the first calc method it has, in that
					// order, and the results are ORed. A skill with only BySkillDamaged plus
					// another with only ByPhysicalDamaged gives 2|1 = 3.
					var sectionType = 
						(ProtectionType)(
							(( skill.GetSkillCalcMethod<ByTotalDamaged>() != null ) ? 3 :
							(skill.GetSkillCalcMethod<BySkillDamaged>() != null) ? 2 :
							(skill.GetSkillCalcMethod<ByPhysicalDamaged>() != null) ? 1 : 0));
					this.keepProtectionType |= sectionType;
				});
			}
		}

		private void ChangeProtectionEffect(int frm, bool counterVisible)
		{
			// The effect and light restart only when the frame changes or the light has stopped,
			// so re-applying the same protection doesn't restart the animation.
			if( this.protection.currentFrame != frm || this.protection_light.isPlaying == false ) {
				this.protection.gotoAndStop(frm);
				MovieClip mc = this.protection.getChildByName<MovieClip>("effect");
				mc.gotoAndPlay(1);
				this.protection_light.gotoAndPlay(1);
			}

			this.counter.visible = counterVisible;
			if (this.counter.visible && !this.counter.isPlaying)
				this.counter.gotoAndPlay (1);
		}

		/// <summary>
		/// Also called from the constructor before Initialize, so it relies only on the children
		/// found there.
		/// </summary>
		private void HideProtectionEffect()
		{
			MovieClip mc = this.protection.getChildByName<MovieClip>("effect");
			mc.stop();
			this.protection.visible = false;
			this.protection_light.stop();
			this.protection_light.visible = false;
			this.counter.stop ();
			this.counter.visible = false;
		}

		private IEnumerator ProtectionFX(int turnCount, DisplayObject dmgDisp, int diffVal, SkillDamageType type, int count, int finalDmg)
		{
			// The blocked amount appears at the damage display's position, or at
			// ProtectionDestination when there is none, and stays hidden until its tween starts.
			// It then flies toward the screen centre, first jumping 20 px, at a random speed of
			// 20–25 that shrinks by 0.88 each update, so its total travel is bounded at about 8.3
			// times the start speed.
			BitmapFontDisplay diffDisp = BitmapFontDisplay.Create(LinkageSWF.COMMON_NUMBER, type == SkillDamageType.NO_SKILL ? NumberStyle.DMG_NORMAL : NumberStyle.DMG_SKILL, Align.CENTER, 1f);
			diffDisp.Size = 80;
			diffDisp.Num = diffVal;
			Vector2 dmgPos = dmgDisp != null? new Vector2(dmgDisp.x, dmgDisp.y) : this.ProtectionDestination;
			diffDisp.x = dmgPos.x;
			diffDisp.y = dmgPos.y;
			diffDisp.visible = false;
			diffDisp.AddToDisplayList(true, Layer.OVERLAY);

			float mx = Screen.width / 2f; // 防具のアイコン出すの左向き固定なので
			float my = Screen.height / 2f;
			float rad = Mathf.Atan2(my - dmgPos.y, mx - dmgPos.x);
			float dx = Mathf.Cos(rad);
			float dy = Mathf.Sin(rad);
			float speed = UnityEngine.Random.Range(20f, 25f) * UniSWFUtils.fluidScale;
			float rot = ((protextionFxCount++ % 2) != 0 ? -0.8f : 0.8f);

			// The shield pulses from scaleY 2 back to 1. The remaining damage is applied alongside
			// with hasProtection true, so DamageFX skips its hit sound (sfx_btl013 plays here
			// instead) and UpdateBar shows the counter 0.7 later. The red counter is hidden
			// meanwhile.
			return Routine2.Parallel(
				   Routine2.Func(()=>{ 
					this.ShowActualDmg(dmgDisp, finalDmg);
					this.totalDmgDisp_red.visible = false;
					BraleZo.ReversiD.Assets.AudioManager.PlayAudioEvent("sfx_btl013");
				   }),
                   Tween.Create(1, 0, 1.8f, 0, Easing.easeInOutExpo)
					.OnStart(() =>  {
						diffDisp.x += dx * 20;
						diffDisp.y += dy * 20;
						diffDisp.visible = true;
					}).OnUpdate( (float v) => {
						diffDisp.scaleY = diffDisp.scaleX = UniSWFUtils.fluidScale * Mathf.Lerp(0.9f, 1f, v);
						diffDisp.alpha = EaseType.easeInQuad(0, 1, v);
						diffDisp.x += dx * speed;
						diffDisp.y += dy * speed;
						diffDisp.rotation += v * rot;
						speed *= 0.88f;
					}).OnComplete( diffDisp.Destroy ).ToRoutine(),

					Tween.Create(1, 0, 0.4f, 0, Easing.easeOutQuad).OnStart(()=>{ 
						this.protection.scaleY = 2;
					}).OnUpdate( (float v) => { 
						this.protection.scaleY = 1 + v;
					}).ToRoutine(),

					//危害数値 
					Routine2.Parallel(
						Routine2.Func(()=>{ this.Current -= finalDmg; }),
						this.DamageFX(turnCount, type, count, finalDmg, true)
					)
			);
		}

		/// <summary>
		/// Uses the same position rule as the deflected number in ProtectionFX.
		/// </summary>
		void ShowActualDmg(DisplayObject dmgDisp, int dmg)
		{
			var pos = dmgDisp != null? new Vector2(dmgDisp.x, dmgDisp.y) : this.ProtectionDestination;
			ActualDNGDisplay.Create(pos, this, dmg, this.Type);
		}

		// The following stuff is only to scroll out the Total Damage
		private void ShowTotalDMGDisplay(TotalDMGDisplay totalDmgDisp)
		{
			// The counter is null when UpdateBar saw zero damage or after Destroy.
			if( totalDmgDisp == null ) {
				return;
			}
			totalDmgDisp.ShowCurrentValue ();
		}

		/// hpダメージがセットされるたびに表示を更新する。
		private void AppendTotalDMGDisplayValue(int turnCount, TotalDMGDisplay totalDmgDisp, int dmg)
		{
			if (totalDmgDisp == null)
				return;
			
			// UpdateBar passes -dmg, so the sign differs by direction. Taking the absolute value
			// makes both counters add magnitudes: 300 damage arrives as -300 and the red counter
			// adds 300.
			int dmg_total = Mathf.Abs(dmg);
			totalDmgDisp.AppendValue(dmg_total, turnCount);
		}

		#endregion
	}
}
