/*
 * Builds and drives the opponent's half of the battle HUD. It pulls named clips out of one SWF
 * asset, re-parents them under this container and switches their frames through setters for
 * environment, mode, tribe and text. The constructor registers the static Instance and sets up a
 * nested boss frame: the outer clip holds the y offset and clip rect, the inner clip takes
 * position and scale, and the boss image sits inside. Boss materials load asynchronously in
 * DrawBoss and their ids go into a static list so Destroy can unload them. Backstage pieces are
 * placed by slot index and then shown, locked, confused or cursed through IBackStagePiece, while
 * protection calls are forwarded to the HpBar.
 */
using UnityEngine;
using pumpkin.display;
using BraleZo.ReversiD.Assets;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Skills;
using System.Linq;
using pumpkin.events;
using BraleZo.ReversiD.Battles.Presentations;
using TouchScript.Gestures;
using pumpkin.text;
using System;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Battles.Views
{
	public class EnemyUI : DisplayObjectContainer, IBattleUI
	{
		#region const
		private static readonly float STAGE_WIDTH     = 1024;
		private static readonly float IMAGE_WIDTH     = 1024;
		private static readonly float IMAGE_HEIGHT    = 256;
		private static readonly float DRAWABLE_IMAGE_HEIGHT = 250f;
		/// <summary>
		/// The boss image is scaled by 1024/820 ≈ 1.249, so BossDefaultSize makes it about 1278.8 ×
		/// 319.7 units.
		/// </summary>
		private static readonly float SCALE           = STAGE_WIDTH / 820f;
		private static readonly float DEFAULT_Y       = -97f;
		#endregion
		
		/// <summary>
		/// Static, so it is shared by every instance and outlives one. DrawBoss appends ids to it
		/// and DestroyBoss unloads and clears them.
		/// </summary>
		private static List<string> _bossId = new List<string>();
		public static EnemyUI Instance { get; private set;}
		private List<IBackStagePiece> backStagePieces;
		private readonly MovieClip asset;
		/// <summary>
		/// X coordinate for each backstage slot index, 74 units apart. An emptySlotIndex outside
		/// 0–3 makes AddBackStagePiece throw ArgumentOutOfRangeException.
		/// </summary>
		private readonly List<int> pieceX = new List<int>() { -466, -392, -318, -244 };
		/// <summary>
		/// Maps each piece clip to its primary skill uqid. AddAuraDisplay uses it to find the piece
		/// for an aura.
		/// </summary>
		private readonly Dictionary<MovieClip, string> pieceToSkillUqId = new Dictionary<MovieClip, string>();

		/// <summary>
		/// Read-only wrapper over the current list, so callers see later additions and removals but
		/// cannot change the list.
		/// </summary>
		public IList<IBackStagePiece> BackStagePieces { get { return backStagePieces.AsReadOnly(); } }
		// Boss
		public MovieClip Boss { get; private set; }
		private readonly MovieClip bossFrame_outer;
		private readonly MovieClip bossFrame_inner;
		private MovieClip bossName;

		private MovieClip bg;
		private MovieClip bgLower;
		private MovieClip bsPlaceHolder;
		private EnemyBackgroundEffect backstageBgEffect;
		private EnemyOverlayEffect overlayEffect;
		private EnemyOverlayEffect backstageOverlayEffect;
	
		
		private MovieClip giveupChild;

		private MovieClip stageName;

		private MovieClip bossName_bg;

		private MovieClip icon;
		/// <summary>
		/// Design-time positions of the clips moved out of the asset. The Position setter offsets
		/// each one from its stored value.
		/// </summary>
		private Dictionary<DisplayObject, Vector2> defaultPos = new Dictionary<DisplayObject, Vector2>();
		private DisplayObject rangeGuide;
		public MovieClip MenuBtn { get; private set; }
		public SkillIcon_Status Icon_status { get; private set; }
		public TapGesture MenuHitArea { get; private set; }
		private float _slide;
		public HpBar Hpbar { get; private set; }

		/// <summary>
		/// Order matters: backStagePieces must exist before the rest runs, and the Env assignment
		/// at the end needs bg, bgLower, MenuBtn, the three effects and bsPlaceHolder to be set up
		/// already.
		/// </summary>
		internal EnemyUI() : base()
		{
			EnemyUI.Instance = this;
			this.name = "EnemyUI";
			RemoveBackStagePieceAll();

			this.asset = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_ENEMY_UI, "enemyUI");
			this.addChild(this.asset);

			// Fits the 1024-wide art to the screen; for example, a 2048-pixel-wide screen gives a
			// scale of 2.
			float rate = Screen.width / IMAGE_WIDTH;
			scaleY = scaleX = rate;

			this.bg = this.asset.getChildByName<MovieClip>("bg");
			this.bg.width += 2f;
			
			this.backstageBgEffect = EnemyBackgroundEffect.Create();
			this.backstageBgEffect.name = "backstageBgEffect";
			this.addChild (this.backstageBgEffect);
			
			//----------------------------------------------------
			this.Boss = this.asset.getChildByName<MovieClip>("bossMC");
			// Outer frame carries the default y offset and the clip rect from DrawRect. Inner
			// frame receives BossPosition and BossScale, so those never disturb the cropping.
			this.bossFrame_outer = new MovieClip();
			this.bossFrame_outer.name = "bossFrame_outer";
			this.bossFrame_inner = new MovieClip();
			this.bossFrame_inner.name = "bossFrame_inner";
			this.bossFrame_outer.addChild(this.bossFrame_inner);
			this.bossFrame_inner.addChild(this.Boss);
			//原始ContainerRect的位置
			this.Boss.x = -IMAGE_WIDTH / 2;
			this.addChild(this.bossFrame_outer);
			//----------------------------------------------------
			
			this.bsPlaceHolder =  this.asset.getChildByName<MovieClip> ("bsPlaceHolder");
			this.addChild (this.bsPlaceHolder);
			
			
			this.MenuBtn = this.asset.getChildByName<MovieClip>("giveup");
			this.MenuBtn.mouseChildrenEnabled = false;
			this.addChild(this.MenuBtn);
			defaultPos.Add(this.MenuBtn, new Vector2(this.MenuBtn.x, this.MenuBtn.y));
			
			
			this.bgLower = this.asset.getChildByName<MovieClip>("bgLower");
			this.addChild(this.bgLower);
			defaultPos.Add(this.bgLower, new Vector2(this.bgLower.x, this.bgLower.y));
			
			this.overlayEffect = EnemyOverlayEffect.Create();
			this.overlayEffect.name = "overlayEffect";
			this.addChild(this.overlayEffect);
			
			this.backstageOverlayEffect = EnemyOverlayEffect.Create();
			this.backstageOverlayEffect.name = "backstageOverlayEffect";
			this.addChild(this.backstageOverlayEffect);
			
			this.Hpbar = HpBar.Create();
			this.Hpbar.name = "Hpbar";
			this.addChild(this.Hpbar);
			
			this.Hpbar.SetPosition(-503f, 130f);
			
			//bossName
			this.bossName_bg = this.asset.getChildByName<MovieClip>("bossName");
			this.bossName_bg.gotoAndStop(1);
			this.addChild(this.bossName_bg);
			defaultPos.Add(this.bossName_bg, new Vector2(this.bossName_bg.x, this.bossName_bg.y));
			this.bossName = this.bossName_bg.getChildByName<MovieClip>("tx");
			
			this.stageName = this.asset.getChildByName<MovieClip>("stageName");
			
			this.addChild(this.stageName);
			
			this.icon = this.asset.getChildByName<MovieClip>("enemyIcon");
			this.addChild(this.icon);
			
			//桌面布局中的Icon
			this.Icon_status = SkillIcon_Status.Create();
			Icon_status.y = 235;
			addChild(Icon_status);
			
			//menu touch area
			var area = GameObject.Find("menuHitArea");
			if (area == null) {
				Debug.LogError("menu hit area's not found");
			} else {
				MenuHitArea = area.GetComponent<TapGesture>();
			}
			
			StatusDisplays = new List<BackStageStatusDisplay>();
			
			pieceToSkillUqId = new Dictionary<MovieClip, string>();
			rangeGuide = asset.getChildByName("rangeGuide");
			// Setting Env here also caches giveupChild, which EnableMenu and DisableMenu rely on.
			this.Env = Env.HEAVEN;

		}

		public static EnemyUI Create() {
			var e = new EnemyUI ();
			e.name = "enemyUI";
			UniSWFUtils.AddToDisplayList(e, true, Layer.OVERLAY); // fpsの上に表示できる
			return e;
		}

		/// <summary>
		/// Moves the whole container up in proportion to its own scale and fades the boss. For
		/// example, scaleX 2 and value 0.5 give y = −120 and boss alpha 0.5. The HP bar then
		/// re-syncs its damage display to the new position.
		/// </summary>
		public float Slide
		{
			get { 
				return _slide;
			}
			set { 
				_slide = value;
				this.y = -120 * this.scaleX * value;
				this.Boss.alpha = 1f - value;
				if (this.Hpbar != null) this.Hpbar.SyncTotalDmgDispPos ();
			}
		}
	
		/// <summary>
		/// Restores the boss to the scaled art size, the default frame offset and full opacity.
		/// </summary>
		private void BossDefaultSize()
		{
			this.Boss.width = IMAGE_WIDTH * SCALE;
			this.Boss.height = IMAGE_HEIGHT * SCALE;
			this.bossFrame_outer.y = DEFAULT_Y;
			this.Boss.alpha = 1f;
		}
		
		public GameMode Mode {
			set { 
				// Icon frame 2 is for PVP and frame 1 for every other mode.
				this.icon.gotoAndStop(value == GameMode.PVP ? 2 : 1);
			}
		}
		
		/// <summary>
		/// The enum's integer value is used directly as the frame number in every
		/// environment-dependent clip, so those clips' timelines must line up with the enum.
		/// </summary>
		public Env Env {
			set { 
				this.bg.gotoAndStop((int)value);
				this.bgLower.gotoAndStop((int)value);
				
				this.MenuBtn.gotoAndStop( (int)value );
				
				// The menu button's first child is fetched again after its frame changes and reset
				// to frame 1, the enabled look.
				this.giveupChild = MenuBtn.getChildAt<MovieClip>(0);
				this.giveupChild.gotoAndStop(1);
				
				this.overlayEffect.Env = value;
				this.backstageBgEffect.Env = value;
				this.backstageOverlayEffect.Env = value;
				
				if (this.bsPlaceHolder != null) this.bsPlaceHolder.gotoAndStop ((int)value);
			}
		}
		
		public Vector2 BossPosition {
			set { 
				this.bossFrame_inner.x = value.x;
				this.bossFrame_inner.y = value.y;
			}
		}
		
		public Vector2 BossScale {
			set { 
					this.bossFrame_inner.scaleX = value.x;
					this.bossFrame_inner.scaleY = value.y;
			}
		}

		public Vector2 GuideRange {
			get {
				// Converts the guide clip's local position to global coordinates. Returns zero
				// when the asset has no such clip.
				return rangeGuide != null ? localToGlobal(new Vector2(rangeGuide.x, rangeGuide.y)) : Vector2.zero;
			}
		}

		public IEnumerator ShowEffect(string frameLabel) {
			return Routine.Func(() =>
			{
				BattleUIParticle.Create (frameLabel, PlayerType.OPPONENT);
				this.overlayEffect.Show(frameLabel);
			});
		}
		
		public IEnumerator StartBlinkBS(BattleUIAction state){
			// The action name in lower case is the frame label; for example, DAMAGE_HEAVY becomes
			// "damage_heavy".
			var frameLabel = state.ToString().ToLower();
			
			// Heavy-damage blinking is skipped while the backstage effect is playing the hp25 or
			// hp50 label, so that effect keeps running.
			if (state == BattleUIAction.DAMAGE_HEAVY) {
				if (
					( backstageBgEffect.PlayingName == BattleUIAction.HP25.ToString().ToLower() ) ||
					( backstageBgEffect.PlayingName == BattleUIAction.HP50.ToString().ToLower() )
				){
					return Routine2.Empty();
				}
			}
			
			return Routine.Func(() =>
			{
				this.backstageBgEffect.Show(frameLabel);
				this.backstageOverlayEffect.Show(frameLabel);
			});
		}
		
		public void StopBlinkBS(){
			this.backstageBgEffect.InitFrame();
			this.backstageOverlayEffect.InitFrame();
		}
		
		public void ResetEffect()
		{
			this.overlayEffect.InitFrame();
		}
		
		public void DrawRect() {
			// Crops the boss to a 1024 × 250 area starting at x = −512 in the outer frame's space,
			// so about 320 units of scaled height are cut to 250.
			this.bossFrame_outer.clipRect = new Rect(-IMAGE_WIDTH / 2, 0, IMAGE_WIDTH, DRAWABLE_IMAGE_HEIGHT);
		}
		
		public Vector2 Position {
			set {
				this.asset.x = value.x;
				this.asset.y = value.y;
				// Iterates over a copy of the entries, offsetting each one from its default; for
				// example, default (10, 20) plus value (5, −5) gives (15, 15). These clips were
				// re-parented out of the asset, so moving the asset alone would not move them.
				defaultPos.ToList().ForEach((kvp) => {
					var dispObj = kvp.Key;
					var pos = defaultPos[dispObj] + value;
					dispObj.x = pos.x;
					dispObj.y = pos.y;
				});
			}
		}

		public IEnumerator Die ()
		{
			// After 0.1 s, tints bg, bgLower and the menu button by using the tween's value v for
			// all three colour channels. Initialize resets them to white.
			return Routine.Serial(
				Routine.Then (0.1f,
					Routine.Tween (
						Tween.Create (
							1.0f, 
							0.5f, 1.5f, 0, Easing.easeInOutExpo
						).OnUpdate(
							(v) => { 
								this.bg.colorTransform = new Color(v, v, v);
								this.bgLower.colorTransform = new Color(v, v, v); 
								this.MenuBtn.colorTransform = new Color(v, v, v); 
							}
						)
					)
				)
			);		
		}

		/// <summary>
		/// Puts the boss back to its default size and clears the overlay effect. The white colour
		/// transforms below undo the tint applied by Die.
		/// </summary>
		public void Initialize() {
			BossDefaultSize();
			
			this.overlayEffect.InitFrame();
			
			// 明転
			this.bg.colorTransform = new Color(1.0f, 1.0f, 1.0f);
			this.asset.colorTransform = new Color(1.0f, 1.0f, 1.0f);
			this.bgLower.colorTransform = new Color(1.0f, 1.0f, 1.0f);
			this.MenuBtn.colorTransform = new Color(1.0f, 1.0f, 1.0f);
		}
		public IEnumerator DrawBoss(string bossid) {
				
			//リスト
			if (_bossId != null && _bossId.Count > 0 && _bossId.Last() == bossid) {
				yield break;
			}
			// The id is recorded before the load starts.
			_bossId.Add(bossid);
			var loadTask = AssetBundleUtils.LoadCharaMaterial (bossid, "Boss");
			// Polls once per frame until the asset bundle load finishes.
			while (loadTask.keepWaiting) {
				yield return null;
			}
			Material mat = loadTask.GetMaterial();
			UniSWFUtils.DrawMaterial(mat, Boss);
			// Drawing the material is followed by a reset of size and crop, so the new boss always
			// appears at default geometry.
			BossDefaultSize();
			DrawRect();
		}




		public Tribe BossTribe {
			set { this.bossName_bg.gotoAndStop((int)value); }
		}

		public string StageName
		{
			set
			{
				this.stageName.removeAllChildren();
				this.stageName.addChild(
					ReversidText.CreateShadowText(FontFace.MODEMIN, 34, ReversidColor.WHITE, ReversidColor.BLACK, value, TextFieldAlign.LEFT, 3, 1f, 2f));
			}
		}
		
		public string BossName {
			set { 
				this.bossName.removeAllChildren();				this.bossName.addChild(
					ReversidText.CreateShadowText(FontFace.MODEMIN, 28, ReversidColor.WHITE, ReversidColor.BLACK, value+" ", TextFieldAlign.LEFT, 3, -1f, 2f));
			}
		}

		public void Reset() {
			RemoveBackStagePieceAll();
			Icon_status.Clear();
		}

		/// <summary>
		/// Boss materials are unloaded even when no instance exists; only the HP bar teardown and
		/// clearing Instance depend on one.
		/// </summary>
		public static void Destroy ()
		{

			DestroyBoss ();
			
			
			if (Instance == null) {
				return;
			}
			
			if (Instance.Hpbar != null) {
				Instance.Hpbar.Destroy ();
			}
			Instance = null;
		}
		
		public static void DestroyHpBar () {
			
			if ((Instance != null) && (Instance.Hpbar != null)) {
				Instance.Hpbar.Destroy();
			}
		}
		
		private static void DestroyBoss ()
		{
			if (_bossId != null) {
				_bossId.ForEach ((bossid) => {
					AssetBundleUtils.UnloadCharaMaterial (bossid, "Boss");
				});
			}
			_bossId.Clear();
		}

		#region ProtectionManager
		/// <summary>
		/// Protection handling belongs to the HP bar, so Hpbar must exist when these are called.
		/// </summary>
		public IEnumerator AddProtection(ProtectionType type, bool isCounter) {
			return Hpbar.AddProtection(type, isCounter);
		}
		
		public IEnumerator RemoveProtection() {
			return Hpbar.RemoveProtection();
		}
		
		public IEnumerator AddKeepProtection(ISkill skill) {
			return Hpbar.AddKeepProtection(skill);
		}
		
		public IEnumerator RemoveKeepProtection(ISkill skill) {
			return Hpbar.RemoveKeepProtection(skill);
		}
		
		/// <summary>
		/// Undead effects have no display on this side; each call finishes immediately.
		/// </summary>
		public IEnumerator AddUndeadEffect(ISkill skill) {
			yield break;
		}
		
		public IEnumerator RemoveUndeadEffect(ISkill skill) {
			yield break;
		}
		
		public IEnumerator RefreshUndeadEffect () {
			yield break;
		}

		#endregion
		
		//menu
		public void EnableMenu() {
			this.giveupChild.gotoAndStop(1);
			this.MenuBtn.mouseEnabled = true;
		}
		
		public void DisableMenu() {
			this.giveupChild.gotoAndStop(2);
			this.MenuBtn.mouseEnabled = false;
		}

		#region AttackBonus
		/// <summary>
		/// Attack bonuses are not shown here. StatusDisplays stays the empty list created in the
		/// constructor.
		/// </summary>
		public IEnumerator SetATKBonus( Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type ) {
			return Routine.Empty();
		}
		
		public IEnumerator SetATKBonusWithEffect( Dictionary<BackStageStatusDisplay, float> bonus, ExpressionType type, BattleUIAction actionState ) {
			return Routine.Empty();
		}
		public List<BackStageStatusDisplay> StatusDisplays { get; private set; }
		#endregion
		
		/// <summary>
		/// Returns the first piece whose card uqid matches, or null when none does.
		/// </summary>
		public IBackStagePiece GetBackStagePieceByUqID(String uqid) {
			return BackStagePieces.FirstOrDefault (p => p.CardUqId == uqid);
		}
		
		public IBackStagePiece GetBackStagePieceBySkillUqId(string skillUqId) {
			return BackStagePieces.FirstOrDefault (bs => bs.SkillUqId_Primary == skillUqId);
		}

		#region BackStagePiece

		/// <summary>
		/// Only region, uqid, the primary skill uqid and emptySlotIndex shape the piece. It starts
		/// at scale 0, so it stays invisible until its Show routine runs, and its aura starts
		/// hidden.
		/// </summary>
		public IBackStagePiece AddBackStagePiece(
			Region region, 
			string cardID, 
			String voiceID, 
			string uqid,
			Tribe tribe,
			bool isLeader,
			bool isHelper,
			int lv ,
			string skillID_primary ,
			int skillLv_primary ,
			int skillLvMax_primary ,
			string skillUqId_primary ,
			string skillID_secondary ,
			int skillLv_secondary ,
			int skillLvMax_secondary ,
			int atk,
			float buffBonus,
			float debuffBonus,
			int emptySlotIndex) {
			
			var asset_bs = LinkageSWF.CreateMovieClip (LinkageSWF.BATTLE_ENEMY_UI, "enemyUI_piece");
			
			EnemyUIBsPiece b = new EnemyUIBsPiece(asset_bs, region, uqid, skillUqId_primary);
			
			this.backStagePieces.Add(b);
			
			b.name = uqid;
			this.pieceToSkillUqId.Add(b, skillUqId_primary);
			b.x = pieceX[emptySlotIndex];
			b.y = 89;
			b.scaleY = b.scaleX = 0f;
			
			this.addChild(b);
			
			b.HideAura();
			
			return b;
		}

		public IEnumerator ShowPieceByCardUqId(string cardUqId, bool reqPopupAnim, float delay, bool withSE, bool withRichVoice) {
			var targetPiece = GetBackStagePieceByUqID( cardUqId );
		
			return ShowPiece(targetPiece, reqPopupAnim, delay, withSE, withRichVoice );
		}

		public IEnumerator ShowPiece(IBackStagePiece piece, bool reqPopupAnim, float delay, bool withSE, bool withVoice = true) {
			// The delay applies only when a pop-up animation is requested; otherwise the piece
			// shows at once.
			return piece.Show(reqPopupAnim ? delay : 0f, reqPopupAnim, withSE);
		}
		
		public IEnumerator ShowAllPieces(bool reqPopupAnim, bool withSE, bool withVoice = true) {
			// Lazy builds the parallel set when it runs, not when it is requested, so it uses the
			// pieces present at that moment. Pieces start 0.27 s apart: 0, 0.27, 0.54 and 0.81 s
			// for four slots.
			return Routine2.Lazy( () => {
				return Routine2.Parallel(
					backStagePieces.Select( (piece, i) => ShowPiece(piece, reqPopupAnim, i * 0.27f, withSE, withVoice) )
				);
			});
		}

		public void RemoveBackStagePieceAll() {
			if (backStagePieces == null) {
				backStagePieces = new List<IBackStagePiece>(4);
			} else {
				// Iterates over a copy because RemoveBackStagePiece removes from the live list.
				var tmpList = new List<IBackStagePiece>(backStagePieces);
				tmpList.ForEach(p => RemoveBackStagePiece(p.CardUqId));
				backStagePieces = new List<IBackStagePiece>(4);
			}
		}

		/// <summary>
		/// Removes and destroys the first piece with this card uqid. An unknown uqid is ignored.
		/// </summary>
		public void RemoveBackStagePiece(string uqid) {
			var targetPiece = backStagePieces.FirstOrDefault(p => p.CardUqId == uqid);
			if (targetPiece == null) return;
			this.backStagePieces.Remove(targetPiece);
			targetPiece.Destroy();
		}
		#endregion

		#region Aura
		public IEnumerator AddAuraDisplay(string auraID, string auraUqId) {
			var id = auraUqId;
			// Searches the display children for a piece whose mapped primary skill uqid equals the
			// aura uqid. Returns an empty routine whether or not a piece is found.
			var targetPiece = UniSWFUtils.getAllChildren<EnemyUIBsPiece>(this).FirstOrDefault(mc => mc != null && pieceToSkillUqId.ContainsKey(mc) && pieceToSkillUqId[mc] == id);
			if (targetPiece == null) return Routine.Empty();
			
			targetPiece.ShowAura();
			
			return Routine.Empty();
		}

		public void HideAuraDisplayAll() {
		}
		#endregion

		#region sakusei

		/// <summary>
		/// Locks every piece except those matching the uqid, which are unlocked. Returns the last
		/// match, or null when nothing matches.
		/// </summary>
		public IBackStagePiece LockPiecesExcept(String uqid, bool useIcon=true) {
			IBackStagePiece targetPiece = null;
			this.backStagePieces.ForEach(p => {
				if (p.CardUqId != uqid) {
					p.Lock (useIcon);
				} else {
					targetPiece = p;
					p.UnLock ();
				}
			});
			return targetPiece;
		}

		public void UnLockPieces() {
			this.backStagePieces.ForEach(p => p.UnLock ());	
		}
		
		
		public IEnumerator UpdateConfuseEffect (List<string> confusedUqId)
		{
			// Pieces listed in confusedUqId run their Confuse routine and every other piece clears
			// its confusion; all run in parallel.
			return Routine2.Parallel (BackStagePieces.Select(bs =>
				confusedUqId.Any (uqid => uqid == bs.CardUqId) ? bs.Confuse() : Routine2.Func(bs.ClearConfusion)
			));
		}

		public void HideConfuseEffect() {
			this.backStagePieces.ForEach (bs => bs.ClearConfusion());
		}
		
		public IEnumerator CurseEffect(string targetUqId, int curseDamage, int curseAmount) {
			// This uqid marks a curse with no target, so nothing is shown.
			if(targetUqId == "NullSkillDef")
			{
				return Routine2.Empty();
			}

			IBackStagePiece piece = GetBackStagePieceByUqID(targetUqId);
			// A missing piece only logs an error and returns an empty routine, so the battle
			// sequence continues.
			if (piece == null) {
				Debug.LogError ("the backstage piece uqid<"+targetUqId+"> is not found.");
				return Routine2.Empty ();
			}
			
			return piece.Curse(curseDamage, curseAmount);
		}

		#endregion

		#region Battle
		/// <summary>
		/// Both results take a single frame and change nothing on this side.
		/// </summary>
		public IEnumerator Win() {			
			yield return null;
		}

		public IEnumerator Lose() {			
			yield return null;
		}
		#endregion

	}
}
