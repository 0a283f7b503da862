/*
 * Controls one reversi board piece that is taken from and returned to a pool. Reset clears it and
 * hides it, RegisterChara builds its character thumbnail and skill icon as a deferred routine, and
 * assigning a Region turns the body to its side and shows the piece again. After that, Flip,
 * Prevent, the flare routines, Win and Lose drive its in-game effects. Thumbnail, skill icon and
 * avoid mark are child objects it creates on demand and must dispose of itself.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using pumpkin.display;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Entities;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Presentations.Pieces;
using BraleZo.ReversiD.Zippers;

namespace BraleZo.ReversiD.Views
{
	public class GamePiece : MonoBehaviour, ICanPrevent, IResetable
	{
		public static readonly float PositionY = 1.2f;

		public GameObject Body { get; private set; }
		public IGamePieceThumbnail Thumb { get; private set; } // 駒のサムネイルを管理するクラス
		public ParticleSystem Piece_flare { get; private set; } // 裏返す時のパーティクル
		public Tribe Tribe { get; private set; } // 駒属性color
		public string CharaId { get; private set; }
		public string CardUqId { get; private set; }
		public string VoiceId { get; private set; }
		public bool HasRichVoice { get; private set; }
		private GameObject Icon;
		private GameObject AvoidMark;
		private Texture2D thumbTx;
		private SkillIconLv skillIcon;
		private bool isSecret;
		/// <summary>
		/// Makes Prevent and UnPrevent act only when the state really changes, so repeated calls
		/// add no extra effect or mark.
		/// </summary>
		private bool IsPrevent;
		/// <summary>
		/// Read by ActivateSkillIcon, so a trap piece never shows its skill icon even when it is
		/// not secret.
		/// </summary>
		private bool isTrapPiece;
		/// <summary>
		/// The flare routine that may still be running; both hide methods stop it before touching
		/// the particle system.
		/// </summary>
		private Routine2 flarePlay;
		private Region region; // 自分がWhiteかBlackか
		public bool IsLock { get { return false; } }

		#region Initialization ================================================
		public virtual void Awake()
		{
			// The prefab needs children named PieceBody, Piece_flare and Icon; if one is missing,
			// Find returns null and the dereference throws here.
			Body = gameObject.transform.FindChild("PieceBody").gameObject;
			Piece_flare = transform.FindChild("Piece_flare").GetComponent<ParticleSystem>();
			Icon = transform.FindChild("Icon").gameObject;
		}
		private void OnDestroy()
		{
			DisposeCharaThumb();
			StopBlinkSkillIcon();
			DestroySkillIcon();
			DisposeAvoidMark();
			Destroy(gameObject);
			if (Piece_flare != null && Piece_flare.gameObject != null) {
				Destroy(Piece_flare.gameObject);
			}
		}
		/// <summary>
		/// Puts a pooled piece back to a blank state. The thumbnail is reset rather than destroyed,
		/// so a later RegisterChara of the same kind can reuse it.
		/// </summary>
		public void Reset()
		{
			CharaId = null;
			CardUqId = null;
			VoiceId = null;
			isSecret = false;
			IsPrevent = false;
			isTrapPiece = false;
			Tribe = Tribe.UNKNOWN;
			region = Region.UNKNOWN;
			RemoveVoice();

			// The piece stays inactive until a non-UNKNOWN Region is assigned. The body and icon
			// are switched back on because Lose turns the body off.
			gameObject.SetActive(false);
			Body.SetActive(true);
			Icon.SetActive(true);

			DisposeAvoidMark();
			thumbTx = null;
			if (Thumb != null) {
				Thumb.Reset();
			}
			DestroySkillIcon();
			HideFrareImmidiate();
			RemoveInteraction();
		}
		/// <summary>
		/// Adds at most one PieceOnBoardInteraction. Any later call is ignored, even with a
		/// different uqid, until RemoveInteraction runs during Reset.
		/// </summary>
		public void AttachInteraction(string uqid)
		{
			var pieceOnBoardAction = gameObject.GetComponent<PieceOnBoardInteraction>();
			if (pieceOnBoardAction != null) {
				// 同じActionは登録しない
				return;
			}

			var action = gameObject.AddComponent<PieceOnBoardInteraction>();
			action.RegisterInteraction(uqid);
		}

		/// <summary>回収時とかの恒久処理で。</summary>
		private void RemoveInteraction()
		{
			var pieceOnBoardAction = gameObject.GetComponent<PieceOnBoardInteraction>();
			if(pieceOnBoardAction == null) { 
				return;
			}

			Destroy(pieceOnBoardAction);
		}

		public override string ToString()
		{
			return string.Format("GamePiece[{0}]{1}", gameObject.name, region);
		}
		public void ReturnToPool()
		{
			BattleObjectPool.PiecePool.Return(this);
		}
		/// <summary>
		/// Atlas-backed registration for board pieces. The returned routine does nothing until it
		/// is iterated, so the identity properties stay unset until the thumbnail load has
		/// finished.
		/// </summary>
		public IEnumerator RegisterChara(
			string charaID, // チャラID
			string cardUqId, // カードのユニークID
			int indexInAtlas, // アトラスでのindex
			bool isPlayersPiece, // 自分の駒かどうか、ちゃう場合enemyBattleIdが必要
			Tribe tribe, // 駒の属性
			string skillID, // スキルID
			int skillLv, // スキルレベル
			bool hasRichVoice, // リッチボイスを持っているならtrue
			string voiceId, // ボイスID
			int battleId // 相手駒アトラス
		) {
			// The setup lambda runs only after BuildTumbnail finishes, including any wait on the
			// asset bundle. The name suffix is added to the current object name.
			return Routine.Serial(
				BuildTumbnail(charaID, cardUqId, indexInAtlas, isPlayersPiece, battleId),
				Routine.Func(() => {
					// オブジェクト名にCardUqIDを付加
					gameObject.name += "_" + cardUqId;
					BuildSkillIcon(skillID, skillLv);
					CardUqId = cardUqId;
					Tribe = tribe;
					CharaId = charaID;
					VoiceId = voiceId;
					HasRichVoice = hasRichVoice;
				})
			);
		}
		/// <summary>
		/// Registration for summoned pieces, using a SummonThumbnail instead of an atlas slot.
		/// Unlike the other overload, it activates the skill icon straight away.
		/// </summary>
		public IEnumerator RegisterChara(
			string charaID, // チャラID
			string cardUqId, // カードのユニークID
			Tribe tribe, // 駒の属性
			string skillID, // スキルID
			int skillLv, // スキルレベル
			bool hasRichVoice, // リッチボイスを持っているならtrue
			string voiceId // ボイスID
		) {
			return Routine.Serial(
				BuildTumbnail(charaID, tribe),
				Routine.Func(() => {
					// オブジェクト名にCardUqIDを付加
					gameObject.name += "_" + cardUqId;
					BuildSkillIcon(skillID, skillLv);
					ActivateSkillIcon();
					CardUqId = cardUqId;
					Tribe = tribe;
					CharaId = charaID;
					VoiceId = voiceId;
					HasRichVoice = hasRichVoice;
				})
			);
		}
		#endregion // Initialization ================================================
		#region CharaThumb ================================================
		/// <summary>オブジェクトを構築してThumbに設定しておく。実際にコマに貼り付けるのはSyncAtlasToThumb()で行う</summary>
		private IEnumerator BuildTumbnail(
			string charaID,
			string charaUqId,
			int indexInAtlas,
			bool isPlayersPiece,
			int battleId
		) {
			// An existing thumbnail is reused only if it has the same concrete type. A
			// SummonThumbnail left over from earlier use is destroyed and replaced, and the same
			// happens the other way round in the other overload.
			if (Thumb == null || !(Thumb is GamePieceThumbnail)) {
				DisposeCharaThumb();
				GameObject thumbGo = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
				Thumb = new GamePieceThumbnail(thumbGo);
				Thumb.SetParent(transform);
			}
			// サムネイルを初期化
			Thumb.Initialize(
				charaID
			,	charaUqId
			,	indexInAtlas
			,	isPlayersPiece
			,	battleId
			);
			// In first-play mode no bundle is requested and thumbTx stays null. Otherwise the
			// routine yields one frame at a time until the bundle reports it is no longer waiting.
			if (!ApplicationSettings.IsGameModeFirstPlay) { // チュートリアルの時はAssetBundleをリクエストしない
				var ab = AssetBundleUtils.LoadChara(charaID, "Piece");
				while (ab.keepWaiting) {
					yield return null;
				}
				thumbTx = ab.GetAsset<Texture2D>();
			}
		}
		private IEnumerator BuildTumbnail(string charaID, Tribe tribe)
		{
			if (Thumb == null || !(Thumb is SummonThumbnail)) {
				DisposeCharaThumb();
				GameObject thumbGo = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
				Thumb = new SummonThumbnail(thumbGo);
				Thumb.SetParent(transform);
			}
			Thumb.Initialize(charaID, tribe);
			// A summon thumbnail's own material texture is kept as thumbTx, so IsSecret can
			// restore it later.
			thumbTx = Thumb.gameObject.GetComponent<MeshRenderer>().sharedMaterial.mainTexture as Texture2D;
			yield break;
		}
		// リソースのロードが完了時にアトラスのテクスチャをサムネイルに 反映する
		public void SyncAtlasToThumb()
		{
			if (Thumb == null) {
				Debug.LogError("Thumb is null");
				return;
			}
			// Passing true makes the thumbnail sync its initial vertices into the atlas.
			Thumb.Sync(true); // 直接反映せず、相手に見えないところでSyncして、それからBakeする
		}
		// サムネイルを非表示にする
		public IEnumerator GoneCharaThumb()
		{
			Thumb.Hide();
			yield return null;
		}
		// コマをひっくり返す時に逆サイドのコマのモデルを現在のコマのモデルに変更する
		public IEnumerator BackCharaThumb(SubstanceMode mode)
		{
			// Thumb is read only when the routine starts, so it picks up any thumbnail assigned
			// after this call.
			return Routine2.Lazy(() => {
				return Thumb.Back(mode);
			});
		}
		// サムネイルの削除: ロードしたアセットはUnloadされず（AssetBundleに重みそう）、GameObject側の破棄が働く感じ。
		private void DisposeCharaThumb()
		{
			if (Thumb != null) {
				Thumb.Destroy();
			}
			Thumb = null;
			thumbTx = null;
		}
		public bool IsSecret {
			get { return isSecret; }
			private set {
				if (isSecret == value) {
					return;
				}
				isSecret = value;
				// Turning the secret state on swaps in the question-mark texture with Tribe.DARK;
				// turning it off restores thumbTx with the real Tribe. Setting the same value
				// twice does nothing, and Thumb must exist whenever the value changes.
				Thumb.SetTexture((!value) ? thumbTx : ResourceLoader.Load<Texture2D>(BattleEmbededResource.question), (!value) ? Tribe : Tribe.DARK);
			}
		}
		public void SetTrapStatus(bool isTrap, bool comboIconVisiblity)
		{
			isTrapPiece = isTrap;
			// The piece is secret only when it is a trap and combo icons are hidden. For example,
			// trap true with visibility false gives a secret piece, while trap true with
			// visibility true keeps the face shown but still deactivates the skill icon.
			IsSecret = isTrap && !comboIconVisiblity;
			if (isTrap) {
				DeActivateSkillIcon();
			} else {
				// IsSecret and isTrapPiece are set before this call, so ActivateSkillIcon's guards
				// see the new values.
				ActivateSkillIcon();
			}
		}
		#endregion // CharaThumb ================================================
		#region AvoidMark ================================================
		private void BuildAvoidMark()
		{
			AvoidMark = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.AvoidMark);
			AvoidMark.name = "AvoidMark";
			AvoidMark.transform.parent = transform;
			// Height 0.121 matches where ShowAvoidEffect's descending overlay comes to rest, so
			// the mark appears at the point where the effect ends.
			AvoidMark.transform.localPosition = new Vector3(0f, 0.121f, 0f);
			AvoidMark.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
			AvoidMark.transform.localScale = new Vector3(2f, 2f, 2f);
			AvoidMark.gameObject.layer = 14;
			AvoidMark.GetComponent<Renderer>().material.mainTexture = ResourceLoader.Load<Texture2D>(BattleEmbededResource.void_mini);
		}
		// ふせぐアイコンを表示
		private void ShowAvoidMark()
		{
			if (AvoidMark == null) {
				BuildAvoidMark();
			}
			AvoidMark.GetComponent<Renderer>().enabled = true;
		}
		// ふせぐアイコン消去
		private void HideAvoidMark()
		{
			if (AvoidMark == null) {
				return;
			}
			AvoidMark.GetComponent<Renderer>().enabled = false;
		}
		private void DisposeAvoidMark()
		{
			Destroy(AvoidMark);
			AvoidMark = null;
		}
		// ふせぐたまこの上に乗る演出
		private IEnumerator ShowAvoidEffect()
		{
			// This method has no yield, so the overlay object is created as soon as it is called,
			// not when the returned routine runs.
			GameObject avoidGo = ResourceLoader.Instantiate<GameObject>(BattleEmbededResource.CharaThumb);
			var thumb = new GamePieceThumbnail(avoidGo);
			thumb.SetTransform(new Vector3(0f, 0.5f, 0f), Quaternion.identity, new Vector3(2f, 2f, 2f), transform);
			thumb.gameObject.layer = 14;
			avoidGo.GetComponent<Renderer>().material.mainTexture = ResourceLoader.Load<Texture2D>(BattleEmbededResource.void_effect);
			// Over 0.7 seconds the overlay drops from y 0.5 to 0.121 while its _Transparent value
			// goes from 1 to 0. The temporary thumbnail is destroyed after both tweens finish.
			return Routine2.Serial(
				Routine2.Parallel(
					Tween.Create(0.5f, 0.121f, 0.7f, Easing.easeOutExpo).OnUpdate((v) => avoidGo.transform.localPosition = new Vector3(0f, v, 0f)).ToRoutine(),
					Tween.Create(1f, 0f, 0.7f, Easing.easeInOutExpo).OnUpdate((v) => avoidGo.GetComponent<Renderer>().material.SetFloat("_Transparent", v)).ToRoutine()
				),
				Routine2.Func(thumb.Destroy)
			);
		}
		#endregion // AvoidMark ================================================
		#region SkillIcon ================================================
		// スキルアイコンを作成する
		private void BuildSkillIcon(string skillID, int lv)
		{
			SkillType skillType = CommonDefinition.SkillIdToSkillType(skillID);
			// No icon is created for NONE, DEBUFF or POISON skills, so skillIcon stays null and
			// every icon method below does nothing for such pieces.
			if (skillType == SkillType.NONE) {
				return;
			}
			if (skillType == SkillType.DEBUFF) {
				return;
			}
			if (skillType == SkillType.POISON) { // 現在デバフは未実装
				return;
			}
			skillIcon = SkillIconLv.Create(Icon, skillID, lv);
		}
		// 死んだスキルアイコンを復活させる時に呼ぶ。その際に一番上に表示するので、コインの近くにいきなり出てくる。
		public void RecoverySkillIcon()
		{
			if (skillIcon == null) {
				return;
			}
			skillIcon.Recovery();
		}
		// スキルコマからスキルアイコンを出す
		public void ActivateSkillIcon()
		{
			if (skillIcon == null) {
				return;
			}
			// A secret or trap piece keeps its icon hidden, so the icon cannot reveal what is
			// under the question mark.
			if (isSecret) {
				return;
			}
			if (isTrapPiece) {
				return;
			}
			skillIcon.Activate();
		}
		// スキルアイコンを無理やり消す
		private void DeActivateSkillIcon()
		{
			if (skillIcon == null) {
				return;
			}
			skillIcon.DeActivate();
		}
		// 破棄
		private void DestroySkillIcon()
		{
			// Blinking is stopped before the icon is destroyed, so Blink is not left driving a
			// destroyed object.
			StopBlinkSkillIcon();
			if (skillIcon == null) {
				return;
			}
			skillIcon.Destroy();
			skillIcon = null;
		}
		// SkillPieceIconのblink開始
		public void StartBlinkSkillIcon()
		{
			if (skillIcon == null) {
				return;
			}
			Blink.StartBlink(
				target: skillIcon,
				height: 1f,
				min: skillIcon.InitialScale * 0.9f,
				max: skillIcon.InitialScale * 1.4f,
				method: (DisplayObject disp, float v) => { // 3Dオブジェクトのスケールを変える処理
					disp.scaleX = disp.scaleY = v;
					// Scale moves between 0.9 and 1.4 times the initial scale. Alpha is twice the
					// scale, capped at 1: a scale of 0.3 gives alpha 0.6, and anything from 0.5 up
					// is fully opaque.
					disp.alpha = Mathf.Clamp01(v * 2);
				},
				type: BlinkType.SOFT
			);
		}
		// SkillPieceIconのblinkをやめる
		public void StopBlinkSkillIcon()
		{
			if (skillIcon == null) {
				return;
			}
			Blink.StopBlink(skillIcon);
			skillIcon.ResetScale();
		}
		#endregion // SkillIcon ================================================
		#region ICanPrevent ================================================
		public IEnumerator EternalPrevent()
		{
			// The parallel starts empty. The setup step adds the new icon's Show routine to it, so
			// the serial then waits for that show to finish.
			Routine2 lazy = Routine2.Parallel();
			return Routine2.Serial(
				Routine2.Func(() => {
					DestroySkillIcon();
					// Replaces any skill icon with a level 0 AVOID icon for the rest of the
					// piece's life.
					skillIcon = SkillIconLv.Create(Icon, "AVOID", 0);
					skillIcon.Activate();
					lazy.Add(skillIcon.Show());
				}),
				lazy
			);
		}
		public IEnumerator Prevent()
		{
			if (IsPrevent) {
				return Routine2.Empty();
			}
			IsPrevent = true;
			// The overlay animation plays first, and the persistent mark is switched on only once
			// it has finished.
			return Routine2.Serial(
				ShowAvoidEffect(),
				Routine2.Func(ShowAvoidMark)
			);
		}
		public IEnumerator UnPrevent()
		{
			if (!IsPrevent) {
				return Routine2.Empty();
			}
			IsPrevent = false;
			// Only the mark's renderer is disabled. The object is kept, so the next Prevent can
			// show it again.
			return Routine2.Parallel(
				Routine2.Func(HideAvoidMark)
			);
		}
		public void Lock(bool useIcon = true)
		{
		}
		public void UnLock()
		{
		}
		#endregion // ICanPrevent ================================================
		#region Frare ================================================
		//裏返しパーティクル再生
		public IEnumerator ShowFrare()
		{
			HideFrare();
			flarePlay = Routine2.FromEnumerator(FrareTask());
			return flarePlay;
		}
		public IEnumerator FrareTask()
		{
			// Plays the flare until its time reaches 0.5 seconds, then pauses it and holds that
			// frame until HideFrare resumes it.
			Piece_flare.Play();
			while (Piece_flare.time < 0.5f) {
				yield return null;
			}
			Piece_flare.Pause();
		}
		//裏返しパーティクル停止
		public IEnumerator HideFrare()
		{
			if (flarePlay != null) { // まだ再生中のFrare Routineがあれば止める
				flarePlay.Stop();
			}
			flarePlay = null;
			Piece_flare.Play();
			// Lets the paused flare play to its full duration, then stops it and rewinds it to 0
			// for the next flip.
			while (Piece_flare.time < Piece_flare.duration) {
				yield return null;
			}
			Piece_flare.Stop();
			Piece_flare.time = 0f;
		}
		private void HideFrareImmidiate()
		{
			if (flarePlay != null) { // まだ再生中のFrare Routineがあれば止める
				flarePlay.Stop();
			}
			flarePlay = null;
			Piece_flare.Stop();
			Piece_flare.time = 0f;
		}
		#endregion // Frare ================================================
		#region Region ================================================
		internal Region Region {
			get {
				return region;
			}
			set {
				// UNKNOWN is ignored here, so only Reset can clear the region. Assigning a real
				// side is what makes a pooled piece visible again.
				if (value == Region.UNKNOWN) {
					return;
				}
				region = value;
				SetBlackOrWhiteByRegion();
				gameObject.SetActive(true);
			}
		}
		private void SetBlackOrWhiteByRegion()
		{
			transform.localRotation = Quaternion.Euler(Vector3.zero);
			switch (region) {
				case Region.WHITE:
					// 白ってことは配置者ではないということ
					Body.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, -180f));
					break;
				case Region.BLACK:
					// 黒ってことは配置者であるということ
					Body.transform.localRotation = Quaternion.Euler(Vector3.zero);
					break;
			}
		}
		#endregion // Region ================================================
		#region Flip Win Lose ================================================
		// モデルをひっくり返す
		public void Flip(Region region, Vector3 direction)
		{
			if (Thumb != null) {
				Thumb.Reset();
			}
			// Runs while the region field still holds the old side, so the body starts the
			// animation in its pre-flip orientation.
			SetBlackOrWhiteByRegion();
			// The root is turned about Y toward the flip direction, and the rotation is cleared
			// again once GamePieceBehaviour.Flip completes.
			float angle = MathUtils.AngleVec2(direction, Vector3.right);
			transform.localRotation = Quaternion.Euler(new Vector3(0f, angle, 0f));
			UnityUtils.StartCoroutine(Routine2.Serial(
				GamePieceBehaviour.Flip(this),
				Routine2.Func(() => {
					transform.localRotation = Quaternion.Euler(Vector3.zero);
				})
			));
			if (AvoidMark != null) {
				AvoidMark.SetActive(false);
				AvoidMark.GetComponent<Renderer>().enabled = false;
			}
			DestroySkillIcon();
			Tribe = Tribe.UNKNOWN;
			// The new side is stored at once, even though the flip animation started above runs
			// over later frames.
			this.region = region;
		}
		// 自分が勝った時の演出
		public void Win()
		{
			// A piece with no character, such as an empty or cleared one, shows no win particles.
			if (string.IsNullOrEmpty(CharaId)) {
				return;
			}
			// パーティクル出現
			ParticleManager.Instance.CreateBasicParticle2D(BattleBasicParticle.STAR2, UnityUtils.WorldToScreen(transform.position), 3f);
		}
		// 自分が負けた時の演出
		public void Lose()
		{
			// パーティクル出現
			ParticleManager.Instance.CreateBasicParticle2D(BattleBasicParticle.SMOKE, UnityUtils.WorldToScreen(transform.position), 3f);
			if (Thumb != null) {
				Thumb.Hide();
			}
			// The body is turned off here and turned back on by Reset, so pooled pieces reappear.
			Body.SetActive(false);
			DestroySkillIcon();
		}
		#endregion // Flip Win Lose ===============================================
		#region Voice ============================================
		public void RemoveVoice()
		{
			HasRichVoice = false;
		}
		#endregion // Voice ============================================
	}
}
