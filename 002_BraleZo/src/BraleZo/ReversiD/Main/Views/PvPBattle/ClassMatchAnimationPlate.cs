/*
 * Animates a player's class-match plate from the state before a battle to the state after it.
 * StartAnimation builds the before and after models from JSON and compares them. It then picks one
 * of three paths: an in-place status update, a class/star down sequence, or a star/class up
 * sequence. The down and up sequences are Routine2 step lists started with
 * UnityUtils.StartCoroutine, and their helper coroutines put temporary effect views on the overlay
 * container and remove them in fade callbacks. Every helper reads mBeforeClassMatch and
 * mCurrentClassMatch, so those models must be set before any helper runs. The caller's callback
 * receives true only from the up path when the class itself rose.
 */
using SimpleJSON;
using System;
using System.Collections;
using UnityEngine;
using pumpkin.display;
using pumpkin.events;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Main.Views.PvPBattle
{
	/// <summary>
	/// A plate that shows the old class-match state and then animates it to the new one.
	/// </summary>
	public class ClassMatchAnimationPlate : ClassMatchPlate
	{
		/// <summary>
		/// Snapshot of the class match before the battle; status gauges and star positions are
		/// animated starting from these values.
		/// </summary>
		private ImmutableClassMatchModel mBeforeClassMatch;
		/// <summary>
		/// Snapshot after the battle, used as the target of every animation.
		/// </summary>
		private ImmutableClassMatchModel mCurrentClassMatch;

		/// <summary>
		/// Container that effect views and the falling new plate are added to; the black
		/// backgrounds go on the plate itself instead.
		/// </summary>
		private DisplayObjectContainer mOverlay_mc;
		/// <summary>
		/// Camera layer handed to every ParticleFactory call so the particles render on the
		/// caller's camera.
		/// </summary>
		int mParticleCameraLayer;

		/// <summary>
		/// Leaves both models null; StartAnimation must be called before any animation helper runs.
		/// </summary>
		public ClassMatchAnimationPlate (MovieClip asset = null) : base(asset) 
		{
		}

		/// <summary>
		/// Used by StartUpAnimation to build the new-class plate that drops in, with both models
		/// already filled in.
		/// </summary>
		protected ClassMatchAnimationPlate (ImmutableClassMatchModel beforeClassMatch,
		                                    ImmutableClassMatchModel currentClassMatch,
		                                    MovieClip asset = null) : base(asset) 
		{
			mBeforeClassMatch = beforeClassMatch;
			mCurrentClassMatch = currentClassMatch;
		}

		public override void Destroy ()
		{
			base.Destroy ();
		}

		public void StartAnimation (int afterWonCount,
		                            int afterBattlCount,
		                            JSONNode beforeJSON,
		                            JSONNode afterJSON,
		                            DisplayObjectContainer overlay,
		                            int particleCameraLayer,
		                            Action<bool> animatedCallback)
		{
			// A null overlay falls back to the stage.
			mOverlay_mc = overlay ?? stage;
			mParticleCameraLayer = particleCameraLayer;

			mBeforeClassMatch = new ImmutableClassMatchModel (beforeJSON);
			mCurrentClassMatch = new ImmutableClassMatchModel (afterJSON);

			// Only the sign of the comparison is used: negative takes the down path, positive the
			// up path.
			int result = mCurrentClassMatch.Compare (mBeforeClassMatch);

			bool hasChangeMasterCount = mCurrentClassMatch.HasChangeMasterCount (mBeforeClassMatch);

			// Nothing ranked up or down and the master count is unchanged, so the plate jumps
			// straight to the new values and only the status gauges animate; the callback gets
			// false.
			if (result == 0 && !hasChangeMasterCount) {
				SetPlateWithAnimation (afterWonCount, afterBattlCount, mCurrentClassMatch);
				animatedCallback (false);
				return;
			}

			// The plate first shows the before state so the star and class effects start from the
			// old stars.
			SetPlate (afterWonCount, afterBattlCount, mBeforeClassMatch);

			// A negative result goes down even if the master count changed; a zero result with a
			// changed master count goes up.
			if (result < 0) {
				StartDownAnimation (afterWonCount, afterBattlCount, animatedCallback);
			} else if (result > 0 || hasChangeMasterCount) {
				StartUpAnimation (afterWonCount, afterBattlCount, animatedCallback);
			}
		}

		/// <summary>
		/// Sets the plate to the new values but puts the statuses back at the before values, so the
		/// gauge animation then runs from old to new.
		/// </summary>
		void SetPlateWithAnimation(int newWonCount,
		                           int newBattlCount,
		                           ImmutableClassMatchModel newClassMatch)
		{
			SetPlate (newWonCount, newBattlCount, newClassMatch);
			SetStatuses (mBeforeClassMatch);
			StartStatusesAnimationIfRequired(mBeforeClassMatch, newClassMatch);
		}

		void StartStatusesAnimationIfRequired(ImmutableClassMatchModel from, ImmutableClassMatchModel to)
		{
			// Each gauge is flagged to animate only when its current value rose; for example,
			// Control 40→40 passes false, while Combo 10→25 passes true.
			mAllStatus_mc.StartAnimateIfRequired(to.CurrentVariety > from.CurrentVariety, to.CurrentVariety, to.MaxVariety);
			mGodStatus_mc.StartAnimateIfRequired(to.CurrentCombo > from.CurrentCombo, to.CurrentCombo, to.MaxCombo);
			mDemonStatus_mc.StartAnimateIfRequired(to.CurrentControl > from.CurrentControl, to.CurrentControl, to.MaxControl);
			mDragonStatus_mc.StartAnimateIfRequired(to.CurrentBeatDown > from.CurrentBeatDown, to.CurrentBeatDown, to.MaxBeatDown);
		}

		void StartDownAnimation (int wonCount, int battlCount, Action<bool> animatedCallback)
		{
			bool isClassDown = mCurrentClassMatch.IsClassDown (mBeforeClassMatch);
			// Index of the star to remove. After a class down it is the new class's top star
			// (MaxStar), because ShowClassDownNewPlate fills every star first; otherwise it is the
			// before Star, e.g. 3 gives star_3_mc.
			int from = isClassDown ? mCurrentClassMatch.MaxStar : mBeforeClassMatch.Star;

			// Steps in order: a 1 s pause, the class-down effect or the new plate, removal of a
			// star, then the callback with false.
			Routine2 sequence = Routine2.Serial (
				// 元のクラスを表示
				Routine2.Wait (1),
				// クラスダウンしていた場合はClassDownアニメーションを表示
				isClassDown ? Routine2.Parallel(AnimateClassDown(), Routine2.Then(2, ShowClassDownNewPlate(isClassDown, wonCount, battlCount, mCurrentClassMatch))) :
				ShowClassDownNewPlate(isClassDown, wonCount, battlCount, mCurrentClassMatch),
				// 下がった星のアニメーション
				AnimateRemoveStar(from),
				// コールバック
				Routine2.Func(() => animatedCallback(false))
				);
			UnityUtils.StartCoroutine(sequence);
		}

		void StartUpAnimation (int wonCount, int battlCount, Action<bool> animatedCallback)
		{
			bool isClassUp = mCurrentClassMatch.IsClassUp (mBeforeClassMatch);
			// True only when the rise lands in MASTER_01; in that case the master effects and
			// gauge animation play before the stars instead of after the new plate.
			bool isMasterMax = mCurrentClassMatch.ClassId == ClassMatchId.MASTER_01 && isClassUp;
			// On a class up the last star of the old class (its MaxStar) is filled; otherwise the
			// newly reached Star is filled.
			int to = isClassUp ? mBeforeClassMatch.MaxStar : mCurrentClassMatch.Star;
			//ステータス獲得の場合のみ、差分アニメーションが必要
			int result = mCurrentClassMatch.Compare (mBeforeClassMatch);
			// Stays null unless the class rose, and ShowClassUpNewPlate only uses it when the
			// class rose.
			ClassMatchPlate notUpdatePlate = null;

			if (isClassUp) {
				notUpdatePlate = new ClassMatchAnimationPlate(mBeforeClassMatch, mCurrentClassMatch);
			}

			Routine2 sequence = Routine2.Serial (
				// 元のクラスを表示
				Routine2.Wait(1),
				// マスターの獲得時のみ、事前にアニメーションを再生する
				isMasterMax
				? Routine2.Serial(Routine2.Func(() => StartStatusesAnimationIfRequired(mBeforeClassMatch, mCurrentClassMatch)), AnimationGetMaster())
				: Routine2.Empty(),
				// ステータスポイント/星獲得 + クラスアップ（星、クラスアップ）
				( ! isClassUp && result == 0) 
				? Routine2.Empty()
				: Routine2.Serial(AnimateGetStar(mBeforeClassMatch),
				                  AnimateAddStar(to),
				                  Routine2.Wait(0.5f),
				                  isClassUp ? AnimateClassUp(mCurrentClassMatch) : Routine2.Empty()),
				// 新しいクラスを表示
				ShowClassUpNewPlate(isClassUp, wonCount, battlCount, notUpdatePlate),
				// マスターの獲得時以外は、事後にアニメーションを再生する
				isMasterMax ? Routine2.Empty() : AnimationGetMaster(),
				// コールバック
				Routine2.Func(() => animatedCallback(isClassUp))
				);
			UnityUtils.StartCoroutine(sequence);
		}

		/// <summary>
		/// After 1.5 s, plays one master effect for each status that rose and now equals exactly
		/// 100; e.g. Combo 95→100 plays "God", while Combo 100→100 plays nothing.
		/// </summary>
		IEnumerator AnimationGetMaster ()
		{
			return Routine2.Serial (
				Routine2.Wait(1.5f),
				(mCurrentClassMatch.CurrentVariety > mBeforeClassMatch.CurrentVariety && mCurrentClassMatch.CurrentVariety == 100) 
				? AnimateMasterStatusAchieved("All")
				: Routine2.Empty(),
				(mCurrentClassMatch.CurrentCombo > mBeforeClassMatch.CurrentCombo && mCurrentClassMatch.CurrentCombo == 100) 
				? AnimateMasterStatusAchieved("God")
				: Routine2.Empty(),
				(mCurrentClassMatch.CurrentControl > mBeforeClassMatch.CurrentControl && mCurrentClassMatch.CurrentControl == 100) 
				? AnimateMasterStatusAchieved("Demon")
				: Routine2.Empty(),
				(mCurrentClassMatch.CurrentBeatDown > mBeforeClassMatch.CurrentBeatDown && mCurrentClassMatch.CurrentBeatDown == 100) 
				? AnimateMasterStatusAchieved("Dragon")
				: Routine2.Empty()
				);
		}


		// 星獲得
		IEnumerator AnimateGetStar (ImmutableClassMatchModel after)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			// 黒色の背景
			BackgroundView blackBg = new BackgroundView (0.6f, true);
			// The dim background is moved up, enlarged fourfold and starts transparent before
			// FadeIn raises its alpha; the same setup is repeated in the other effect coroutines.
			blackBg.y = -500;
			Scale (blackBg, 4);
			blackBg.alpha = 0;
			base.addChild(blackBg);

			// 表示オブジェクトのフェードイン
			FadeIn (blackBg, 0.2f, 0, false, "linear");

			// 星獲得の演出View作成
			StarGetView mc = new StarGetView(after.ClassId);
			// The effect view goes on the overlay while the background goes on this plate, and
			// each is removed from the same container it was added to.
			mOverlay_mc.addChild (mc);

			// アニメーション開始
			mc.StartAnimation(() => animating = false);

			// 開始からパーティクルを表示するまでの時間
			yield return new UnityEngine.WaitForSeconds(0.4f);

			// パーティクルを表示する
			var particle_go = ParticleFactory.CreateTribeTest(mParticleCameraLayer); 

			// アニメーションが終了するまで待機する
			while (animating) {
				// Polls once per frame until the view's completion callback clears the flag.
				yield return null;
			}

			// 余韻
			yield return new UnityEngine.WaitForSeconds(2f);

			// パーティクルを削除する
			UnityEngine.Object.Destroy(particle_go);

			// アニメーション開始
			animating = true;

			// 表示オブジェクトのフェードアウト後、アニメーション終了フラグをオフ
			FadeOut (mc, 0.1f, 0, false, "linear").OnComplete (delegate() {
				// The fade-out is not awaited: the coroutine finishes right after scheduling it,
				// and the view and background are removed later in these callbacks.
				animating = false;

				// 表示リストから削除
				mOverlay_mc.removeChild(mc);
				
				// 黒色の背景フェードアウト => 表示リストから削除
				FadeOut (blackBg, 0.4f, 0, false, "linear").OnComplete (() => base.removeChild(blackBg));
			});
		}

		// マスター獲得演出
		IEnumerator AnimateMasterStatusAchieved (String mcLabelName)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			// 黒色の背景
			BackgroundView blackBg = new BackgroundView (0.6f, true);
			blackBg.y = -500;
			Scale (blackBg, 4);
			blackBg.alpha = 0;
			base.addChild(blackBg);
			
			// 表示オブジェクトのフェードイン
			FadeIn (blackBg, 0.2f, 0, false, "linear");

			// マスター獲得演出View作成
			var mc = new MasterStatusAchievedView (mcLabelName);

			mOverlay_mc.addChild (mc);

			// アニメーション開始
			mc.StartAnimation(() => animating = false);

			// 開始からパーティクルを表示するまでの時間
			yield return new UnityEngine.WaitForSeconds(0.6f);

			// パーティクルを表示する
			var particle_go = ParticleFactory.CreateTribeTest(mParticleCameraLayer); 

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}

			// 余韻
			yield return new UnityEngine.WaitForSeconds(2f);

			// パーティクルを削除する
			UnityEngine.Object.Destroy(particle_go);

			
			// アニメーション開始
			animating = true;

			// 表示オブジェクトのフェードアウト後、アニメーション終了フラグをオフ
			FadeOut (mc, 0.1f, 0, false, "linear").OnComplete (delegate() {
				animating = false;

				// 黒色の背景フェードアウト => 表示リストから削除
				FadeOut (blackBg, 0.4f, 0, false, "linear").OnComplete (() => base.removeChild(blackBg));

				// 表示リストから削除
				mOverlay_mc.removeChild(mc);
			});
		}

		// 星獲得
		IEnumerator AnimateAddStar (int star)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			// Star clips are found by number, so star 3 looks up star_3_mc inside mStars_mc.
			String name = "star_" + star + "_mc";
			// 対象星のMCムービー名をセットする
			var star_mc = mStars_mc.AsMovieClip(name);
			// アクティブ星のMCムービーを取得する
			var active_mc = star_mc.AsMovieClip("active_mc");

			// アクティブ星の初期アルファ値を設定する
			active_mc.alpha = 0;
			// アクティブ星の拡大率を1.0 => 4.0にする
			Scale (active_mc, 4);

			// 表示オブジェクトのフェードインを生成する
			FadeIn (active_mc, 0.3f, 0.3f, false, "linear");
			// 表示オブジェクトの拡大率を元に戻す
			ScaleTo (active_mc, 1f, 0.35f, 0.25f, false, "easeInExpo");

			// Flashのパーティクルを設定するスプライトを取得する
			var starAddParticle_mc = LinkageSWF.CreateMovieClip(LinkageSWF.PVP_BATTLE,"StarAddParticleSprite");
			// Index 0 places the particle sprite below the star's other children.
			star_mc.addChildAt(starAddParticle_mc, 0);

			starAddParticle_mc.x = active_mc.x;
			starAddParticle_mc.y = active_mc.y;

			// Matches the tweens above: the fade-in (0.3 s after a 0.3 s delay) and the shrink
			// (0.35 s after 0.25 s) both end at 0.6 s, when the particle starts.
			yield return new UnityEngine.WaitForSeconds(0.6f);

			// パーティクルを再生する
			starAddParticle_mc.play ();

			// アニメーション終了フラグをオフ
			animating = false;
			
			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}
		}


		// クラスアップ
		IEnumerator AnimateClassUp (ImmutableClassMatchModel after)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			// 黒色の背景
			BackgroundView blackBg = new BackgroundView (0.6f, true);
			blackBg.y = -500;
			Scale (blackBg, 4);
			blackBg.alpha = 0;
			base.addChild(blackBg);
			
			// 表示オブジェクトのフェードイン
			FadeIn (blackBg, 0.2f, 0, false, "linear");
			// SEの再生
			AudioManager.PlayAudioEvent("sfx_sys053_s", false);

			// クラスアップ演出View作成
			ClassUpView mc = new ClassUpView(after.ClassId);
			// No background is created here, unlike the other class and star effects.
			mOverlay_mc.addChild (mc);

			// アニメーション開始
			mc.StartAnimation(() => animating = false);

			// 開始からパーティクルを表示するまでの時間
			yield return new UnityEngine.WaitForSeconds(0.4f);

			// パーティクルを表示する
			var particle_go = ParticleFactory.CreateTribeTest(mParticleCameraLayer); 

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}

			// 余韻
			yield return new UnityEngine.WaitForSeconds(0.3f);

			// 表示オブジェクトのフェードアウト後、表示リストから削除
			FadeOut (mc, 0.4f, 0, false, "linear").OnComplete (delegate() {
				mOverlay_mc.removeChild(mc);

				// 黒色の背景フェードアウト => 表示リストから削除
				FadeOut (blackBg, 0.4f, 0, false, "linear").OnComplete (() => base.removeChild(blackBg));
			});

			// パーティクルを削除する
			UnityEngine.Object.Destroy (particle_go);
		}

		// クラスダウン
		IEnumerator AnimateClassDown ()
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			// クラスダウン演出View作成
			ClassDownView mc = new ClassDownView();
			// Only this view is added; the plate itself is redrawn in parallel by
			// ShowClassDownNewPlate, which the sequence starts 2 s later.
			mOverlay_mc.addChild (mc);

			// アニメーション開始
			mc.StartAnimation (() => animating = false);
			
			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}

			// 余韻
			yield return new UnityEngine.WaitForSeconds(1);

			// アニメーション処理中かどうか判定するフラグ
			animating = true;

			// 表示オブジェクトのフェードアウト後、対象オブジェクトを表示リストから削除する
			FadeOut (mc, 0.5f, 0, false, "linear").OnComplete (() => {
				// Unlike the other effects, this one waits for the fade-out to end and then pauses
				// 0.6 s before completing.
				mOverlay_mc.removeChild(mc);
				animating = false;
			});

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}

			// 余韻
			yield return new UnityEngine.WaitForSeconds (0.6f);
		}

		// クラスアップ時の新ボードの演出
		IEnumerator ShowClassUpNewPlate (bool isClassUp, int wonCount, int battlCount, ClassMatchPlate newPlate_mc = null)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = isClassUp;
			// For a rise to MASTER_01 the statuses are left at their new values, because
			// StartUpAnimation has already animated the gauges before this step.
			bool toMasterClass = isClassUp && mCurrentClassMatch.ClassId == ClassMatchId.MASTER_01;

			if (animating) {
				// 黒色の背景
				BackgroundView blackBg = new BackgroundView (0.6f, true);
				blackBg.y = -500;
				Scale (blackBg, 4);
				blackBg.alpha = 0;
				base.addChild(blackBg);
				
				// 表示オブジェクトのフェードイン
				FadeIn (blackBg, 0.2f, 0, false, "linear");

				// クラスアップバーストパーティクル
				var particle_bg = ParticleFactory.CreateClassUp(mParticleCameraLayer);

				AppDisplayObjectContainer mNewPlateContainer_mc = new AppDisplayObjectContainer ();
				// newPlate_mc must be non-null whenever isClassUp is true.
				mNewPlateContainer_mc.addChild (newPlate_mc);

				// Centres the plate on the container's origin so that scaling the container keeps
				// it centred; the container starts one stage height above the top, halfway across.
				newPlate_mc.x = newPlate_mc.width * -0.5f;
				newPlate_mc.y = newPlate_mc.height * -0.5f;

				mOverlay_mc.addChild (mNewPlateContainer_mc);

				mNewPlateContainer_mc.x = LayoutUtils.STAGE_W * 0.5f;
				mNewPlateContainer_mc.y = LayoutUtils.STAGE_H * -1;

				// 次に表示する対戦盤
				newPlate_mc.SetPlate (wonCount, battlCount, mCurrentClassMatch);
				if (!toMasterClass) {
					newPlate_mc.SetStatuses (mBeforeClassMatch);
				}

				float time = 0.6f;
				float delay = 0;

				// クラスアップ新ボードの縦落下演出
				MoveTo (mNewPlateContainer_mc, LayoutUtils.STAGE_W * 0.515f, LayoutUtils.STAGE_H * 0.5f, time, delay + 0.5f, false, "easeInQuint");
				ScaleTo(mNewPlateContainer_mc, LayoutUtils.MIN_SCALE, time + 1f, delay, false, "easeOutBounce").OnComplete (delegate() {
					// Once the scale ends, this plate is switched to the new class underneath the
					// dropped copy, keeping the before statuses unless it is a master rise, so the
					// later gauge animation starts from the old values.
					SetPlate(wonCount, battlCount, mCurrentClassMatch);
					if (!toMasterClass) {
						SetStatuses(mBeforeClassMatch);
					}

					MovieClip mPlateShine_mc = LinkageSWF.CreateMovieClip (LinkageSWF.PVP_BATTLE, "BoardShine");
					mOverlay_mc.addChild (mPlateShine_mc);

					Scale(mPlateShine_mc, LayoutUtils.MIN_SCALE);

					// The shine starts at the container's top-left corner; width here holds the
					// container's right edge, so the shine slides until its right edge meets it.
					// For example, x 400 with width 300 gives a start of 250 and an edge of 550.
					float toX = mNewPlateContainer_mc.x - mNewPlateContainer_mc.width / 2;
					float toY = mNewPlateContainer_mc.y - mNewPlateContainer_mc.height / 2;
					float width = mNewPlateContainer_mc.x + mNewPlateContainer_mc.width / 2;

					mPlateShine_mc.x = toX;
					mPlateShine_mc.y = toY;
					mPlateShine_mc.alpha = 0;

					MoveTo (mPlateShine_mc, width - mPlateShine_mc.width, mPlateShine_mc.y, 1.2f, 0, false, "easeInOutQuint").OnComplete(() => {});

					// クラスアップ新ボードの流れ星に合わせてフェードイン
					FadeIn(mPlateShine_mc, 0.5f, 0, false, "linear").OnComplete(delegate() {
						// 流れ星の表示をフェードアウトする
						FadeOut(mPlateShine_mc, 0.3f, 0.3f, false, "linear");

						// 黒色の背景フェードアウト => 表示リストから削除
						FadeOut (blackBg, 0.4f, 0, false, "linear").OnComplete (() => base.removeChild(blackBg));

						// クラスアップ新ボードのフェードアウト
						FadeOut(mNewPlateContainer_mc, 0.3f, 0.3f, false, "linear").OnComplete(() => {
							mOverlay_mc.removeChild(mNewPlateContainer_mc);
						});

						// クラスアップはこび出しパーティクルの上昇
						iTween.MoveTo(particle_bg, iTween.Hash("y", 50, "time", 3f, "easeType", iTween.EaseType.linear));
						// 一定時間後自動で削除
						UnityEngine.Object.Destroy(particle_bg, 3);
					});

					// アニメーション終了フラグをオフ
					animating = false;
				});
			}

			// Non-master rises wait 3.5 s before animating the gauges; without a class up, the
			// plate switches to the new values after 0.2 s.
			if (isClassUp) {
				if (!toMasterClass) {
					yield return new UnityEngine.WaitForSeconds(3.5f);
					StartStatusesAnimationIfRequired(mBeforeClassMatch, mCurrentClassMatch);
				}
			} else {
				//その他
				yield return new UnityEngine.WaitForSeconds(0.2f);
				SetPlateWithAnimation(wonCount, battlCount, mCurrentClassMatch);
			}

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}
		}

		// 引いた星座のアニメーション
		IEnumerator AnimateRemoveStar (int star)
		{
			// アニメーション中かどうか判定するフラグ
			bool animating = true;

			string name = "star_" + star + "_mc";
			// 対象星のMCムービー名をセットする
			var star_mc = mStars_mc.AsMovieClip(name);
			// アクティブ星のMCムービーを取得する
			var active_mc = star_mc.AsMovieClip("active_mc");

			// The bounce starts at 0.3 s, and the fade and drop start at 0.5 s; the drop ends at
			// 0.8 s, and its completion ends the wait.
			float delay = 0.3f;

			ScaleTo (active_mc, 0.8f, 0.1f, delay, false, "easeOutBounce").OnStart(() => {
				AudioManager.PlayAudioEvent("sfx_sys055", false);
			});
			
			delay += 0.2f;

			FadeOut (active_mc, 0.5f, delay, false, "linear");
			// The star falls 30 units while fading.
			float toY = active_mc.y + 30;
			MoveTo (active_mc, active_mc.x, toY, 0.3f, delay, false, "easeInExpo").OnComplete (() => animating = false);

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}
		}

		IEnumerator ShowClassDownNewPlate (bool isClassDown, int wonCount, int battlCount, ImmutableClassMatchModel after)
		{
			// The plate shows the new values before any class-down effect, so the darkened plate
			// below already belongs to the lower class.
			SetPlateWithAnimation (wonCount, battlCount, after);

			// アニメーション中かどうか判定するフラグ
			bool animating = isClassDown;
			if (isClassDown) {
				//星のアップデート
				UpdateStars(mCurrentClassMatch.MaxStar, mCurrentClassMatch.MaxStar);
				// Starts darkened and 30 units higher, then tweens to white and settles back to
				// its original y; the completion of that move ends the wait.
				base.colorTransform = ColorUtils.HexToColor (0x444444);

				ColorTo(this, UnityEngine.Color.white, 0.3f, 0.1f, false);
				FadeIn (this, 0.2f, 0.1f, false, "linear");

				float now = base.y;
				base.y = base.y - 30;
				MoveTo (this, base.x, now, 0.5f, 0, false, "easeOutQuart").OnComplete (() => animating = false);
			}

			// アニメーションが終了するまで待機する
			while (animating) {
				yield return null;
			}
		}
	}
}
