/*
 * Builds and drives the player's battle HUD: background and blink effect, HP bar, four backstage
 * card slots with status panels, skill/aura effects and win/lose animations. The constructor loads
 * the SWF asset, swaps its slot placeholders for status displays and registers itself as the
 * static Instance. Pieces are added per slot index, and each piece is linked to that slot's status
 * display and voice ID through two dictionaries. Most actions return IEnumerator routines built
 * with Routine2, so the caller runs and sequences them. Dispose tears down pieces and the HP bar
 * and clears Instance.
 */
using pumpkin.display;
using pumpkin.events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

using UnityEngine;

namespace BraleZo.ReversiD.Battles.Views
{
	public class PlayerUI : DisplayObjectContainer, IBattleUI
	{
		
		/// <summary>
		/// Horizontal gap in pixels kept between an aura name label and the background edge when
		/// the label is pulled inward.
		/// </summary>
		static int margin = 10;
		
		/// <summary>
		/// X positions of the four backstage slots, indexed by the slot index given to
		/// AddBackStagePiece; every piece shares the y of -207.
		/// </summary>
		public static readonly List<int> BSPieceLoc = new List<int>() { -374, -125, 124, 374 };

		public static PlayerUI Create ()
		{
			var artwork = new PlayerUI();
			artwork.name = "playerUI";
			artwork.AddToDisplayList(true, Layer.OVERLAY);
			return artwork;
		}
		
		PlayerBackgroundEffect blinkBg;

		public MovieClip Bg { get; private set; }

		public DisplayObjectContainer BackStage { get; private set; }

		public List<BackStageStatusDisplay> StatusDisplays { get; private set; }

		/// <summary>
		/// Map each added piece to its slot's status display and its voice ID; ShowPiece and the
		/// skill icon blink methods look pieces up here.
		/// </summary>
		readonly Dictionary<IBackStagePiece, BackStageStatusDisplay> pieceToStatus;
		readonly Dictionary<IBackStagePiece, string> pieceToVoiceId;

		/// <summary>
		/// ダメージ・回復とか増減するスキルによるゲージ増減表示。
		/// </summary>
		public SkillIcon_Status Icon_status { get; private set; }

        public static PlayerUI Instance { get; private set; }

		/// <summary>
		/// Rest positions of the background clips, recorded once in the constructor so TranslateBG
		/// offsets from them rather than adding up shifts.
		/// </summary>
		Dictionary<DisplayObject, Vector2> defaultPos = new Dictionary<DisplayObject, Vector2>();

		/// <summary>
		/// チャレンジマッチ時に対面が終わったのを待っているときに表示するやつ
		/// </summary>
		readonly DisplayObject waitingOpponentLabel = null;
		DisplayObject rangeGuide = null;

		public HpBar Hpbar { get; private set; }

		internal PlayerUI()
		{
			// The newest instance replaces any earlier one as Instance, which the static Dispose
			// and DestroyHpBar act on.
			Instance = this;
			var asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PLAYER_UI, "playerUI");
			asset.name = "asset";
			name = "PlayerUI";
			addChild (asset);

			blinkBg = PlayerBackgroundEffect.Create();
			addChild (blinkBg);

			defaultPos.Add(blinkBg, new Vector2(blinkBg.x, blinkBg.y));
			
			pieceToStatus = new Dictionary<IBackStagePiece, BackStageStatusDisplay> ();
			pieceToVoiceId = new Dictionary<IBackStagePiece, string> ();

			// BackStage is still null here, so this call only creates the empty piece list and
			// returns early.
			RemoveBackStagePieceAll ();

			Hpbar = HpBar.Create();
			addChild (Hpbar);
			Hpbar.SetPosition(-503, -348);

			BackStage = new DisplayObjectContainer ();
			BackStage.name = "backstage";
			addChild (BackStage);
			
			Bg = asset.getChildByName<MovieClip> ("bg");
			Bg.width += 2;
			defaultPos.Add(Bg, new Vector2(Bg.x, Bg.y));
			
			Icon_status = SkillIcon_Status.Create ();
			Icon_status.name = "status_icons";
			Icon_status.y = -430;
			// Inserted at index 0 so the status icons draw behind the asset and every later child.
			addChildAt (Icon_status, 0);

			// Each placeholder clip st1..st4 is swapped for a BackStageStatusDisplay at the same
			// coordinates, so list index 0..3 lines up with the slot index used for BSPieceLoc.
			StatusDisplays = Enumerable.Range (1, 4).Select (i =>
			{
				var st = asset.getChildByName<MovieClip>(string.Format("st{0}", i++));

				var display = new BackStageStatusDisplay ();
				display.x = st.x;
				display.y = st.y;

				display.name = "status" + i;
				
				addChild (display);

				st.visible = false;
				asset.removeChild (st);

				return display;
			}).ToList ();
			
			waitingOpponentLabel = asset.getChildByName("waitingOp");
			waitingOpponentLabel.visible = false;
			
			rangeGuide = asset.getChildByName("rangeGuide");
		}

		public Common.Env Env
		{
			set
			{
				// The environment enum's integer value is used directly as the background frame
				// number.
				Bg.gotoAndStop((int) value);
				blinkBg.Env = value;
			}
		}

		float _slide;

		public float Slide
		{
			get
			{
				return _slide;
			}
			set
			{
				_slide = value;
				// Places the UI relative to the screen bottom: a value of 0 puts it at
				// Screen.height, and with scaleX 1 a value of -1 raises it by 290 to Screen.height
				// - 290.
				y = Screen.height + 290 * scaleX * value;

				//HPバーと総ダメージ計算のy座標がなぜか合わないので、Slide呼ばれるタイミングで毎回同期
				if(Hpbar != null)
				{
					Hpbar.SyncTotalDmgDispPos();
				}
			}
		}

		public void Reset()
		{
			RemoveBackStagePieceAll();
			Icon_status.Clear ();
			StatusDisplays.ForEach (sDisp => { sDisp.Reset(); });
			// Restores full brightness after Lose has dimmed the UI to 0.3.
			colorTransform = new UnityEngine.Color(1f, 1f, 1f);
		}

		public static void Dispose() 
		{
            if (Instance == null) return;
			
			var pui = Instance as PlayerUI;
			if (pui != null && pui.backStagePieces != null)
			{
				pui.backStagePieces.ForEach(bs => { bs.Destroy(); });
			}
			
			DestroyHpBar();

			Instance = null;
		}

		public static void DestroyHpBar()
		{
			if(Instance != null && Instance.Hpbar != null)
			{
				Instance.Hpbar.Destroy();
			}
		}

		public IEnumerator AddProtection(Common.ProtectionType type, bool isCounter)
		{
			return Hpbar.AddProtection(type, isCounter);
		}

		public IEnumerator RemoveProtection()
		{
			return Hpbar.RemoveProtection();
		}

		public IEnumerator AddKeepProtection(Skills.ISkill skill)
		{
			return Hpbar.AddKeepProtection(skill);
		}

		public IEnumerator RemoveKeepProtection(Skills.ISkill skill)
		{
			return Hpbar.RemoveKeepProtection(skill);
		}

		/// <summary>
		/// The undead effect routines finish at once without doing anything.
		/// </summary>
		public IEnumerator AddUndeadEffect(Skills.ISkill skill)
		{
			yield break;
		}

		public IEnumerator RemoveUndeadEffect(Skills.ISkill skill)
		{
			yield break;
		}

		public IEnumerator RefreshUndeadEffect()
		{
			yield break;
		}

		#region バックスタックエリアの表示とか操作に関する処理

		public List<IBackStagePiece> backStagePieces;

		public IList<IBackStagePiece> BackStagePieces
		{
			get
			{
				return backStagePieces.AsReadOnly();
			}
		}

		public IBackStagePiece GetBackStagePieceByUqID (string uqid)
		{
			return backStagePieces.FirstOrDefault (p => p.CardUqId == uqid);
		}

		public IBackStagePiece AddBackStagePiece (Common.Region region, string cardID, string voiceID, string uqid, Common.Tribe tribe, bool isLeader, bool isHelper, int lv, string skillID_primary, int skillLv_primary, int skillLvMax_primary, string skillUqId_primary, string skillID_secondary, int skillLv_secondary, int skillLvMax_secondary, int atk, float buffBonus, float debuffBonus, int emptySlotIndex)
		{
			// A slot index of -1 means no free slot, so nothing is created and null is returned.
			if (emptySlotIndex == -1)
				return null;

			var piece = BackStagePiece.Create (uqid, cardID, region, Common.Tribe.DRAGON, skillUqId_primary);

			// The slot index picks both the x position from BSPieceLoc and, below, the matching
			// status display.
			piece.SetPosition(BSPieceLoc[emptySlotIndex], -207);

			piece.name = uqid;

			// Tribe is assigned after creation, replacing the fixed value passed to Create.
			piece.Tribe = tribe;
			piece.IsLeader = isLeader;
			piece.IsHelper = isHelper;

			piece.UqID = uqid;

			BackStage.addChild(piece);

			backStagePieces.Add(piece);

			var display = StatusDisplays [emptySlotIndex];
			display.Initialize(uqid, tribe, lv, atk, buffBonus, debuffBonus);
			
			pieceToStatus [piece] = display;

			pieceToVoiceId [piece] = voiceID;

			display.ResetSkillIcon ();

			// A skill icon is only set for a level above zero; the final flag marks primary (true)
			// versus secondary (false).
			if (skillLv_primary > 0)
			{
				display.SetSkillIcon (skillID_primary, skillLv_primary, true);
			}
			if (skillLv_secondary > 0)
			{
				display.SetSkillIcon (skillID_secondary, skillLv_secondary, false);
			}

			return piece;
		}

		public IEnumerator ShowPieceByCardUqId (string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice)
		{
			var target = GetBackStagePieceByUqID (cardUqId);

			return ShowPiece (target, reqPopupAnim, delay, withSE, withRichVoice);
		}

		public IEnumerator ShowPiece (IBackStagePiece piece, bool reqPopupAnim, float delay, bool withSE, bool withVoice = true)
		{
			// Lazy defers building the routine until it runs, so the dictionary lookups use the
			// state at that moment.
			return Routine2.Lazy(delegate ()
			{
				// Runs three parts together: the piece appears (its delay applies only with the
				// popup animation), its status display shows 0.7 seconds later when animated, and
				// the deploy voice plays if enabled and the piece has a voice ID, with a separate
				// audio event for one CharaID during first play.
				return Routine2.Parallel (
					piece.Show (reqPopupAnim ? delay : 0, reqPopupAnim, withSE),
					Routine2.Then(reqPopupAnim ? 0.7f : 0f,
						pieceToStatus [piece].Show (reqPopupAnim)),
					(withVoice && !string.IsNullOrEmpty (pieceToVoiceId [piece])) ?
						((Common.ApplicationSettings.IsGameModeFirstPlay && piece.CharaID == "g809b") ? 
							Routine2.Func(() => { AudioManager.PlayAudioEvent("g809b_onDeck2"); })
							: Routine2.Func (() => {
							AudioUtils.PlayBattleVoice (pieceToVoiceId [piece], "onDeck");
						}))
                        : Routine2.Empty()
                );
			});
		}

		public IEnumerator ShowAllPieces (bool reqPopupAnim, bool withSE, bool withVoice = true)
		{
			var p = BackStagePieceAnimationParams.Instance;
			return Routine2.Lazy (delegate() {
				// Pieces appear staggered by i * AppearGraduation, so with a graduation of 0.1 the
				// third piece waits 0.2.
				return Routine2.Parallel(backStagePieces.Select((piece, i) => {
					var r = ShowPiece (piece, reqPopupAnim, i * p.AppearGraduation, withSE, withVoice);
					// After a piece with a non-empty voice ID is reached during enumeration, every
					// later piece is shown with voice off, so at most one voice plays.
					withVoice = withVoice && string.IsNullOrEmpty (pieceToVoiceId [piece]); // 自身の音声 > コスト1音声以外はいくら何でも被り過ぎだからねぇ
					return r; 
				}));
			});
		}

		public IBackStagePiece GetBackStagePieceBySkillUqId(string skillUqId)
		{
			return backStagePieces.FirstOrDefault(bs => bs.SkillUqId_Primary == skillUqId);
		}

		public void RemoveBackStagePieceAll ()
		{
			// Recreated with capacity 4 to match the four slots.
			backStagePieces = new List<IBackStagePiece>(4);
			if(BackStage == null)
			{
				return;
			}
			// Children are copied to a list first so removing them while iterating is allowed.
			BackStage.getAllChildren<DisplayObject>().ToList().ForEach (piece => {
				BackStage.removeChild(piece);
				piece.removeAllEventListeners(MouseEvent.MOUSE_DOWN);
				var bs = piece as IBackStagePiece;
				if(bs != null) bs.Destroy();
			});
		}

		public void RemoveBackStagePiece(string uqid)
		{
			// An empty piece list returns here, which also skips hiding the status display.
			if (this.backStagePieces.Count == 0)
				return;
			
			var piece = GetBackStagePieceByUqID (uqid);

			if (piece != null)
			{
				// UIを持っているっぽいので、削除時に一緒に消さないとバグる
				var displayObj = piece as DisplayObject;
				if (displayObj != null)
					displayObj.removeAllEventListeners (MouseEvent.MOUSE_DOWN);

				backStagePieces.Remove (piece);
				piece.Destroy ();
			}

			// The status display is looked up by UqID on its own, so it is hidden whenever one
			// matches, even if no piece matched.
			var status = StatusDisplays.FirstOrDefault (sDisp => { return sDisp.UqID == uqid; });
			if (status != null)
			{
				status.Hide ();
			}
		}

		/// <summary>
		/// Locks every piece whose CardUqId differs and unlocks the match, which is returned, or
		/// null if none matches; other pieces are locked through their ICanPrevent cast.
		/// </summary>
		public IBackStagePiece LockPiecesExcept(string uqid, bool useIcon = true)
		{
			IBackStagePiece targetPiece = null;
			backStagePieces.ForEach(p => {
				if(p.CardUqId != uqid)
				{
					var prevent = p as ICanPrevent;
					prevent.Lock(useIcon);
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
			backStagePieces.ForEach(p =>
			{
				p.UnLock ();
			});
		}

		/// <summary>
		/// BackStagePieceのuqidと、confusedUqIdを比較して、confusedUqIDと一致してたら混乱エフェクト表示。しなかったらエフェクト削除。
		/// </summary>
		public IEnumerator UpdateConfuseEffect(List<string> confusedUqId)
		{
			// Each piece either starts its confuse routine or clears confusion, and all of them
			// run in parallel.
			return Routine2.Parallel(backStagePieces.Select(bs =>
			{
				if(confusedUqId.Any(uqid => { return uqid == bs.CardUqId; }))
				{
					return bs.Confuse();
				}
				else
				{
					return Routine2.Func(bs.ClearConfusion);
				}
			}));
		}

		public void HideConfuseEffect()
		{
			backStagePieces.ForEach(bs => { bs.ClearConfusion(); });
		}

		#endregion

		public IEnumerator StartBlinkBS (Common.BattleUIAction state)
		{
			// The frame label is the lowercase enum name, such as hp25 for HP25.
			var frameLabel = state.ToString ().ToLower ();
			// Heavy damage does not replace a low-HP blink that is already playing (hp25 or hp50),
			// so the warning stays on screen.
			if (state == Common.BattleUIAction.DAMAGE_HEAVY &&
				(blinkBg.PlayingName == Common.BattleUIAction.HP25.ToString().ToLower () ||
				blinkBg.PlayingName == Common.BattleUIAction.HP50.ToString().ToLower ()))
				return Routine2.Empty ();
			
			return Routine2.Func(() =>
			{
				blinkBg.Show (frameLabel);
			});
		}

		public void StopBlinkBS ()
		{
			blinkBg.InitFrame ();
		}

		public void TranslateBG(float dx, float dy)
		{
			// Sets each clip to its recorded rest position plus the offset; calling twice with (5,
			// 0) leaves it at +5, not +10.
			defaultPos.ToList ().ForEach (kvp => {
				var disp = kvp.Key;
				var dest = kvp.Value +  new Vector2(dx, dy);
				disp.x = dest.x;
				disp.y = dest.y;
			});
		}
		
		public Vector2 GuideRange
		{
			get
			{
				// Global position of the range guide clip, or Vector2.zero if the asset has none.
				return rangeGuide != null ? localToGlobal(new Vector2(rangeGuide.x, rangeGuide.y)) : Vector2.zero;
			}
		}
		
		public IEnumerator ShowEffect(string frameLabel)
		{
			// The particle is created when the routine runs, not when this method is called.
			return Routine2.Func(()=>
			{
				BattleUIParticle.Create(frameLabel, Common.PlayerType.PLAYER);
			});
		}
		
		public IEnumerator ShowEffectQuarter(string frameLabel, DisplayObject target)
		{
			return Routine2.Func(() =>
			{
				BattleUIParticle.CreateQuarter(frameLabel, Common.PlayerType.PLAYER, target);
			});
		}



		public void StopBlinkBSSkillIcon()
		{
			// Only BackStagePiece children are visited, and each must have an entry in
			// pieceToStatus.
			BackStage.getAllChildren<BackStagePiece>()
			.ForEach(piece => { pieceToStatus[piece].StopBlinkSkillIcon(); });
        }

		public void StartBlinkBSSkillIcon(string bsPieceUqID)
		{
			var piece = GetBackStagePieceByUqID(bsPieceUqID);
			if (piece == null)
			{
				Debug.LogWarning(string.Format("BackStagePiece[{0}] missing!", bsPieceUqID));
				return;
			}

			if (pieceToStatus.Keys.Contains(piece))
			{
				pieceToStatus[piece].StartBlinkBSSkillIcon();
			}
		}

		/// <summary>
		/// キーの卓で指定した枚数分のATKボーナスを、値の卓で指定した値で増減させる。
		/// </summary>
		public IEnumerator SetATKBonus(Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type)
		{
			// Only entries whose bonus actually changes are animated; the rest contribute empty
			// routines.
			return Routine2.Parallel(bonus.Select(kvp =>
			{
				var status = kvp.Key;
				var value = kvp.Value;
				if(status.IsATKBonusChanged(value, type))
				{
					return status.SetATKBonus(value, 0f, type);
				}
				else
				{
					return Routine2.Empty();
				}
			}));
		}
		
		public IEnumerator AddAuraDisplay(string auraID, string auraUqId)
		{
			var bs = GetBackStagePieceBySkillUqId(auraUqId);

			if (bs == null)
			{
				return Routine2.Empty();
			}

			var floating = new FloatingObject2D();
			var bsDispObj = bs as DisplayObjectContainer;
			SkillDisplayFactory.CreateSkillNameAndIcon(auraID, SkillNameDisplayStyle.BOARD, auraName => 
			{
				bs.AddAuraNameDisplay(auraName);
				// How far the label's outer edge would reach past the background's half-width: for
				// width 200, piece x 374 and Bg width 800 this is 100 + 374 - 400 = 74.
				float dispNameXMax = Math.Abs(auraName.width / 2) + Math.Abs(bsDispObj.x) - Bg.width / 2;	// 座標計算はごちゃる
				// When the label overflows, it is pulled back by the overflow plus margin toward
				// the piece's side; for piece x 124 the overflow is -176, so the offset stays 0.
				float corrected = dispNameXMax > 0 ? (Mathf.Abs(auraName.x) - dispNameXMax - margin) * Math.Sign(bsDispObj.x) : 0;

				// The label starts at scale 0 and ZoomUp below grows it to full size.
				floating.scaleX = floating.scaleY = 0;
				floating.Location = new Vector2(corrected, -180f);
				floating.WaveHeight = 10f;
				floating.addChild(auraName);
				floating.StartFloating();

				var container = new DisplayObjectContainer();
				// The container is placed at the piece's global position so the label floats above
				// it in the overlay camera.
				var pos = new Vector2(bsDispObj.x, bsDispObj.y);
				pos = bsDispObj.parent.localToGlobal(pos);
				container.x = pos.x;
				container.y = pos.y;
                container.addChild(floating);
                Overlay2DCamera.AddToDisplayList(container, true, Layer.CONTENT);
            });
			
			var effectText = SkillEffectName.Create(auraID);
			// Both scales become 0.8 of the current scaleY.
			effectText.scaleX = effectText.scaleY = effectText.scaleY * 0.8f;
			effectText.x = Screen.width / 2f;
			effectText.y = bsDispObj.parent.localToGlobal(new Vector2(bsDispObj.x, bsDispObj.y)).y - 294 * UniSWFUtils.fluidScale;

			// Order: zoom the label in, show the aura and play the effect text together, then run
			// AuraDispInsertProcess, then after 0.7 seconds fade the label out over 0.2 seconds
			// and destroy it.
			return Routine2.Serial(
				Routine2.Parallel (
					BasicAnimation.ZoomUp(floating, 0, 1f, 0, 0.2f, 0.4f),
					Routine2.Func(bs.ShowAura),
					Routine2.Func(() => { UnityUtils.StartCoroutine(effectText.PlayOneShoot()); })
				),
				Routine2.Lazy(() => { return AuraDispInsertProcess; }),
				Routine2.Serial(
					Routine2.Then(0.7f, Tween.Create(1f, 0f, 0.2f, 0, Easing.easeInOutExpo).OnUpdate(v => { floating.alpha = v; }).ToRoutine()),
					Routine2.Func (floating.Destroy)
				)
			);
		}

		/// <summary>
		/// Public so other code can set an extra step before the fade; AddAuraDisplay reads it
		/// lazily at the time that step runs.
		/// </summary>
		public IEnumerator AuraDispInsertProcess = Routine2.Empty();

		public void HideAuraDisplayAll()
		{
			if(backStagePieces == null)
			{
				return;
			}
			backStagePieces.ForEach(bs =>
			{
				bs.HideAura();
			});
		}



		#region スキルエフェクトの再生

		public IEnumerator Win()
		{
			return Routine2.Parallel(BackStagePieces.Select(piece => piece.Win()));
		}

		public IEnumerator Lose()
		{
			// Pieces play their lose animation while the UI shakes and dims from brightness 1 to
			// 0.3 over 4 seconds.
			return Routine2.Parallel (
				Routine2.Parallel(BackStagePieces.Select(piece => piece.Lose())),
				Bibrate(),
				Tween.Create(1f, 0.3f, 4f, 0, Easing.easeOutExpo).OnUpdate(v => { colorTransform = new UnityEngine.Color(v, v, v); }).ToRoutine()
			);
		}

		IEnumerator Bibrate()
		{
			int initY = Screen.height;
			float t = 0, strength = 5;
			while(strength > 0)
			{
				// The offset cos(t) * strength + strength stays between 0 and 2 * strength, so the
				// UI only dips below its base; the first frame sits at +10.
				y = initY + Mathf.Cos(t) * strength + strength;
				// Strength drops 0.05 each frame from 5, so the shake lasts about 100 frames
				// before y is restored.
				strength -= 0.05f;
				t += 1.1f;
				yield return null;
			}
			y = initY;
		}
		public void ShowWaitingOpponent()
		{
			// Alpha is zeroed before the label is made visible so it fades in through the blink
			// instead of flashing at full opacity.
			waitingOpponentLabel.alpha = 0;
			waitingOpponentLabel.visible = true;
			
			Blink.StartBlink(waitingOpponentLabel, 2f, 0.6f, 1f, (disp, alp) =>
			{
				disp.alpha = alp;
			});
		}

		public void HideWaitingOpponent()
		{
			waitingOpponentLabel.visible = false;
			Blink.StopBlink(waitingOpponentLabel);
		}

		public IEnumerator CurseEffect(string targetUqId, int curseDamage, int curseAmount)
		{
			var target = GetBackStagePieceByUqID(targetUqId);
			// A missing piece is logged and an empty routine is returned so the caller's sequence
			// can go on.
			if( target == null)
			{
				UnityEngine.Debug.LogError(string.Format("the backstage piece uqid<{0}> is not found.", targetUqId));
				return Routine2.Empty();
			}

			return target.Curse(curseDamage, curseAmount);
		}

		#endregion

	}
}
