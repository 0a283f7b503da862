/*
 * Shows a hint balloon near the bottom of the stage that changes its tip every nine seconds, using
 * tips parsed from JSON. The constructor builds the asset and text fields and lays them out.
 * ShowAt then parses the tips, starts the blinking NEW mark and the SetHint coroutine, and
 * attaches the view to the target container. SetHint filters tips by HintType, prefers tips not
 * yet read, and keeps read ids in PlayerPrefs. Destroy stops the coroutine and the blink handler,
 * then detaches the view.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
	/// <summary>
	/// ヒント吹き出し
	/// </summary>
	public class HintPalletView : AppDisplayObjectContainer, IDestroyable
	{
		/// <summary>
		/// These static fields make every instance share one title, detail and number field: the
		/// first instance creates them, and later instances re-add the same objects to their own
		/// asset.
		/// </summary>
		private static UnityTTFBitmapTextField mCachedTitle_txt;
		private static UnityTTFBitmapTextField mCachedDetail_txt;
		private static UnityTTFBitmapTextField mCachedNo_txt;
		/// <summary>
		/// 表示先オブジェクトコンテナ
		/// </summary>
		protected DisplayObjectContainer mTarget_mc;
		/// <summary>
		/// タイトルの文章
		/// </summary>
		private UnityTTFBitmapTextField mTitle_txt;
		/// <summary>
		/// テキストの内容
		/// </summary>
		private UnityTTFBitmapTextField mDetail_txt; 

		/// <summary>
		/// NOの文章
		/// </summary>
		private UnityTTFBitmapTextField mNo_txt;

		/// <summary>
		/// NEWのマーク
		/// </summary>
		private MovieClip mNewMark_mc;
		
		/// <summary>
		/// ヒントを出す間隔(秒)
		/// </summary>
		private const float HINT_INTERVAL = 9;

		/// <summary>
		/// 表示先のオブジェクトの下端からどのくらい上に表示するか
		/// </summary>
		private float mFromBottom;

		/// <summary>
		/// チップス用のJSON
		/// </summary>
		SimpleJSON.JSONNode mTipsJSON;

		/// <summary>
		/// 表示させるヒントの種類
		/// </summary>
		HintType mHintType;		

		/// <summary>
		/// 現在表示中のヒントのindex
		/// </summary>
		int mHintIndex = -1;

		/// <summary>
		/// 文章の表示用タスク
		/// </summary>
		System.Collections.IEnumerator mHintTask;

		/// <summary>
		/// Keeps the SetHint loop running; ShowAt sets it to true and Destroy sets it to false.
		/// </summary>
		bool mHintLoop = true;

		/// <summary>
		/// Destroy済みか
		/// </summary>
		bool mDestroyed = false;

		/// <summary>
		/// Viewの破棄
		/// </summary>
		public override void Destroy()
		{
			// Set first so that a later ShowAt returns at once instead of restarting hints on a
			// destroyed view.
			this.mDestroyed = true;

			if (this.mTarget_mc != null) {
				this.mTarget_mc.removeChild(this);
				this.mTarget_mc = null;
			}
			
			UnityUtils.StopCoroutine(mHintTask);
			this.mHintLoop = false;

			if (this.mNewMark_mc != null) {
				// Removes the handler added by BlinkNewMark, which would otherwise keep changing
				// the mark's alpha every frame.
				this.mNewMark_mc.removeAllEventListeners(CEvent.ENTER_FRAME);
			}

			base.Destroy();
		}	

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public HintPalletView(HintType hintType, float fromBottom = 504) : base(null) 
		{
			mHintType = hintType;
			mFromBottom = fromBottom;

			// AddChildren must run before Layout, because Layout reads the asset created there.
			AddChildren();

			Layout();
		}

		/// <summary>
		/// 描画先の設定
		/// </summary>
		/// <param name="target_mc">ターゲット</param>
		public void ShowAt(string json, DisplayObjectContainer target_mc)
		{
			if (this.mDestroyed) {
				return;
			}

			this.mTarget_mc = target_mc;
			mHintLoop = true;
			
			// Parsing must come before StartHintTask, because SetHint reads mTipsJSON to build its
			// lists.
			ParseBundleJSON(json);
			BlinkNewMark();
			StartHintTask();
			mTarget_mc.addChild(this);
		}		

		/// <summary>
		/// ターゲットの設定
		/// </summary>
		/// <param name="target_mc">ターゲット</param>
		public void ShowAt(TextAsset tipsJSONTextAsset, DisplayObjectContainer target_mc)
		{
			if (this.mDestroyed) {
				return;
			}

			this.mTarget_mc = target_mc;
			mHintLoop = true;

			ParseBundleJSON(tipsJSONTextAsset);
			BlinkNewMark();
			StartHintTask();
			mTarget_mc.addChild(this);
		}

		/// <summary>
		/// レイアウト
		/// </summary>
		protected override void Layout()
		{	
			base.Layout();
			LayoutUtils.ScaleToStageScale(this.mAsset_mc);

			// scaleX is taken as the stage scale applied just above, so the offset shrinks with
			// it: with mFromBottom 504 and scale 0.5, y is 252 units above the stage bottom. x
			// centres the asset horizontally.
			this.y = LayoutUtils.STAGE_H - this.mFromBottom * this.mAsset_mc.scaleX;
			this.x = (LayoutUtils.STAGE_W - this.mAsset_mc.width) * 0.5f;
		}
		
		/// <summary>
		/// バンドルのjsonのパース
		/// </summary>
		private void ParseBundleJSON(TextAsset tipsJSONTextAsset)
		{
			// A null asset falls back to the tips JSON in Resources and logs an error, so a bundle
			// problem stays visible while hints still work.
			if (tipsJSONTextAsset == null) {
				// バンドルの読み込みに失敗した場合は、Resourcesフォルダからロードする
				var json = Resources.Load("Jsons/tips") as TextAsset;
				this.mTipsJSON = SimpleJSON.JSON.Parse(json.text);

				Debug.LogError("Tipsのbundleがnullです。バンドルの読み込みに問題がないか確認してください。");

			} else {
				this.mTipsJSON = SimpleJSON.JSON.Parse(tipsJSONTextAsset.text);
			}
		}		

		/// <summary>
		/// バンドルのjsonのパース
		/// </summary>
		private void ParseBundleJSON(string json)
		{
			if (json == null) {
				// バンドルの読み込みに失敗した場合は、Resourcesフォルダからロードする
				var jsonasset = Resources.Load("Jsons/tips") as TextAsset;
				this.mTipsJSON = SimpleJSON.JSON.Parse(jsonasset.text);
				
				Debug.LogError("Tipsのjsonがnullです。バンドルの読み込みに問題がないか確認してください。");
				
			} else {
				this.mTipsJSON = SimpleJSON.JSON.Parse(json);
			}
		}
		
		/// <summary>
		/// ヒントの文章の表示を開始させる
		/// </summary>
		private void StartHintTask()
		{
			// The enumerator is kept so that Destroy can stop this exact coroutine.
			this.mHintTask = this.SetHint();
			UnityUtils.StartCoroutine(this.mHintTask);
		}

		/// <summary>
		/// NEWマークをチカチカさせる
		/// </summary>
		private void BlinkNewMark()
		{
			// The closure keeps the angle between frames. Alpha is |sin| of an angle that grows by
			// 0.05 each frame, so the mark fades out and back in about every 63 frames (pi /
			// 0.05).
			float toushin = 0;
			float radiun = 0;
			mNewMark_mc.addEventListener(CEvent.ENTER_FRAME, delegate(CEvent e) {
				radiun += 0.05f;
				toushin = Mathf.Abs(Mathf.Sin(radiun));
				
				this.mNewMark_mc.alpha = toushin;
			});
		}

		/// <summary>
		/// 子要素を追加する
		/// </summary>
		private void AddChildren()
		{
			// -----------------------------------------------
			// [NOTE] AddAssetしないとmCached_mcに対して連続してaddChildした場合に、
			//        新しいものが取られた、などのエラーが出る
			// -----------------------------------------------
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.EMBED_DOWNLOAD_HINT, "HintPalleteView"));
			// Stays hidden until SetHint shows a tip from the unread list.
			this.mNewMark_mc = AppDisplayObjectContainer.AsMovieClip(this.mAsset_mc, "newMarkMc");
			this.mNewMark_mc.visible = false;

			this.AddTitleText();
			this.AddDetailText();
			this.AddNoText();
		}
		
		/// <summary>
		/// タイトルのテキストを追加する
		/// </summary>
		private void AddTitleText()
		{
			// Format and position are set only when the field is first created; reused fields keep
			// them.
			if (mCachedTitle_txt == null) {
				TextFormat tf = ReversidText.CreateFormat(ReversidText.FONT_MINCYO, ReversidText.COLOR_YELLOW_GRAY, 48, TextFieldAlign.CENTER, true, 1.2f);
				this.mTitle_txt = ReversidText.CreateField(tf);
				this.mTitle_txt.width = 860; this.mTitle_txt.height = 90;
				this.mTitle_txt.x = 50; this.mTitle_txt.y = 75;
				this.mTitle_txt.mouseEnabled = false;
				mCachedTitle_txt = mTitle_txt;
			} else {
				mTitle_txt = mCachedTitle_txt;
			}
			this.mAsset_mc.addChild(this.mTitle_txt);
			
		}
		
		/// <summary>
		/// ヒントのテキストを追加する
		/// </summary>
		private void AddDetailText()
		{
			if (mCachedDetail_txt == null) {
				TextFormat tf = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_YELLOW_GRAY, 36, TextFieldAlign.LEFT, true, 1.52f);
				this.mDetail_txt = ReversidText.CreateField(tf);
				
				this.mDetail_txt.width = 868; this.mDetail_txt.height = 200;
				this.mDetail_txt.x = 50; this.mDetail_txt.y = 158;
				this.mDetail_txt.mouseEnabled = false;
				mCachedDetail_txt = mDetail_txt;
			} else {
				mDetail_txt = mCachedDetail_txt;
			}
			this.mAsset_mc.addChild(this.mDetail_txt);
			
		}
		
		/// <summary>
		/// NoのTEXTを追加する
		/// </summary>
		private void AddNoText()
		{
			if (mCachedNo_txt == null) {
				TextFormat tf = ReversidText.CreateFormat("Maverick", ReversidText.BLACK, 30, TextFieldAlign.LEFT, true, 1.2f);
				this.mNo_txt = ReversidText.CreateField(tf);
				
				this.mNo_txt.width = 220; 
				this.mNo_txt.height = 40;
				this.mNo_txt.x = 25; 
				this.mNo_txt.y = 4;
				this.mNo_txt.mouseEnabled = false;
				mCachedNo_txt = mNo_txt;
			} else {
				mNo_txt = mCachedNo_txt;
			}
			this.mAsset_mc.addChild(this.mNo_txt);
		}

		/// <summary>
		/// tipsのidの取得と、既読・未読の判定
		/// </summary>
		private bool ConvertAndGetNotAlreadyRead(ref HashSet<int> readflag, ref string readflagstr, int index)
		{
			// 現在見ているtipsのidを取得
			int tipsId = this.mTipsJSON[index]["id"].AsInt;
			
			// すでに既読のidの場合は除外する。
			if (readflag.Contains(tipsId)) {
				return false;
			}
			
			// 再読取り許容
			string  savekey = UserManager.Instance.User.UserId + "_" + "tips" + "_" + tipsId;
			// A per-user flag equal to 1 is consumed: the key is deleted and the id is added to
			// both the read set and the read string, so the tip no longer counts as new.
			if (PlayerPrefs.GetInt(savekey) == 1) {
				PlayerPrefs.DeleteKey(savekey);
				readflagstr = readflagstr + tipsId + ",";
				readflag.Add(tipsId);
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// 文章を設定する
		/// </summary>
		private IEnumerator SetHint()
		{
			var wait = new WaitForSeconds(HINT_INTERVAL);

			// 表示させるヒントのリスト
			var tips   = new List<SimpleJSON.JSONNode>();
			var tipsNew   = new List<SimpleJSON.JSONNode>();
			
			// 既読済みtipsの取得
			string readflagstr = PlayerPrefs.GetString("_" + "tips" + "_", string.Empty);
			HashSet<int> readflag = new HashSet<int>();

			string[] readlist = readflagstr.Split(',');
			for (int i = 0; i < readlist.Length; ++i) {
				if (!string.IsNullOrEmpty(readlist[i])) {
					readflag.Add(int.Parse(readlist[i]));					
				}
			}
			
			// 表示させるTIPSのリストアップ
			int storeCount = this.mTipsJSON.AsArray.Count;
			for (int i = 0; i < storeCount; ++i) {
				// Called for every tip, not only matching ones, so per-user flags are consumed for
				// tips outside this HintType too.
				bool notAlreadyRead = ConvertAndGetNotAlreadyRead(ref readflag, ref readflagstr, i);

				// JSONNode.ToString gives the JSON form with quotes, hence the quoted literals.
				// ALL takes every tip, MAIN takes main, BATTLE takes battle, pvp and quest, PVP
				// takes battle and pvp, and QUEST takes battle and quest.
				if (this.mHintType == HintType.ALL || 
				    (this.mHintType == HintType.MAIN && this.mTipsJSON[i]["category"].ToString() == "\"main\"") ||
				    (this.mHintType == HintType.BATTLE && (this.mTipsJSON[i]["category"].ToString() == "\"battle\"" || this.mTipsJSON[i]["category"].ToString() == "\"pvp\"" || this.mTipsJSON[i]["category"].ToString() == "\"quest\"")) ||
				    (this.mHintType == HintType.PVP    && (this.mTipsJSON[i]["category"].ToString() == "\"battle\"" || this.mTipsJSON[i]["category"].ToString() == "\"pvp\"")) ||
				    (this.mHintType == HintType.QUEST  && (this.mTipsJSON[i]["category"].ToString() == "\"battle\"" || this.mTipsJSON[i]["category"].ToString() == "\"quest\""))) {
					// A tip enters tipsNew only after entering tips, so the unread list is always
					// a subset of the full list.
					tips.Add(this.mTipsJSON[i]);
					if (notAlreadyRead) {
						tipsNew.Add(this.mTipsJSON[i]);
					}
				}
			}

			if (readlist.Length == 0 && !string.IsNullOrEmpty(readflagstr)) {
				PlayerPrefs.SetString("_" + "tips" + "_", readflagstr);
			}

			while (this.mHintLoop) {
				List<SimpleJSON.JSONNode> target = tips;

				// Unread tips come first; once they are all shown, tips are picked at random from
				// every matching tip.
				if (tipsNew.Count != 0) {
					target = tipsNew;
				}

				this.mHintIndex = UnityEngine.Random.Range(0, target.Count);
				this.mTitle_txt.text = target[this.mHintIndex]["title"];
				this.mDetail_txt.text = target[this.mHintIndex]["text"];
				// The id is zero-padded to four digits, so id 7 shows as TIPS No.0007.
				this.mNo_txt.text = "TIPS No."+FormatNumber(int.Parse(target[this.mHintIndex]["id"]), 4);

				// The mark shows only when the tip came from tipsNew, so mHintIndex indexes
				// tipsNew here. The shown tip is recorded as read, removed so it cannot come up as
				// new again, and the list is saved at once.
				this.mNewMark_mc.visible = tipsNew.Count!=0;
				if (this.mNewMark_mc.visible) {
					readflagstr = readflagstr + tipsNew[this.mHintIndex]["id"].AsInt + ",";						
					tipsNew.RemoveAt(this.mHintIndex);
					PlayerPrefs.SetString("_" + "tips" + "_", readflagstr);
				}

				// Waits HINT_INTERVAL before showing the next tip.
				yield return wait;
			}

			yield return null;
		}
		
		/// <summary>
		/// NO表記フォーマット
		/// </summary>
		string FormatNumber(int n, int keta)
		{
			string an = string.Empty;
			
			if (Math.Pow(10, keta)< n) {
				an = string.Empty + n;
			} else {
				an = n + string.Empty;
			}
			
			// Prepends a zero for each power of ten from 10^(keta-1) down to 10 that exceeds n.
			// With keta 4, 7 becomes 0007, 123 becomes 0123, and 12345 stays as it is.
			for (int i = keta-1; i > 0; i-- ) {
				double h = Math.Pow(10,i);
				if (n < h) {
					an = "0"+an;
				}
			}
			
			return an;
		}
	}
}
