/*
 * Shows a character for the battle top screen that can be dragged sideways to cycle through a card
 * list. Setup loads a camera animator and the background and character prefabs from asset bundles,
 * then attaches a drag handler whose callbacks are OnDrag and OnTap. UpdateCards fills a texture
 * cache keyed by card id, then slides to the saved favorite card. While a drag is held, Update
 * eases the character toward the pointer; on release, the SlideChara coroutine either returns it
 * to the centre or swaps in the neighbouring card with effects and an optional voice. Sliding uses
 * references that only Setup assigns, so Setup has to finish before UpdateCards runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Prefs;
using BraleZo.ReversiD.AssetBundles;

namespace BraleZo.ReversiD.Main.Views.Battle
{
	public class BattleTopBackgroundView : MonoBehaviour
	{
		#region Consts etc
		
		/// <summary>
		/// Limit on the local x of the release point. Beyond it the card changes; at 0.2 or less
		/// the character slides back to the centre.
		/// </summary>
		private const float DRAG_THRESHOLD = 0.2f;
		/// <summary>
		/// Each tribe here needs a child named "Effects/Tribe_" plus the tribe under both prefabs,
		/// because Setup looks them up by that path and ActivateTribeEffect toggles them in this
		/// order.
		/// </summary>
		private static readonly Tribe[] TRIBES = new Tribe[]{Tribe.GOD, Tribe.DEMON, Tribe.DRAGON};
		
		#endregion
		
		
		#region Properties
		
		/// <summary>
		/// Turning this off stops the current voice at once. LoadAndPlayVoice reads the same field
		/// just before playing, so a voice whose loading was already under way stays silent too.
		/// </summary>
		public bool VoiceEnabled {
			get {
				return mVoiceEnalbed;
			}
			set {
				mVoiceEnalbed = value;
				if(!mVoiceEnalbed)
				{
					AudioUtils.StopVoice();
				}
			}
		}
		
		#endregion
		
		
		#region Members
		
		/** Cardリスト */
		private List<ImmutableCardModel> mCards = new List<ImmutableCardModel>();
		/// <summary>
		/// 詳細表示のコールバック
		/// </summary>
		private UnityEngine.Events.UnityAction mDetailCallback;
		/// <summary>
		/// TopBackgroundプレハブのTransform
		/// </summary>
		private Transform mTransform;
		/// <summary>
		/// 3D背景カメラ
		/// </summary>
		private Camera mCamera3D;
		/// <summary>
		/// 3D背景カメラのTransform
		/// </summary>
		private Transform mCamera3DTf;
		/// <summary>
		/// 3D背景カメラのAnimator
		/// </summary>
		private Animator mCamera3DAnim;
		/// <summary>
		/// BGキャラのRenderer
		/// </summary>
		private Renderer mCharaRenderer;
		/// <summary>
		/// BGキャラのTransform
		/// </summary>
		private Transform mCharaTf;
		/// <summary>
		/// Effect用GameObject
		/// </summary>
		private GameObject mCharaEffectGo;
		/// <summary>
		/// ドラッグ位置
		/// </summary>
		private Vector3 mCharaTargetPos;
		/// <summary>
		/// ドラッグ移動を画面端までに制限するための値。1キャラ分移動して入れ替える
		/// </summary>
		private float mCharaEdgeX;
		/// <summary>
		/// 直前表示してたキャラクターのIndex
		/// </summary>
		private int mLastCardIndex = -1;
		/// <summary>
		/// 現在表示してるキャラクターのIndex
		/// </summary>
		private int mCurrentCardIndex = -1;
		/// <summary>
		/// ドラッグハンドラー
		/// </summary>
		private BattleTopDragHandler mDragHandler;
		/// <summary>
		/// ドラッグを受けつけるかどうか
		/// </summary>
		private bool mDragEnabled = false;
		/// <summary>
		/// ドラッグ中かどうか。ドラッグ中のみドラッグ後の位置するで揺れ制限がみとめられるため、判定する
		/// </summary>
		private bool mIsDragging = false;
		/// <summary>
		/// BGの属性ごとのParticleSystemリスト
		/// </summary>
		private Dictionary<Tribe, ParticleSystem> mTribeBgEffects;
		/// <summary>
		/// キャラBGの属性ごとのParticleSystemリスト
		/// </summary>
		private Dictionary<Tribe, ParticleSystem> mTribeCharaEffects;
		/// <summary>
		/// キャラのArimeate
		/// </summary>
		private Animation mCharaAnimation;
		/// <summary>
		/// BGカーテン側のAnimator
		/// </summary>
		private Animator mEffectAnimator;
		/// <summary>
		/// スライドCoroutine
		/// </summary>
		private IEnumerator mSliding;
		/// <summary>
		/// スライドアウト時のカーブ
		/// </summary>
		private CurveAndDuration mSlideOutCurve;
		/// <summary>
		/// ロード済みのVoiceID
		/// </summary>
		private HashSet<string> mLoadedVoiceIds = new HashSet<string>();
		/// <summary>
		/// 音声を再生と停止が連打されると再生しないことがあるので、処理が重ならないようnullじゃない時は処理しない
		/// </summary>
		private IEnumerator mVoiceLoading;
		/// <summary>
		/// ロード済みのキャラクターテクスチャ一覧
		/// </summary>
		private static Dictionary<string, Texture2D> mLoadedTextures = new Dictionary<string, Texture2D>();
		/// <summary>
		/// ボイス再生可能かどうか
		/// </summary>
		private bool mVoiceEnalbed = true;
		/// <summary>
		/// 初回ボイスフラグ
		/// </summary>
		private static bool mFirstVoice = true;
		
		#endregion
		
		
		#region Public methods
		
		/// <summary>
		/// セットアップ
		/// </summary>
		public IEnumerator Setup(RectTransform controlArea, Camera camera3D, UnityEngine.Events.UnityAction detailCallback)
		{
			// A coroutine; the caller must run it to the end before the drag handler exists and
			// before any slide can use the camera, animators or character transform.
			mDetailCallback = detailCallback;
			mTransform = transform;
			mCamera3D = camera3D;
			mCamera3DTf = mCamera3D.transform;
			// 3D背景カメラのRuntimeAnimatorControllerを設定
			{
				// Waiting on the task here and polling keepWaiting below both hold the coroutine
				// until the asset is available.
				var task = AssetBundleUtils.LoadBattleTopAsset<RuntimeAnimatorController>("3DCamera");
				yield return task;
				mCamera3DAnim = mCamera3D.GetComponent<Animator>();
				mCamera3DAnim.runtimeAnimatorController = task.GetAsset<RuntimeAnimatorController>();
			}
			// BGを作成
			{
				var task = AssetBundleUtils.LoadBattleTopAsset<GameObject>("BG");
				while(task.keepWaiting)
				{
					yield return null;
				}
				GameObject original = task.GetAsset<GameObject>();
				Transform clone = CreateAndSetup(original, mTransform);
				// The curtain animator starts inactive and is only switched on by a slide that
				// changes the card.
				mEffectAnimator = clone.Find("Effects").GetComponent<Animator>();
				mEffectAnimator.gameObject.SetActive(false);
				mTribeBgEffects = new Dictionary<Tribe, ParticleSystem>();
				foreach(var tribe in TRIBES)
				{
					mTribeBgEffects[tribe] = clone.Find("Effects/Tribe_" + tribe).GetComponent<ParticleSystem>();
				}
				// キャラを作成
				var charaTask = AssetBundleUtils.LoadBattleTopAsset<GameObject>("Chara");
				while(charaTask.keepWaiting)
				{
					yield return null;
				}
				GameObject charaOriginal = charaTask.GetAsset<GameObject>();
				mCharaTf = CreateAndSetup(charaOriginal, mTransform);
				mCharaRenderer = mCharaTf.Find("Quad").GetComponent<Renderer>();
				
				// No texture has been assigned yet, so ShowChara leaves the renderer disabled.
				ShowChara(false);
				
				mCharaAnimation = mCharaRenderer.GetComponent<Animation>();
				mSlideOutCurve = mCharaTf.GetComponent<AnimationCurves>().GetCurve("Out");
				mCharaEffectGo = mCharaTf.Find("Effects").gameObject;
				mCharaEffectGo.gameObject.SetActive(false);
				mTribeCharaEffects = new Dictionary<Tribe, ParticleSystem>();
				foreach(var tribe in TRIBES)
				{
					mTribeCharaEffects[tribe] = mCharaTf.Find("Effects/Tribe_" + tribe).GetComponent<ParticleSystem>();
				}
				// The bundle is released only after every asset has been instantiated; the
				// instances are copies made by CreateAndSetup.
				AssetBundleUtils.UnloadBattleTop();
			}
	
			// ドラッグ入力を受けつけるView作成
			var outer = mCamera3D.ScreenToWorldPoint(new Vector3(Screen.width, 0, -mCamera3DTf.position.z));
			// Projects the screen's right edge into this transform's local x and adds a 0.6
			// margin. The result is how far the character slides out, and MoveChara scales slide
			// time against it.
			mCharaEdgeX = mTransform.InverseTransformPoint(outer).x + 0.6f; //1pixel余裕を持たせる
			mDragHandler = controlArea.gameObject.AddComponent<BattleTopDragHandler>();
			mDragHandler.Setup(OnDrag, OnTap);
		}
		
		
		/// <summary>
		/// OnDrag Callback
		/// </summary>
		private void OnDrag(Vector2 screenPos, DragState dragState)
		{
			// Drags are ignored during a slide, when mDragEnabled is false, and when there are 0
			// or 1 cards and so nothing to switch to.
			if(!mDragEnabled || mCards.Count <= 1) return;
			if(dragState == DragState.Drag)
			{
				// Only a Drag state starts tracking, so an End that arrives without a prior Drag
				// does nothing.
				mIsDragging = true;
			}
			if(!mIsDragging) return;
			// Uses the same screen-to-world depth as the edge computation in Setup, so drag x and
			// mCharaEdgeX share units.
			var dragged = mCamera3D.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, -mCamera3DTf.position.z));
			dragged.y -= mCamera3DTf.localPosition.y;
			mCharaTargetPos = mTransform.InverseTransformPoint(dragged);
			// Only horizontal movement is kept; Update eases the character toward this point.
			mCharaTargetPos.y = mCharaTargetPos.z = 0;
			
			if(dragState == DragState.End)
			{
				mIsDragging = false;
				int direction = 0;
				// Example: a release at local x 0.5 gives direction sign(-0.5) = -1, the previous
				// card. At -0.5 it gives +1, the next card. At 0.1 it gives 0, and the character
				// slides back with no card change.
				if(Mathf.Abs(mCharaTargetPos.x) > DRAG_THRESHOLD)
				{
					direction = (int)Mathf.Sign(-mCharaTargetPos.x);
					AudioManager.PlayAudioEvent("sfx_sys006");
				}
				// Clearing mIsDragging stops Update's easing, and the slide coroutine takes over
				// from the current position.
				StartSliding(direction, true);
			}
		}
		
		/// <summary>
		/// TOPのBGキャラをロードする
		/// </summary>
		public IEnumerator UpdateCards(List<ImmutableCardModel> cards)
		{
			// The list is kept by reference, so Destroy's Clear empties the caller's list. Any
			// running slide and voice load are stopped, and drags stay off until the next slide
			// completes.
			mCards = cards;
			StopSliding();
			StopVoiceLoading();
			mDragEnabled = false;
			
			// 今使われてないテクスチャがキャッシュされていたら一旦お掃除
			var unloadKeys = new List<string>(mLoadedTextures.Keys);
			var newKeys = new List<string>();
			for(int i = 0, len = mCards.Count; i < len; ++i)
			{
				string id = mCards[i].Id;
				if(mLoadedTextures.ContainsKey(id))
				{
					unloadKeys.Remove(id);
				}
				else if(!newKeys.Contains(id))
				{
					newKeys.Add(id);
				}
			}
			for(int i = 0, len = unloadKeys.Count; i < len; ++i)
			{
				mLoadedTextures.Remove(unloadKeys[i]);
			}
			unloadKeys.Clear();
			
			// 足りないテクスチャを読み込む
			var preload = AssetBundleUtils.PreloadCharas(newKeys, "512", false);
			yield return preload;
			// On a preload error nothing is sliding and drags stay disabled until the next
			// UpdateCards.
			if(preload.error != null)
			{
				Debug.LogError(preload.error);
				yield break;
			}
			for(int i = 0, len = newKeys.Count; i < len; ++i)
			{
				string id = newKeys[i];
				var task = AssetBundleUtils.LoadChara(id, "512");
				while(task.keepWaiting)
				{
					yield return null;
				}
				// The cache is static, so textures loaded by one instance are reused by later
				// instances.
				mLoadedTextures[id] = task.GetAsset<Texture2D>();
			}
			AssetBundleUtils.UnloadCharas(newKeys, "512", true);
			
			// お気に入りのキャラをTopに設定できるようにデータ取得用の引数更新
			int index = mCards.FindIndex(card => card.UqId == UserPrefs.GetFavoriteCardUqId());
			// お気に入りのキャラが先頭になるように、直前表示したキャラ = 最後のキャラに。すでに先頭カードの場合は、2枚目になるため、他カードに入れ替え
			if(index > -1)
			{
				// Sets the index one before the favorite so the +1 slide lands on it. Example: a
				// favorite at index 0 gives -1, and SlideChara computes (-1 + 1) % count = 0.
				mCurrentCardIndex = index - 1;
				// The favorite gets a voice only on the very first UpdateCards, because
				// mFirstVoice is static.
				StartSliding(1, mFirstVoice);
			}
			else
			{
				// With no favorite found, -1 + 1 selects the first card, and a voice is always
				// requested.
				mCurrentCardIndex = -1;
				StartSliding(1, true);
			}
			// From here on, later calls that find a favorite slide without a voice, for every
			// instance.
			mFirstVoice = false;
		}
		
		/// <summary>
		/// キャラを表示する
		/// </summary>
		public void ShowChara(bool isShow)
		{
			if(mCharaRenderer != null)
			{
				// The character is only shown once its material has a texture, so a request to
				// show it before the first card swap keeps it hidden.
				isShow = isShow && mCharaRenderer.material.mainTexture != null;
				mCharaRenderer.enabled = isShow;
			}
		}
		
		/// <summary>
		/// テクスチャの初回読み込み判定用の情報リストを空にする。画面離脱時にキャッシュも破棄するため。
		/// </summary>
		public static void ClearLoadedTextures()
		{
			// The cache is shared by every instance, so the next UpdateCards reloads all textures.
			mLoadedTextures.Clear();
		}
		
		public void Destroy()
		{
			// Stops both coroutines first so neither touches voice banks or cards after they are
			// released. Then unloads each bank this instance recorded.
			StopSliding();
			StopVoiceLoading();
			foreach(var id in mLoadedVoiceIds)
			{
				AudioUtils.UnloadMainVoiceBank(id);
			}
			mLoadedVoiceIds.Clear();
			mCards.Clear();
		}
		
		#endregion
		
		
		#region Private methods
		
		private static Transform CreateAndSetup(GameObject original, Transform parent)
		{
			AssetBundleUtils.ResetShaderInEditor(original, true);
			// 生成したものをReleaseすると元のモノが消えるので複製しておく
			var go = GameObject.Instantiate(original) as GameObject;
			go.name = original.name;
			var tf = go.transform;
			// Parents the copy without keeping its world position, then restores the prefab's
			// local offset under the new parent.
			tf.SetParent(parent, false);
			tf.localPosition = original.transform.localPosition;
			// Inactive children are included, so effects enabled later already carry the parent's
			// layer.
			var transforms = go.GetComponentsInChildren<Transform>(true);
			for(int i = 0, len = transforms.Length; i < len; ++i)
			{
				transforms[i].gameObject.layer = parent.gameObject.layer;
			}
			return tf;
		}
		
		/// <summary>
		/// 透明度を設定する
		/// </summary>
		private void SetCharaAlpha(float alpha)
		{
			if(mCharaRenderer == null)
			{
				return;
			}
			// Renderer.material returns this renderer's own material instance; only the alpha of
			// "_TintColor" is changed.
			var mat = mCharaRenderer.material;
			var color = mat.GetColor("_TintColor");
			color.a = alpha;
			mat.SetColor("_TintColor", color);
		}
		
		private void Update()
		{
			if(mIsDragging && mCharaTf != null)
			{
				// Halves the remaining distance each frame. Example: from 1.0 away the gap becomes
				// 0.5, then 0.25.
				mCharaTf.localPosition = Vector3.Lerp(mCharaTf.localPosition, mCharaTargetPos, 0.5f);
			}
		}
		
		private void StartSliding(int direction, bool withVoice)
		{
			if(mCards.Count == 0)
			{
				Debug.LogWarning("Cardが1枚もないのでスライドできません");
				return;
			}
			// Only one slide may drive mCharaTf at a time. The interrupted slide leaves
			// mDragEnabled false until the new one ends.
			StopSliding();
			mSliding = SlideChara(direction, withVoice);
			StartCoroutine(mSliding);
		}
		
		private IEnumerator SlideChara(int direction, bool withVoice)
		{
			mDragEnabled = false;
			int count = mCards.Count;
			mLastCardIndex = mCurrentCardIndex;
			// C# remainders keep the sign of the dividend, hence the correction. Example: 3 cards,
			// last 0, direction -1 gives -1 % 3 = -1, plus 3 = 2.
			mCurrentCardIndex = (mLastCardIndex + direction) % count;
			if(mCurrentCardIndex < 0)
			{
				mCurrentCardIndex += count;
			}
			var currentCard = mCards[mCurrentCardIndex];
			// お気に入りのキャラを保存
			UserPrefs.SaveFavoriteCardUqId(currentCard.UqId);
			
			// 初回の指定じゃなかったら次のキャラ表示内容に切り替える演出もいれる
			if(direction != 0)
			{
				const string DURATION_OUT = "Out";
				
				// The curtain object is switched off and on around the tribe change so its
				// animator starts fresh before the trigger.
				mEffectAnimator.gameObject.SetActive(false);
				ActivateTribeEffect(mTribeBgEffects, currentCard.Tribe);
				mEffectAnimator.gameObject.SetActive(true);
				// Direction +1, from a drag to the left, sends "Left"; -1 sends "Right".
				var trigger = direction <= 0 ? "Right" : "Left";
				mEffectAnimator.SetTrigger(trigger);
				AudioManager.PlayAudioEvent("sfx_sys076_s");
				
				mCamera3DAnim.SetTrigger("In");
				// The returned wait is ignored here, so the Out clip plays while the move below
				// runs.
				PlayAnim(mCharaAnimation, DURATION_OUT);
			}
			
			// キャラアウト位置(画面端)
			Vector3 moveToPos = Vector3.right * mCharaEdgeX * -direction;
			yield return MoveChara(mSlideOutCurve.duration, mSlideOutCurve.curve, mCharaTf.localPosition, moveToPos, direction != 0);
			
			// 初回からの切り替えだったらキャラのエフェクトとテクスチャも入れ替える
			if(direction != 0)
			{
				AudioUtils.StopVoice();
				Texture2D charaTex;
				// If the id is missing from the cache, the previous texture stays on screen.
				if(mLoadedTextures.TryGetValue(currentCard.Id, out charaTex))
				{
					var mat = mCharaRenderer.material;
					mat.mainTexture = charaTex;
					ShowChara(true);
				}
				mCharaEffectGo.gameObject.SetActive(true);
				ActivateTribeEffect(mTribeCharaEffects, currentCard.Tribe);
				
				// Drags are allowed during the In clip. A release then calls StartSliding, which
				// stops this coroutine before the voice starts.
				mDragEnabled = true;
				
				const string DURATION_IN = "In";
				mCharaTf.localPosition = Vector3.zero;
				yield return PlayAnim(mCharaAnimation, DURATION_IN);
				// The voice is requested only after waiting out the In clip's length.
				if(withVoice && currentCard.HasRichVoice)
				{
					StartVoiceLoading(currentCard.CharacterVoice);
				}
			}
			mDragEnabled = true;
			// OnTap only plays a voice once this is null.
			mSliding = null;
		}
		
		/// <summary>
		/// 指定の属性のエフェクトを表示する。他は非表示にしておく。
		/// </summary>
		private static void ActivateTribeEffect(Dictionary<Tribe, ParticleSystem> tribeEffects, Tribe targetTribe)
		{
			for(int i = 0, len = TRIBES.Length; i < len; ++i)
			{
				var tribe = TRIBES[i];
				// A tribe outside TRIBES leaves every effect hidden.
				tribeEffects[tribe].gameObject.SetActive(tribe == targetTribe);
			}
		}
		
		/// <summary>
		/// 移動アニメーションCoroutine
		/// </summary>
		private IEnumerator MoveChara(float duration, AnimationCurve curve, Vector3 from, Vector3 to, bool scaleTime)
		{
			mCharaTf.localPosition = from;
			if(scaleTime)
			{
				// Example: edge 3, moving from 1.5 to -3 covers 4.5, so the duration is multiplied
				// by 1.5. A zero distance gives zero duration, skips the loop and places the
				// character directly.
				duration *= Vector3.Distance(to, from) / mCharaEdgeX;
			}
			float accum = 0;
			// The last step can push t slightly past 1; the final assignment below settles the
			// position exactly on the target.
			while(accum < duration)
			{
				accum += Time.deltaTime;
				var t = accum / duration;
				mCharaTf.localPosition = Vector3.LerpUnclamped(from, to, curve.Evaluate(t));
				yield return null;
			}
			mCharaTf.localPosition = to;
		}
		
		private WaitForSeconds PlayAnim(Animation animation, string name)
		{
			var state = animation[name];
			// Rewinding to 0 makes a repeated request restart the clip. The returned wait lasts
			// the state's length, so a caller that yields it waits for one playthrough.
			state.time = 0;
			animation.Play(name, PlayMode.StopAll);
			return new WaitForSeconds(state.length);
		}
		
		/// <summary>
		/// スライド動作を停止する
		/// </summary>
		private void StopSliding()
		{
			if(mSliding != null)
			{
				StopCoroutine(mSliding);
				mSliding = null;
			}
		}
		
		/// <summary>
		/// 音声ロード開始
		/// </summary>
		private void StartVoiceLoading(string voiceId)
		{
			if(string.IsNullOrEmpty(voiceId))
			{
				return;
			}
			// A load stopped before it finishes never records its id, so the next request loads it
			// again.
			StopVoiceLoading();
			mVoiceLoading = LoadAndPlayVoice(voiceId);
			StartCoroutine(mVoiceLoading);
		}
		
		/// <summary>
		/// 音声ロードして再生
		/// </summary>
		private IEnumerator LoadAndPlayVoice(string voiceId)
		{
			// 未ロードなら読み込み
			if(!mLoadedVoiceIds.Contains(voiceId))
			{
				var req = AudioUtils.LoadMainVoiceBank(voiceId);
				yield return req;
				if(req.error != null)
				{
					Debug.LogError(req.error);
					yield break;
				}
				// Recorded banks are reused without reloading, and Destroy unloads them.
				mLoadedVoiceIds.Add(voiceId);
			}
			// Waits for the current voice to stop, so repeated taps do not overlap voices.
			yield return AudioUtils.StopVoice();
			if(mVoiceEnalbed)
			{
				AudioUtils.PlayMainVoice(voiceId);
			}
			mVoiceLoading = null;
		}
		
		/// <summary>
		/// ボイスロード停止
		/// </summary>
		private void StopVoiceLoading()
		{
			if(mVoiceLoading != null)
			{
				StopCoroutine(mVoiceLoading);
				mVoiceLoading = null;
			}
		}
		
		/// <summary>
		/// OnTap Callback
		/// </summary>
		private void OnTap(TapState tapState)
		{
			if(tapState == TapState.Tap)
			{
				// The index is -1 until the first slide, and may be past the end after the card
				// list changes.
				if(mCurrentCardIndex < 0 || mCurrentCardIndex >= mCards.Count) return;
				var card = mCards[mCurrentCardIndex];
				// Taps during a slide are ignored, so voices start only on a settled card.
				if(card.HasRichVoice && mSliding == null)
				{
					StartVoiceLoading(card.CharacterVoice);
				}
			}
			else if(tapState == TapState.LongTap && mDetailCallback != null)
			{
				mDetailCallback();
			}
		}
		
		#endregion
	}
}
