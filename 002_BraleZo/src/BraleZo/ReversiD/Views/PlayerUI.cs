/*
 * Builds and runs the player's half of the battle screen. The parts are a SWF background, a
 * blinking background effect, an HP bar, skill status icons, four status panels and a container
 * for up to four back-stage pieces. The constructor stores itself in the static Instance and swaps
 * the four "st" placeholders in the asset for PieceStatus panels at the same spots.
 * AddBackStagePiece puts a piece in a slot and links it to the status panel and voice id of that
 * slot through two dictionaries, which the show, blink and removal methods later read. Most
 * actions return IEnumerator routines built with Routine2 that the caller must run. Dispose
 * destroys the pieces and HP bar and clears Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using pumpkin.events;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Skills;
using BraleZo.ReversiD.Presentations;

using UnityEngine;

namespace BraleZo.ReversiD.Views
{
	public class PlayerUI : DisplayObjectContainer, IBattleUI
	{
		/// <summary>
		/// バックステージピースのX座標リスト（バックステージで書くと見通しが悪くなるため退避させたもの）
		/// </summary>
		public static readonly List<int> BSPieceLoc = new List<int> { -374, -125, 124 , 374 };

		/// <summary>
		/// Piece UIがBGの上下左右の端とピッタリ合わないように
		/// </summary>
		static int margin = 10;

		/// <summary>
		/// Set by the constructor and cleared by Dispose; it is typed as IBattleUI, so Dispose
		/// casts back to PlayerUI to reach the piece list.
		/// </summary>
		public static IBattleUI Instance { get; private set; }

		// BG
		public MovieClip Bg { get; private set; }

		// BG明滅
		private PlayerBackgroundEffect blinkBg;

		// Backステージ
		public DisplayObjectContainer BackStage { get; private set; }

		//  ステータス表示
		public List<PieceStatus> StatusDisplays { get; private set; }

		// HP的な
		public HpBar Hpbar { get; private set; }

		// スキルアイコン
		public SkillIcon_Status Icon_status { get; private set; }

		// ステータス表示やHPの部分をインスタンス配列に入れておいて考えたかった。
		private readonly Dictionary<IBackStagePiece, PieceStatus> pieceToStatus;

		/// <summary>
		/// An empty or null voice id means ShowPiece plays no voice for that piece.
		/// </summary>
		private readonly Dictionary<IBackStagePiece, string> pieceToVoiceId;

		// 接続待ちの文字
		private readonly DisplayObject waitingOpponentLabel;

		// コンテンツのエミッター範囲 的な
		private DisplayObject rangeGuide;

		/// <summary>
		/// Holds the starting positions of the background parts, so TranslateBG always offsets from
		/// these values and never adds to earlier moves.
		/// </summary>
		private Dictionary<DisplayObject, Vector2> defaultPos = new Dictionary<DisplayObject, Vector2>();

		internal PlayerUI()
		{
			// Instance is assigned before anything else, so it already points at this object while
			// the children are being built.
			Instance = this;

			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerUI");
			asset.name = "asset";
			this.name = "PlayerUI";

			this.addChild(asset);

			// ブラー
			blinkBg = PlayerBackgroundEffect.Create();
			this.addChild(blinkBg);
			// blinkBg is registered here so TranslateBG moves it together with Bg.
			defaultPos.Add(blinkBg, new Vector2(blinkBg.x, blinkBg.y));


			// 各BSピースと対応させておきたくて
			pieceToStatus = new Dictionary<IBackStagePiece, PieceStatus>();
			pieceToVoiceId = new Dictionary<IBackStagePiece, string>();

			// BackStage is still null at this point, so this call only creates the empty piece
			// list.
			RemoveBackStagePieceAll();

			Hpbar = HpBar.Create();
			this.addChild(Hpbar);
			Hpbar.SetPosition(-503f, -348f);

			// backstage
			BackStage = new DisplayObjectContainer();
			BackStage.name = "backstage";
			this.addChild(BackStage);

			// UI
			Bg = asset.getChildByName<MovieClip>("bg");
			Bg.width = Bg.width + 2;
			defaultPos.Add(Bg, new Vector2(Bg.x, Bg.y));

			// ステータス表示部に収まるように
			Icon_status = SkillIcon_Status.Create ();
			Icon_status.name = "status_icons";
			Icon_status.y = -430;
			// Index 0 puts the icons below every child added before them.
			this.addChildAt(Icon_status, 0);

			// Range(1, 4) yields 1 to 4, so the placeholders "st1" to "st4" are looked up; list
			// index n-1 is the panel for slot n-1.
			StatusDisplays = Enumerable.Range(1, 4).Select(i =>
			{
				var sm = asset.getChildByName<MovieClip>(string.Format("st{0}", i++));
				var Display = new PieceStatus();
				Display.x = sm.x;
				Display.y = sm.y;
				Display.name = "status" + i;

				this.addChild(Display);

				// The placeholder only gives a position; it is hidden and removed once the panel
				// has copied its x and y.
				sm.visible = false;
				asset.removeChild(sm);

				return Display;
			}).ToList();

			waitingOpponentLabel = asset.getChildByName("waitingOp");
			waitingOpponentLabel.visible = false;

			rangeGuide = asset.getChildByName("rangeGuide");
		}

		public static PlayerUI Create()
		{
			var playerUI = new PlayerUI();
			playerUI.name = "playerUI";
			// Adds the UI to the overlay layer, so a PlayerUI built only through the constructor
			// is not shown.
			UniSWFUtils.AddToDisplayList(playerUI, true, Layer.OVERLAY);
			return playerUI;
		}
		
		public Env Env
		{
			set
			{
				// The enum value is cast to int and used as the frame number of the background
				// clip.
				Bg.gotoAndStop((int)value);
				blinkBg.Env = value;
			}
		}

		private float _slide = 0f;
		public float Slide
		{
			get
			{
				return _slide;
			}
			set
			{
				_slide = value;
				// y moves 290 × scaleX per unit of Slide; for example, scaleX 1 and Slide 0.5 give
				// Screen.height + 145. The HP bar's damage readout is then re-synced to the new
				// position.
				y = (Screen.height) + (290 * scaleX) * value;
				if (Hpbar != null)
				{
					Hpbar.SyncTotalDmgDispPos();
				}
			}
		}

		public void Reset()
		{
			RemoveBackStagePieceAll();
			Icon_status.Clear();

			StatusDisplays.ForEach(sDisp =>
			{
				sDisp.Reset();
			});
			// Undoes the darkening that Lose applies through colorTransform.
			colorTransform = new Color(1f, 1f, 1f);
		}

		public static void Dispose()
		{
			if (Instance == null)
			{
				return;
			}

			var playerUI = Instance as PlayerUI;
			if (playerUI != null && playerUI.backStagePieces != null)
			{
				playerUI.backStagePieces.ForEach(bs => bs.Destroy());
			}

			// This must run before Instance is cleared, because DestroyHpBar reaches the bar
			// through Instance.
			DestroyHpBar();

			Instance = null;
		}

		public static void DestroyHpBar()
		{
			if (Instance != null && Instance.Hpbar != null)
			{
				Instance.Hpbar.Destroy();
			}
		}

		//================================
		// State COMMAND
		//================================
		public IEnumerator AddProtection(ProtectionType type, bool isCounter)
		{
			// The four protection commands hand the routine over to the HP bar unchanged.
			return Hpbar.AddProtection(type, isCounter);
		}

		public IEnumerator RemoveProtection()
		{
			return Hpbar.RemoveProtection();
		}

		public IEnumerator AddKeepProtection(ISkill skill)
		{
			return Hpbar.AddKeepProtection(skill);
		}

		public IEnumerator RemoveKeepProtection(ISkill skill)
		{
			return Hpbar.RemoveKeepProtection(skill);
		}

		public IEnumerator AddUndeadEffect(ISkill skill)
		{
			// The undead commands have no visual effect on this side; each routine ends on its
			// first step.
			yield break;
		}

		public IEnumerator RemoveUndeadEffect(ISkill skill)
		{
			yield break;
		}

		public IEnumerator RefreshUndeadEffect()
		{
			yield break;
		}

		//================================
		// BackStageAction
		//================================
		public List<IBackStagePiece> backStagePieces;

		public IList<IBackStagePiece> BackStagePieces
		{
			get
			{
				// コーラー側で配列を操作されたくないので、リードオンリーで
				return backStagePieces.AsReadOnly();
			}
		}

		public IBackStagePiece GetBackStagePieceByUqID(string uqid)
		{
			return backStagePieces.FirstOrDefault(p => p.CardUqId == uqid);
		}

		public IBackStagePiece AddBackStagePiece(Region region, string cardID, string voiceID, string uqid, Tribe tribe, bool isLeader, bool isHelper, int lv, string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary, string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary, int atk, float buffBonus, float debuffBonus,  int emptySlotIndex)
		{
			// 空きがない時はそもそも呼ぶなよ。
			if (emptySlotIndex == -1)
			{
				// Returns null when there is no free slot, and nothing is created.
				return null;
			}

			var piece = BackStagePiece.Create(uqid, cardID, region, Tribe.DRAGON, skillUqId_primary);
			// The slot index chooses x from BSPieceLoc (0 to 3), and y is fixed at -207; the same
			// index chooses the status panel below.
			piece.SetPosition(BSPieceLoc[emptySlotIndex], -207);
			piece.name = uqid;
			piece.Tribe = tribe;
			piece.IsLeader = isLeader;
			piece.IsHelper = isHelper;
			piece.UqID = uqid;
			this.BackStage.addChild(piece);
			this.backStagePieces.Add(piece);

			// ステータス初期化
			var sDisp = StatusDisplays[emptySlotIndex];
			sDisp.Tribe = tribe;
			sDisp.Lv = lv;
			sDisp.Atk = atk;
			sDisp.BaseATK = atk;
			sDisp.SetBonus(buffBonus, ExpressionType.BONUS);
			sDisp.SetBonus(debuffBonus, ExpressionType.PENALTY);
			// The target bonuses start at the values SetBonus has just shown.
			sDisp._targetBuffBonus = buffBonus;
			sDisp._targetDebuffBonus = debuffBonus;
			sDisp.UqID = uqid;
			// The panel stays hidden and fully transparent until ShowPiece runs its Show routine.
			sDisp.visible = false;
			sDisp.alpha = 0f;

			// ShowPiece and StopBlinkBSSkillIcon index this dictionary directly, so a piece that
			// was not added here throws KeyNotFoundException there.
			pieceToStatus[piece] = sDisp;
			// ボイス
			pieceToVoiceId[piece] = voiceID;

			sDisp.ResetSkillIcon();
			// A skill level of 0 or less leaves that icon slot empty after the reset.
			if (0 < skillLv_primary)
			{
				sDisp.SetSkillIcon(skillID_primary, skillLv_primary, true);
			}
			if (0 < skillLv_secondary)
			{
				sDisp.SetSkillIcon(skillID_secondary, skillLv_secondary, false);
			}

			return piece;
		}

		public IEnumerator ShowPieceByCardUqId(string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice)
		{
			var piece = GetBackStagePieceByUqID(cardUqId);
			return ShowPiece(piece, reqPopupAnim, delay, withSE, withRichVoice);
		}

		public IEnumerator ShowPiece(IBackStagePiece piece, bool reqPopupAnim, float delay, bool withSE, bool withVoice = true)
		{
			// Lazy builds the routine only when it starts, so the status and voice lookups read
			// the dictionaries at that moment.
			return Routine2.Lazy(() =>
			{
				return Routine2.Parallel
					(
						piece.Show(reqPopupAnim ? delay : 0f, reqPopupAnim, withSE),
						Routine2.Then(
							reqPopupAnim ? 0.7f : 0f,
							pieceToStatus[piece].Show(reqPopupAnim)
						),
						withVoice && string.IsNullOrEmpty(pieceToVoiceId[piece]) == false ?
							((ApplicationSettings.IsGameModeFirstPlay && piece.CharaID == "g809b") ?
								Routine2.Func(() =>
								{
									// In first-play mode this one character id plays a fixed audio
									// event instead of its normal battle voice.
									AudioManager.PlayAudioEvent("g809b_onDeck2", false);
								})
							:
								Routine2.Func(() =>
								{
									AudioUtils.PlayBattleVoice(pieceToVoiceId[piece], "onDeck");
								})
							)
						:
							Routine2.Empty()
					);
			});
		}

		public IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true)
		{
			// Piece i gets a delay of i × AppearGraduation; for example, 0.1 gives 0, 0.1, 0.2 and
			// 0.3 seconds. The delay applies only when reqPopupAnim is true.
			var p = BackStagePieceAnimationParams.Instance;
			return Routine2.Lazy(() =>
			{
				return Routine2.Parallel(backStagePieces.Select((piece, i) =>
				{
					var routine = ShowPiece(piece, reqPopupAnim, i * p.AppearGraduation, withSE, withVoice);
					// After the first piece with a non-empty voice id, withVoice turns false, so
					// at most that one piece speaks. Pieces before it have empty ids and play
					// nothing anyway.
					withVoice = withVoice && string.IsNullOrEmpty(pieceToVoiceId[piece]);
					return routine;
				}));
			});
		}

		public IBackStagePiece GetBackStagePieceBySkillUqId(string skillUqId)
		{
			return backStagePieces.FirstOrDefault(bs => bs.SkillUqId_Primary == skillUqId);
		}

		public void RemoveBackStagePieceAll()
		{
			// A new list replaces the old one instead of clearing it, and this step runs even when
			// BackStage is null.
			backStagePieces = new List<IBackStagePiece>(4);

			if (BackStage == null)
			{
				return;
			}

			// Every child is removed and loses its mouse-down listeners, but only children that
			// are IBackStagePiece get destroyed.
			BackStage.getAllChildren<DisplayObject>().ForEach(piece =>
			{
				BackStage.removeChild(piece);
				piece.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				var p = piece as IBackStagePiece;
				if (p != null)
				{
					p.Destroy();
				}
			});
		}

		public void RemoveBackStagePiece(string uqid)
		{
			// Returning early on an empty list also skips hiding the status panel.
			if (backStagePieces.Count == 0)
			{
				return;
			}

			var piece = GetBackStagePieceByUqID(uqid);
			if (piece != null)
			{
				var obj = piece as DisplayObject;
				if (obj != null)
				{
					obj.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				}
				backStagePieces.Remove(piece);
				piece.Destroy();
			}

			// The panel is found by UqID, so it is hidden even when no piece with that id was
			// found.
			var sDisp = StatusDisplays.FirstOrDefault(p => p.UqID == uqid);
			if (sDisp != null)
			{
				sDisp.Hide();
			}
		}

		public IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true)
		{
			// 対象のID以外ロック
			IBackStagePiece targetPiece = null;
			// Every piece except the match is locked; the match is unlocked and returned, or null
			// is returned if no piece matches.
			backStagePieces.ForEach(p =>
			{
				if (p.CardUqId != uqid)
				{
					p.Lock(useIcon);
				}
				else
				{
					targetPiece = p;
					p.UnLock();
				}
			});

			return targetPiece;
		}

		public void UnLockPieces()
		{
			backStagePieces.ForEach(p => p.UnLock());
		}

		public IEnumerator StartBlinkBS(BattleUIAction state)
		{
			// The label is the lowercased enum name, for example HP25 becomes "hp25".
			var frameLabel = state.ToString().ToLower();

			// 二回目以降はDAMAGE_HEAVYの場合は演出スキップ（systemCallが飛んでも演出が変わらないように）
			if (state == BattleUIAction.DAMAGE_HEAVY && (blinkBg.PlayingName == BattleUIAction.HP25.ToString().ToLower() || blinkBg.PlayingName == BattleUIAction.HP50.ToString().ToLower()))
			{
				return Routine2.Empty();
			}

			return Routine2.Func(() =>
			{
				blinkBg.Show(frameLabel);
			});
		}

		public void StopBlinkBS()
		{
			blinkBg.InitFrame();
		}

		public void TranslateBG(float dx, float dy)
		{
			// The keys are copied to a list before the loop, and each position is the stored
			// default plus the offset; calling (5, 0) twice leaves the parts 5 to the right.
			var keys = defaultPos.Keys.ToList();
			keys.ForEach(disp =>
			{
				var pos = defaultPos[disp] + new Vector2(dx, dy);

				disp.x = pos.x;
				disp.y = pos.y;
			});
		}

		public Vector2 GuideRange
		{
			get
			{
				// Returns the guide's screen position, or zero when the asset has no "rangeGuide"
				// child.
				return rangeGuide != null ? localToGlobal(new Vector2(rangeGuide.x, rangeGuide.y)) : Vector2.zero;
			}
		}

		public IEnumerator ShowEffect(string frameLabel)
		{
			return Routine2.Func(() =>
			{
				BattleUIParticle.Create(frameLabel, PlayerType.PLAYER);
			});
		}

		public IEnumerator ShowEffectQuarter(string frameLabel, DisplayObject target)
		{
			return Routine2.Func(() =>
			{
				BattleUIParticle.CreateQuarter(frameLabel, PlayerType.PLAYER, target);
			});
		}

		public void StopBlinkBSSkillIcon()
		{
			// Only BackStage children of type BackStagePiece are visited, and each must have an
			// entry in pieceToStatus.
			BackStage.getAllChildren<BackStagePiece>().ForEach(piece =>
			{
				pieceToStatus[piece].StopBlinkSkillIcon();
			});
		}

		public void StartBlinkBSSkillIcon(string bsPieceUqID)
		{
			var piece = GetBackStagePieceByUqID(bsPieceUqID);
			if (piece == null)
			{
				Debug.LogWarningFormat("BackStagePiece[{0}] missing!", bsPieceUqID);
				return;
			}

			// A piece found in the list might still have no status panel, so the dictionary is
			// checked before use.
			if(pieceToStatus.Keys.Contains(piece))
			{
				pieceToStatus[piece].StartBlinkBSSkillIcon();
			}
		}

		public IEnumerator SetATKBonus(Dictionary<PieceStatus, float> bonus, ExpressionType type)
		{
			// The bonus dictionary must hold every status panel, or the indexer throws. Panels
			// whose bonus has not changed get an empty routine.
			return Routine2.Parallel(StatusDisplays.Select(sDisp =>
			{
				if (sDisp.IsATKBonusChanged(bonus[sDisp], type) == true)
				{
					return sDisp.SetATKBonus(bonus[sDisp], 0f, type);
				}
				else
				{
					return Routine2.Empty();
				}
			}).ToArray());
		}

		public IEnumerator AddAuraDisplay(string auraID, string auraUqId)
		{
			// リーダー指定があったとしても見つからない事も有り得る
			// 自然回復といった敵ターンのリーダー指定とか
			var bsPiece = GetBackStagePieceBySkillUqId(auraUqId);
			if (bsPiece == null)
			{
				return Routine2.Empty();
			}
			var bsPieceContainer = bsPiece as DisplayObjectContainer;

			// 自分の持ち場に合わせてずらす
			var skillNameText = SkillDisplayFactory.CreateSkillName(auraID, SkillNameDisplayStyle.BOARD, null);
			bsPiece.AddAuraNameDisplay(skillNameText);
			// This measures how far the name would reach past the edge of the background. For
			// example, width 300, piece x 374 and Bg width 1000 give 150 + 374 − 500 = 24. With
			// name x 0, the shift is (0 − 24 − 10) × sign(374) = −34, which pulls the name back
			// toward the centre.
			var overOffset = Math.Abs(skillNameText.width / 2f) + Math.Abs(bsPieceContainer.x) - Bg.width / 2f;
			var xPos = overOffset > 0 ?
				(Mathf.Abs(skillNameText.x) - overOffset - margin) * Math.Sign(bsPieceContainer.x)
				: 0f;
			var floating = new FloatingObject2D()
			{
				scaleY = 0f,
				scaleX = 0f,
				Location = new Vector2(xPos, -180),
				WaveHeight = 10,
			};
			floating.addChild(skillNameText);
			floating.StartFloating();


			// FlitingObjectだと揺れるのでそれ以外で
			var flitingContainer = new DisplayObjectContainer();
			var p = new Vector2(bsPieceContainer.x, bsPieceContainer.y);
			p = bsPieceContainer.parent.localToGlobal(p);
			flitingContainer.x = p.x;
			flitingContainer.y = p.y;
			flitingContainer.addChild(floating);
			Overlay2DCamera.AddToDisplayList(flitingContainer, true, Layer.CONTENT);

			// 効果のイメージテキスト
			var effectText = SkillEffectName.Create(auraID);
			// The chained assignment scales scaleY by 0.8, then copies that value into scaleX.
			effectText.scaleX = effectText.scaleY *= 0.8f;
			effectText.x = Screen.width / 2f;
			// The effect text sits in the horizontal centre of the screen, 294 × fluidScale above
			// the piece's global y.
			effectText.y = bsPieceContainer.parent.localToGlobal(new Vector2(bsPieceContainer.x, bsPieceContainer.y)).y - 294 * UniSWFUtils.fluidScale;

			// The order is: zoom in the name, show the aura and play the effect text together;
			// then run AuraDispInsertProcess, which is read only when reached; then wait 0.7, fade
			// the name over 0.2 and destroy it.
			return Routine2.Serial(
				Routine2.Parallel(
					BasicAnimation.ZoomUp(floating, 0f, 1f, 0f, 0.2f, 0.4f),
					Routine2.Func(bsPiece.ShowAura),
					Routine2.Func(() => UnityUtils.StartCoroutine(effectText.PlayOneShoot(0f)))
				),
				Routine2.Lazy(() => AuraDispInsertProcess),
				Routine2.Serial
				(
					Routine2.Then(0.7f, Tween.Create(1f, 0f, 0.2f, 0f, Easing.easeInOutExpo).OnUpdate(v => floating.alpha = v).ToRoutine()),
					Routine2.Func(floating.Destroy)
				)
			);
		}

		/// <summary>
		/// A routine assigned here before AddAuraDisplay reaches its second step runs between the
		/// aura's appearance and its fade-out.
		/// </summary>
		public System.Collections.IEnumerator AuraDispInsertProcess = Routine2.Empty();

		public void HideAuraDisplayAll()
		{
			if (backStagePieces == null)
			{
				return;
			}

			backStagePieces.ForEach(bs =>
			{
				bs.HideAura();
			});
		}

		public IEnumerator Win()
		{
			return Routine2.Parallel(BackStagePieces.Select(piece => piece.Win()));
		}

		public IEnumerator Lose()
		{
			// Every piece's lose animation, the shake and a 4-second darkening from full
			// brightness to 0.3 all run at the same time.
			return Routine2.Parallel(
				Routine2.Parallel(BackStagePieces.Select(piece => piece.Lose())),
				Bibrate(),
				Tween.Create(1f, 0.3f, 4f, 0f, Easing.easeOutExpo).OnUpdate(v =>
				{
					colorTransform = new Color(v, v, v);
				}).ToRoutine()
			);
		}

		/// <summary>
		/// Strength drops from 5 by 0.05 each frame, so the shake lasts about 100 frames. y stays
		/// between Screen.height and Screen.height plus twice the strength, and at the end is set
		/// to Screen.height.
		/// </summary>
		private System.Collections.IEnumerator Bibrate()
		{
			var initY = Screen.height;
			var t = 0f;
			var strength = 5f;
			while (strength > 0f)
			{
				y = initY + Mathf.Cos(t) * strength + strength;
				strength -= 0.05f;
				t += 1.1f;
				yield return null;
			}
			y = initY;
		}

		public void ShowWaitingOpponent()
		{
			// Alpha starts at 0, so the blink fades the label in instead of flashing it to full
			// opacity.
			waitingOpponentLabel.alpha = 0f;
			waitingOpponentLabel.visible = true;
			Blink.StartBlink(waitingOpponentLabel, 2f, 0.6f, 1f, (disp, alp) =>
			{
				disp.alpha = alp;
			}, BlinkType.SOFT);
		}

		public void HideWaitingOpponent()
		{
			waitingOpponentLabel.visible = false;
			// Hiding the label does not end the blink, so the blink is stopped here as well.
			Blink.StopBlink(waitingOpponentLabel);
		}
	}
}
