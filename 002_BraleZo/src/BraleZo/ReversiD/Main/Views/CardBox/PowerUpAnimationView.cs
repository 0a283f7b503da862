/*
 * Plays the card power-up result as a timed sequence. A before-card thumbnail zooms in over a
 * magic-square background, and the material cards spiral into the centre with particles. The card
 * then shrinks away while the character view zooms out, and the success-degree, skill-failure,
 * level-up, skill and combo-skill panels follow in that order. StartAnimation chains the scene
 * coroutines in one serial Routine. Each scene builds its own skip button on the shared
 * full-screen area, waits on a local isDone flag set by its panel's completion callback or by a
 * tap, and destroys that button before the next scene. The last step removes every view and passes
 * this view to the completion callback, and Destroy undoes the camera and background switches the
 * constructor made.
 */
using pumpkin.display;
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Helpers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Utils;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views.CardBox
{
	public class PowerUpAnimationView : AppDisplayObjectContainer
	{
		// 引数.
		ImmutableCardModel mBeforeCard;
		ImmutablePowerUpResultModel mPowerUpResult; // レスポンス.
		List<ImmutableCardModel> mMaterials;

		Action<PowerUpAnimationView> mCompleteCallback;

		// 進行
		Routine mAnimationRoutine;

		// View.
		PowerUpViewLevelUp mLevelUp_mc;
		PowerUpViewLevelUpSkill mLevelUpSkill_mc;
		PowerUpViewLevelUpSkillFailure mLevelUpSkillFailure_mc;
		PowerUpViewDegree mDegree_mc;
		PowerUpAnimationViewMaterials mMaterials_mc;
		AppDisplayObjectContainer mBeforeCard_mc;
		CardThumbnail mCardThumb_mc;
		CharacterView mCharacter_mc;
		BackgroundView mSkipButtonArea_mc;

		// 背景エフェクト.
		GameObject mBackEffect_go;
		MovieClip mMagicBg_mc;

		/// <summary>
		/// Builds every persistent child at once, then turns on the 3D and back-2D cameras and
		/// hides the main background; Destroy switches all three back.
		/// </summary>
		public PowerUpAnimationView(ImmutableCardModel beforeCard, List<ImmutableCardModel> materials, ImmutablePowerUpResultModel result) : base()
		{
			mBeforeCard = beforeCard;
			mMaterials = materials;
			mPowerUpResult = result;
			AddChidlren();
			CameraHelper.Activate3Ds(true);
			CameraHelper.ActivateBack2D(true);
			MainScene.Instance.HiddenBackground = true;
		}

		public override void Destroy()
		{
			CameraHelper.Activate3Ds(false);
			CameraHelper.ActivateBack2D(false);
			MainScene.Instance.HiddenBackground = false;
			RemoveAllViews();
			// Stopping the serial routine keeps later scenes from running against views that were
			// just removed.
			UnityUtils.StopCoroutine(mAnimationRoutine);
			mAnimationRoutine = null;

			if (mMagicBg_mc != null)
			{
				// The magic square lives on CameraHelper.Back2DStage rather than in this
				// container, so it has to be detached separately.
				mMagicBg_mc.parent.removeChild(mMagicBg_mc);
			}

			base.Destroy();
		}

		//-------------------------------
		// API.
		//-------------------------------
        public void StartAnimation(Action<PowerUpAnimationView> completeCallback)
        {
			mCompleteCallback = completeCallback;
			// Order matters: ShowAfterCard removes the materials and back effect that
			// ShowBeforeCard created, and the final Func calls SkipAnimation, which is where the
			// completion callback is invoked.
			mAnimationRoutine = Routine.Serial(
				Routine.Wait(0.1f),
				ShowBeforeCard(),
				ShowAfterCard(),
				ShowDegree(),
				ShowLevelUpSkillFailure(),
				ShowLevelUp(),
				ShowLevelUpSkill(),
				ShowLevelUpComboSkill(),
				Routine.Func(
					() => { SkipAnimation(); }
				)
			);
			UnityUtils.StartCoroutine(mAnimationRoutine);
		}

        //-------------------------------
        // 表示構成.
        //-------------------------------
		private void AddChidlren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.CARD_POWERUP, "PowerUpAnimationView"));

			AddMagicBg();
			AddSkipButtonArea();	
			AddBeforeCard();
			AddCharacterView();
		}

		void AddMagicBg()
		{
			mMagicBg_mc = LinkageSWF.CreateMovieClip(LinkageSWF.CHARACTER, "MagicSquare");
			CameraHelper.Back2DStage.addChild(mMagicBg_mc);
			// At 1.2 times MAX_SCALE the square overfills the stage; it stays at alpha 0 until
			// ShowBeforeCard sets it to 1.
			Scale(mMagicBg_mc, LayoutUtils.MAX_SCALE * 1.2f);
			mMagicBg_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mMagicBg_mc.y = LayoutUtils.STAGE_H * 0.5f;
			mMagicBg_mc.alpha = 0;
		}

		void AddBeforeCard()
		{
			mBeforeCard_mc = new AppDisplayObjectContainer();
			mAsset_mc.addChild(mBeforeCard_mc);
			mBeforeCard_mc.x = LayoutUtils.STAGE_W * 0.5f;
			mBeforeCard_mc.y = LayoutUtils.STAGE_H * 0.5f;

			mCardThumb_mc = CardThumbnail.Create();
			mCardThumb_mc.Update(mBeforeCard, CardSort.GETTIME);
			mCardThumb_mc.StatusHidden = true;
			mBeforeCard_mc.addChild(mCardThumb_mc);
			Scale(mCardThumb_mc, LayoutUtils.MIN_SCALE * 2f);
			// Shifts the thumbnail by half of a 170-unit size at its current scale, so the
			// container's origin is the card centre; at scale 2 both offsets are -170, and ScaleTo
			// on the container then scales around the centre.
			mCardThumb_mc.x = -170f * mCardThumb_mc.scaleX * 0.5f;
			mCardThumb_mc.y = -170f * mCardThumb_mc.scaleX * 0.5f;
			mBeforeCard_mc.alpha = 0;
		}

		void AddSkipButtonArea()
		{
			// This view is the hit area that CreateSkipButton builds every scene's skip button on.
			mSkipButtonArea_mc = new BackgroundView(0f, true);
			addChild(mSkipButtonArea_mc);
		}

		void RemoveSkipButtonArea()
		{
			if (mSkipButtonArea_mc != null)
			{
				removeChild(mSkipButtonArea_mc);
			}
		}

		// 素材カード.
		void AddMaterials(Action startCallback, Action completeCallback)
		{
			// The start callback actually fires when the first material finishes its spiral, and
			// the complete callback fires when the last one finishes (see
			// PowerUpAnimationViewMaterials.StartAnimation).
			mMaterials_mc = new PowerUpAnimationViewMaterials(mMaterials);
			mMaterials_mc.StartAnimation(
				(sender) =>
				{
					startCallback();
				},
				(sender) =>
				{
					completeCallback();
				});
			mAsset_mc.addChild(mMaterials_mc);
		}

		void RemoveMaterials()
		{
			if (mMaterials_mc != null)
			{
				mMaterials_mc.Destroy();
				mAsset_mc.removeChild(mMaterials_mc);
				mMaterials_mc = null;
            }
		}

		void AddCharacterView()
		{
			mCharacter_mc = new CharacterView();
			// Loading runs in its own coroutine; the view stays at alpha 0 here, and ShowAfterCard
			// later calls ZoomOut on it.
			UnityUtils.StartCoroutine(mCharacter_mc.Show(mBeforeCard.Id, false));
			mAsset_mc.addChild(mCharacter_mc);
			mCharacter_mc.ResizeToScreenSize(1f);
			mCharacter_mc.y = LayoutUtils.STAGE_H * 0.5f;
			mCharacter_mc.alpha = 0;
		}

		// レベルアップ.
		void AddLevelUp(Action completeCallback)
		{
			// The panel's completion callback is what ends ShowLevelUp's wait.
			mLevelUp_mc = new PowerUpViewLevelUp(mPowerUpResult.Level, mPowerUpResult.EXPProgress, mPowerUpResult.NextLevelEXP, () => 
				{
					completeCallback();
				});
			mAsset_mc.addChild(mLevelUp_mc);
            mLevelUp_mc.StartAnimation();
		}

        void RemoveLevelUp()
		{
			if (mLevelUp_mc != null)
			{
				mLevelUp_mc.Destroy();
				mAsset_mc.removeChild(mLevelUp_mc);
				mLevelUp_mc = null;
            }
		}

		// スキルレベルアップ.
		void AddLevelUpSkill(ImmutableBeforeAfterModel<int> skillLevel, bool isCombo, Action completeCallback)
		{
			// Clearing the level-up panel and any earlier skill panel makes the combo-skill panel
			// replace the primary one instead of stacking on it.
			RemoveLevelUp();
			RemoveLevelUpSkill();
			mLevelUpSkill_mc = new PowerUpViewLevelUpSkill(skillLevel, isCombo, () =>
				{
					completeCallback();
				});
			mAsset_mc.addChild(mLevelUpSkill_mc);
            mLevelUpSkill_mc.StartAnimation();
        }

		void RemoveLevelUpSkill()
		{
		   if (mLevelUpSkill_mc != null)
		   {
				mLevelUpSkill_mc.Destroy();
				mAsset_mc.removeChild(mLevelUpSkill_mc);
				mLevelUpSkill_mc = null;
			}
		}

		// スキル育成失敗.
		void AddLevelUpSkillFailure(Action completeCallback)
		{
			RemoveLevelUp();
			RemoveLevelUpSkill();
			mLevelUpSkillFailure_mc = new PowerUpViewLevelUpSkillFailure(() =>
				{
					completeCallback();
				});
			mAsset_mc.addChild(mLevelUpSkillFailure_mc);
            mLevelUpSkillFailure_mc.StartAnimation();
        }

		void RemoveLevelUpSkillFailure()
		{
		   if (mLevelUpSkillFailure_mc != null)
		   {
				mLevelUpSkillFailure_mc.Destroy();
				mAsset_mc.removeChild(mLevelUpSkillFailure_mc);
				mLevelUpSkillFailure_mc = null;
			}
		}

		// 結果判定.
		void AddSuccessDegree(Action completeCallback)
		{
			// Unlike the other panels, StartAnimation is not called here, so only its callback or
			// a skip tap ends ShowDegree.
			mDegree_mc = new PowerUpViewDegree(mPowerUpResult.SuccessDegree, mPowerUpResult.Coefficient, () => { completeCallback(); });
			mAsset_mc.addChild(mDegree_mc);
		}

		void RemoveSuccessDegree()
		{
			if (mDegree_mc != null)
			{
				mDegree_mc.Destroy();
				mAsset_mc.removeChild(mDegree_mc);
				mDegree_mc = null;
            }
		}

		/// <summary>
		/// Only the thumbnail is destroyed; the mBeforeCard_mc container itself is not removed
		/// here.
		/// </summary>
		void RemoveBeforeCard()
		{
			if (mCardThumb_mc != null)
			{
				mCardThumb_mc.Destroy();
				mCardThumb_mc = null;
			}
		}

		/// <summary>
		/// Runs both at the end of the sequence and again in Destroy; every Remove method except
		/// RemoveSkipButtonArea null-checks and clears its field, so a second pass skips those
		/// views.
		/// </summary>
		void RemoveAllViews()
		{
			RemoveBeforeCard();
			RemoveMaterials();
			RemoveLevelUp();
			RemoveSuccessDegree();
			RemoveSkipButtonArea();
			RemoveLevelUpSkill();
			RemoveLevelUpSkillFailure();
			UnityEngine.Object.Destroy(mBackEffect_go);
		}

		//-------------------------------
		// 各シーン.
		//-------------------------------
		// 育成前カードの表示
		IEnumerator ShowBeforeCard()
		{
			// isSkip records a tap during this scene, and the tap also sets isDone so any wait
			// ends at once.
			bool isSkip = false;
			bool isDone = false;
			UIButton btn = CreateSkipButton(() =>
			{
				isSkip = true;
				isDone = true;
            });

			AudioManager.PlayAudioEvent("sfx_sys037");
			// Fades in over 0.7 s while the scale drops from 4 to 1 over 0.4 s.
			FadeIn(mBeforeCard_mc, 0.7f, 0f, false, "linear");
            Scale(mBeforeCard_mc, 4);
			ScaleTo(mBeforeCard_mc, 1, 0.4f, 0, false, "easeInOutExpo");
			mMagicBg_mc.alpha = 1;

			yield return new WaitForSeconds(0.7f);

			mBackEffect_go = ParticleFactory.CreatePowerUpBeforeBack(CameraHelper.Back3DLayer);

			AudioManager.PlayAudioEvent("sfx_sys039");
			yield return new WaitForSeconds(0.1f);

			// A tap during the first 0.8 s means the materials are never created.
			if (!isSkip)
			{
				AudioManager.PlayAudioEvent("sfx_sys038");
				// The complete callback fires when the last material reaches the centre.
				AddMaterials(
					() => {  },
					() => { isDone = true; }
				);

				// A tap during the spiral also ends this wait; the materials stay on screen until
				// ShowAfterCard removes them.
				while (!isDone)
				{
					yield return null;
				}

				// The 0.7 s hold is dropped if the wait ended by a tap.
				if (!isSkip)
				{
					yield return new WaitForSeconds(0.7f);	
				}
			}
			else
			{
				isDone = true;
			}
			btn.Destroy();
			yield return null;
		}

		// 育成後のカード表示
		IEnumerator ShowAfterCard()
		{
			// Clears what ShowBeforeCard left behind before the card shrinks.
			RemoveMaterials();
			UnityEngine.Object.Destroy(mBackEffect_go);
			yield return new WaitForSeconds(0.1f);

			bool isDone = false;
			UIButton btn = CreateSkipButton(() =>
			{
				isDone = true;
			});

			FadeOut(mBeforeCard_mc, 0.1f, 0f, false, "linear");
			// The card fades and shrinks to 0 over 0.1 s; when that ends, the degree's sound plays
			// and the character zooms out over 0.2 s, and the end of the zoom sets isDone. A tap
			// ends the wait early, but these tween callbacks still run.
			ScaleTo(mBeforeCard_mc, 0, 0.1f, 0, false, "easeInExpo").OnComplete(() =>
			{
				PlayPowerUpSE(mPowerUpResult.SuccessDegree);
				mCharacter_mc.ZoomOut(0.2f).OnComplete(() => { isDone = true; });
				});
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		/// <summary>
		/// FAILURE deliberately plays nothing; a value not listed here logs an error.
		/// </summary>
		private static void PlayPowerUpSE(PowerUpDegree degree)
		{
			switch (degree)
			{
				case PowerUpDegree.NORMAL:
					AudioManager.PlayAudioEvent("sfx_sys029");
					break;
				case PowerUpDegree.SUCCESS:
					AudioManager.PlayAudioEvent("sfx_sys030");
					break;
				case PowerUpDegree.EXCELLENT:
					AudioManager.PlayAudioEvent("sfx_sys031");
					break;
				case PowerUpDegree.MARVELOUS:
					AudioManager.PlayAudioEvent("sfx_sys032");
					break;
				case PowerUpDegree.FAILURE:
					// 要求されていないのでなにもしない
					break;
				default:
					Debug.LogError("Invalid degree.");
					break;
			}
		}

		// 結果判定まで.
		IEnumerator ShowDegree()
		{
			bool isDone = false;
			UIButton btn = CreateSkipButton( () =>
			{
				isDone = true;
			});

			AddSuccessDegree( () =>
			{
				isDone = true;
			});
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		// レベルアップ.
		IEnumerator ShowLevelUp()
		{
			bool isDone = false;
			UIButton btn = CreateSkipButton(() =>
			{
				isDone = true;
			});

			// 上限到達していたら何もしない.
			if (mPowerUpResult.Level.Before >= mBeforeCard.MaxLevel)
			{
				isDone = true;
			}
			else
			{
				AddLevelUp(() =>
				{
					isDone = true;
				});
			}
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		// スキルレベルアップ.
		IEnumerator ShowLevelUpSkill()
		{
			bool isDone = false;
			UIButton btn = CreateSkipButton(() =>
			{
				isDone = true;
			});
			// Primary skill: isCombo is false.
			if (mPowerUpResult.IsPrimarySkillLevelUp)
			{
				AddLevelUpSkill(mPowerUpResult.PrimarySkillLevel, false, () =>
				{
					isDone = true;
				});
			}
			else
			{
				isDone = true;
			}
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		// コンボスキルレベルアップ.
		IEnumerator ShowLevelUpComboSkill()
		{
			bool isDone = false;
			UIButton btn = CreateSkipButton(() =>
			{
				isDone = true;
			});
			// Combo skill: uses SecondarySkillLevel and isCombo is true.
			if (mPowerUpResult.IsSecondarySkillLevelUp)
			{
				AddLevelUpSkill(mPowerUpResult.SecondarySkillLevel, true, () =>
				{
					isDone = true;
				});
			}
			else
			{
				isDone = true;
			}
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		// スキル育成失敗.
		IEnumerator ShowLevelUpSkillFailure()
		{
			// isDone starts true for any degree except FAILURE, so the loop exits at once, though
			// a button is still made and destroyed.
			bool isDone = mPowerUpResult.SuccessDegree != PowerUpDegree.FAILURE;
			UIButton btn = CreateSkipButton(() =>
			{
				isDone = true;
			});
			if (!isDone)
			{
				AddLevelUpSkillFailure(() =>
				{
					isDone = true;
				});
			}
			while (!isDone)
			{
				yield return null;
			}
			btn.Destroy();
			yield return null;
		}

		//-------------------------------
		// イベントハンドラ.
		//-------------------------------
		void SkipAnimation()
        {
			RemoveAllViews();
			mCompleteCallback(this);
		}


        //-------------------------------
        // 補助.
        //-------------------------------
        UIButton CreateSkipButton(Action callback)
		{
            // Every button wraps the same shared area, which is why each scene destroys its button
            // before the next scene makes one.
            var btn_mc = new UIButton(mSkipButtonArea_mc, (sender) =>
			{
				callback();
            });
			return btn_mc;
		}
	}

	/// <summary>
	/// One material card that spirals from the rim into a centre point, with a tribe particle
	/// following it.
	/// </summary>
	public class PowerUpAnimationViewMaterial : AppDisplayObjectContainer
	{
		public CardThumbnail CardThumbnail { get; private set; }
		public ImmutableCardModel Card { get; private set; }

		int mIndex;
		float mAngle;
		float mRadius;
		float mCurrentRadius;
		float mCurrentScale;
		Vector2 mCenter;
		float mScale;
		Routine mRoutine;

		GameObject mParticle_go;

		public PowerUpAnimationViewMaterial(ImmutableCardModel card) : base()
		{
			this.Card = card;
			alpha = 0f;

			AddChildren();
			Layout();
		}

		public override void Destroy()
		{
			this.CardThumbnail.Destroy();
			mRoutine.Stop();

			UnityEngine.Object.Destroy(mParticle_go);

			base.Destroy();
		}

		public void StartAnimation(int index, float startAngle, float radius, Vector2 center, float scale, Action<int> completeCallback)
		{
			mIndex = index;
			mAngle = startAngle;
			mRadius = radius;
			mCenter = center;
			mScale = scale;

			mCurrentRadius = mRadius;
			mCurrentScale = mScale;

			// v runs from 1 to 0 over 1.4 s, and the start grows 0.2 s per index, so later cards
			// lag behind. Each update turns the card through (1-v)×720 degrees, two full turns in
			// all, while radius and scale shrink in proportion to v. For example, at v = 0.5 with
			// a start of -90 the angle is 270 and the card sits at half the radius.
			TweenRoutine tween = Routine.Tween(Tween.Create(1, 0, 1.4f, mIndex * 0.2f, Easing.easeInQuad)
					.OnUpdate((v) => 
					{
						mAngle = startAngle + (1 - v) * 360 * 2;
						mCurrentRadius = mRadius * v;
						mCurrentScale = mScale * v;
						Update();
					})
					.OnComplete(() => 
					{ 
						completeCallback(index);
					})
					.OnStart(() => { FadeIn(this, 0.3f); })
				);

			// Keeping the tween in mRoutine is what lets Destroy stop it.
			mRoutine = Routine.Serial(
				tween
			);
			UnityUtils.StartCoroutine(mRoutine);
		}

		void AddChildren()
		{
			AddAsset();

			this.CardThumbnail = CardThumbnail.Create();
            this.CardThumbnail.Update(Card, CardSort.LEVEL);
            // A -90 offset centres the thumbnail on this container's origin, so the x and y set in
            // Update mark the card's centre.
            this.CardThumbnail.x = -90f;
            this.CardThumbnail.y = -90f;
            this.CardThumbnail.StatusHidden = true;

			mAsset_mc.addChild(CardThumbnail);

			Scale(mAsset_mc, LayoutUtils.MIN_SCALE);
		}

		void Update()
		{
		   // Converts degrees to radians. For example, angle -90, radius 320 and centre (480, 320)
		   // give x = 480 and y = 0.
		   float r = mAngle / 360f * (float)Math.PI * 2;
		   x = (float)Math.Cos(r) * mCurrentRadius + mCenter.x;
		   y = (float)Math.Sin(r) * mCurrentRadius + mCenter.y;

		   Scale(this, mCurrentScale);
		   UpdateParticle();
		}

		void UpdateParticle()
		{
			// The particle is created on the first update at the converted world position and then
			// moved to follow the card.
			Vector3 position = CameraHelper.ToWorld(x, y, CameraHelper.Back3D.GetComponent<Camera>());
			if (mParticle_go == null)
			{
				mParticle_go = ParticleFactory.CreatePowerUpMaterialParticle(Card.Tribe, position, CameraHelper.Back3DLayer);
			}
			mParticle_go.transform.localPosition = position;
        }
	}

    public class PowerUpAnimationViewMaterials : AppDisplayObjectContainer
	{
		List<PowerUpAnimationViewMaterial> mMaterials;

		public PowerUpAnimationViewMaterials(List<ImmutableCardModel> materials) : base()
		{
			AddChildren(materials);
			Layout();
		}

		public override void Destroy()
		{
			mMaterials.ForEach((mat_mc) => 
				{
					mat_mc.Destroy();
				});
			base.Destroy();
		}

		public void StartAnimation(Action<PowerUpAnimationViewMaterials> startCallback, Action<PowerUpAnimationViewMaterials> completeCallback)
		{
			Vector2 center = new Vector2(LayoutUtils.STAGE_W * 0.5f, LayoutUtils.STAGE_H * 0.5f);
			int index = 0;
			// All cards share one start angle, radius and scale and differ only by their start
			// delay, which grows with index.
			float radius = center.y * 1.0f;
			float scale = 2;
			float startAngle = -90;
			mMaterials.ForEach((mat_mc) =>
				{
					mat_mc.StartAnimation(index++, startAngle, radius, center, scale, (materialIndex) =>
					{
						// Both checks run on completion. With one material, the complete callback
						// runs first and then the start callback in the same call; with an empty
						// list neither is ever called.
						if (materialIndex == mMaterials.Count - 1)
						{
							// 最終インデックスが再生完了したら.
							completeCallback(this);
						}
						if (materialIndex == 0)
						{
							// 最初が再生開始したら.
							startCallback(this);
						}
					});

				});
		}

		void AddChildren(List<ImmutableCardModel> materials)
		{
			// Creates mAsset_mc directly instead of loading an asset.
			mAsset_mc = new AppDisplayObjectContainer();
			addChild(mAsset_mc);

			this.mMaterials = new List<PowerUpAnimationViewMaterial>();
			foreach (ImmutableCardModel card in materials)
			{
				PowerUpAnimationViewMaterial mat_mc = new PowerUpAnimationViewMaterial(card);
				mAsset_mc.addChild(mat_mc);
				this.mMaterials.Add(mat_mc);
			}
		}
    }
}
