/*
 * Base for modal alert dialogs. The constructor builds a dimming curtain, a container and a body
 * with paper and footer; subclasses then add title, message and buttons and call Layout, which
 * stretches the paper to the body and centres it. ShowAt pushes the alert on a static stack shared
 * by every alert, hides the ones beneath, tweens it in, plays a sound after a short delay and
 * registers it for the back key. A button, the back key or Select stores an index, runs the
 * callback and then Destroy, which takes the alert off the stack and reshows the one below if this
 * one was on top.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.UIControls;
using BraleZo.ReversiD.Services;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.events;
using pumpkin.tweener;
using pumpkin.utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace BraleZo.ReversiD.Alerts
{

	/**
	 * アラート基盤クラス
	 */
	public abstract class AbstractAlert : AppDisplayObjectContainer, IAlert, IHardKeyBackable
	{

		/// <summary>
		/// Shared by every alert instance: the top entry is the one on screen, ShowAt pushes and
		/// Destroy removes.
		/// </summary>
		static protected Stack<IAlert> mStack = new Stack<IAlert> ();

		/// <summary>
		/// These values end up in SelectedIndex and are passed to the callback; LAW_BUTTON_INDEX is
		/// only compared in IsSelectLaw here.
		/// </summary>
		public const int CLOSE_INDEX = -9999;
		public const int POSITIVE_INDEX = 1000;
		public const int NEGATIVE_INDEX = 2000;
		public const int LAW_BUTTON_INDEX = 999;

		public const string CLOSE_LABEL = "閉じる";
		public const string POSITIVE_LABEL = "は い";
		public const string NEGATIVE_LABEL = "いいえ";

		/** 効果音 */
		protected string mSeType = "sfx_sys005";

		/** 親オブジェクト */
		protected DisplayObjectContainer mTarget_mc;

		/** 子コンテナ */
		protected DisplayObjectContainer mContainer_mc;

		/** ダイアログ本体 */
		protected MovieClip mBody_mc;

		/** 紙 */
		protected AlertPaper mPaper_mc;

		/** 背景カーテン */
		protected BackgroundView mBg_mc;

		/** コールバック */
		protected Action<IAlert, int> mSelectedCallback;

		/// <summary>
		/// Filled once by the static constructor: fade to full alpha and slide to y 0 over 0.2 s
		/// after a 0.02 s delay.
		/// </summary>
		private static readonly GenericCollection SHOW_TWEEN_PARAMS;

		/** タイトルを持つならば */
		protected AlertTitle mTitle_mc;

		/** メッセージを持つならば */
		protected AlertMessage mMessage_mc;

		/** ボタン置き場 */
		protected DisplayObjectContainer mFooter_mc;

		/** 罫線1 */
		protected MovieClip mHLine_1_mc;

		/** 罫線2 */
		protected MovieClip mHLine_2_mc;

		/// <summary>
		/// Makes Destroy run its teardown once, even when called again through Close or Hide.
		/// </summary>
		private bool mDestroy;

		protected List<AlertButton> mButtons = new List<AlertButton>();

		/// <summary>
		/// Static, so one listener hears every alert; the empty delegate lets it be raised without
		/// a null check.
		/// </summary>
		public static event EventHandler<AlertEventArgs> AlertEvent = delegate{};

		static AbstractAlert(){
			SHOW_TWEEN_PARAMS = new GenericCollection ();
			SHOW_TWEEN_PARAMS.Add ("alpha", 1f);
			SHOW_TWEEN_PARAMS.Add ("y", 0);
			SHOW_TWEEN_PARAMS.Add ("delay", 0.02f);
			SHOW_TWEEN_PARAMS.Add ("time", 0.2f);
			SHOW_TWEEN_PARAMS.Add ("transition", "easeInOutExpo");
		}

		/// <summary>
		/// AddChildren calls the abstract CreateBody here, before any subclass constructor body
		/// runs, so a subclass's CreateBody cannot rely on fields its own constructor sets.
		/// </summary>
		public AbstractAlert(){
			AddChildren ();
		}

		public AbstractAlert(Action<IAlert,int> selectedCallback)
		{
			this.mSelectedCallback = selectedCallback;
			AddChildren ();
		}
		/// <summary>
		/// Drops the back-key registration and the callback first, tears down texts and buttons,
		/// detaches from the parent, then updates the stack and raises the disappear event before
		/// the base teardown.
		/// </summary>
		public override void Destroy ()
		{
			if (mDestroy) {
				return;
			}
			mDestroy = true;

			HardKeyInputService.Instance.UnregisterOneShot (this);

			mSelectedCallback=null;
			RemoveMessage ();
			RemoveTitle ();
			mButtons.ForEach(btn=>btn.Destroy());
			mButtons = null;

			if (mTarget_mc != null) {
				mTarget_mc.removeChild(this);
				mTarget_mc = null;
			}
			if (mBg_mc != null) {
				mBg_mc.Destroy ();
				mBg_mc = null;
			}
			// Removes this alert from the stack, even when a newer alert was shown above it.
			bool wasTop = mStack.Count > 0 && ReferenceEquals (mStack.Peek (), this);
			if (wasTop) {
				mStack.Pop();
			} else if (mStack.Contains (this)) {
				// The stack enumerates top first, so Reverse is needed to push the newest alert
				// last. Example: stack A,B,C with C on top; destroying B enumerates C,A, reversed
				// to A,C, so C stays on top.
				mStack = new Stack<IAlert> (mStack.Where (a => !ReferenceEquals (a, this)).Reverse ());
			}
			// Only when the removed alert was the visible one is the next one down shown again,
			// replaying its tween, sound and appear event.
			if (wasTop && mStack.Count > 0) {
				var top = mStack.First ();
				(top as AbstractAlert).Show();
			}
			AlertEvent (this, new AlertEventArgs (false));
			base.Destroy ();
		}

		/// <summary>
		/// Every stacked alert is cast to AbstractAlert and hidden so only the newest shows;
		/// calling ShowAt twice on one alert would push it twice.
		/// </summary>
		public virtual void ShowAt(DisplayObjectContainer target_mc, string se = "sfx_sys005")
		{
			foreach(AbstractAlert a in mStack)
			{
				a.visible = false;
			}
			mStack.Push(this);

			this.mTarget_mc = target_mc;
			mTarget_mc.addChild(this);
			mSeType = se;
			Show ();

			// 戻るキーの管理に登録。
			if(HardKeyInputService.Instance != null)
				HardKeyInputService.Instance.RegisterOneShot(this);

			// 他の子機関で確保しているボタンを解放しておく
			UIButtonCallback.CancelAll ();
		}
		/// <summary>
		/// Tears the alert down without running the selection callback, unlike Close.
		/// </summary>
		public void Hide( )
		{
			Destroy();
		}

		/// <summary>
		/// The container starts 40 lower and transparent so the shared tween slides it up into
		/// place; the sound waits 0.25 s in a coroutine.
		/// </summary>
		private void Show()
		{
			this.visible = true;
			this.mContainer_mc.y = 40;
			this.mContainer_mc.alpha = 0;

			Tweener.addTween(mContainer_mc, SHOW_TWEEN_PARAMS);

			UnityUtils.StartCoroutine (PlaySE ());
			AlertEvent (this, new AlertEventArgs (true));
		}

		private System.Collections.IEnumerator PlaySE(){
			yield return new UnityEngine.WaitForSeconds (0.25f);
			AudioManager.PlayAudioEvent(this.mSeType);
		}

		public float InnerWidth
		{
			get
			{	// 入力フォームなど内側にObjectをレイアウトするとき使う
				return this.mPaper_mc.width * 0.7f;
			}
		}
		/// <summary>
		/// Centres the 70% inner area: a paper 800 wide gives InnerWidth 560 and InnerLeft (800 -
		/// 560) / 2 = 120.
		/// </summary>
		public float InnerLeft
		{
			get
			{	// 入力フォームなど内側にObjectをレイアウトするとき使う
				return (mPaper_mc.width - this.InnerWidth)*0.5f;
			}
		}
		/// <summary>
		/// Set just before Close, so the callback and the IsSelect properties see the chosen
		/// button; it reads 0 until then.
		/// </summary>
		public int SelectedIndex
		{
			get;
			protected set;
		}
		public bool IsSelectClose
		{
			get
			{
				return SelectedIndex == CLOSE_INDEX;
			}
		}
		public bool IsSelectPositive
		{
			get
			{
				return SelectedIndex == POSITIVE_INDEX;
			}
		}

		public bool IsSelectNegative
		{
			get
			{
				return SelectedIndex == NEGATIVE_INDEX;
			}
		}
		public bool IsSelectLaw
		{
			get
			{
				return SelectedIndex == LAW_BUTTON_INDEX;
			}
		}

		public MovieClip Linkage(string name)
		{
			return LinkageSWF.CreateMovieClip (LinkageSWF.EMBED_ALERT, name);
		}

		/** 戻るボタンによる処理が可能か */
		private bool mHardKeyBackable = true;

		/// <summary>
		/// False while the alert is hidden under a newer one, because ShowAt sets visible to false
		/// on the lower alerts.
		/// </summary>
		public bool HardKeyBackable
		{
			get
			{
				return mHardKeyBackable && base.visible;
			}
			set
			{
				mHardKeyBackable = value;
			}
		}

		/** 戻るボタンが押されました */
		public virtual void OnTapHardKeyBackButton()
		{
			// The back key behaves like the close button and passes CLOSE_INDEX to the callback.
			if (this.HardKeyBackable) {
				this.SelectedIndex = CLOSE_INDEX;
				this.Close ();
			}
		}


		/** ダイアログを作る */
		protected abstract MovieClip CreateBody();

		/// <summary>
		/// Order matters: subclass alignment first, then the paper is reset at scale 1 and
		/// stretched to the body's unscaled height, and only then is the body scaled to the stage
		/// and centred. The centred y is kept as the position to return to when the keyboard
		/// closes.
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
			this.AlignAssets ();
			this.mPaper_mc.Reset ();
			this.Scale (this.mBody_mc, 1f);
			this.mPaper_mc.AdjustHeight (this.mBody_mc.height);

			if (this.mBody_mc != null) {
				LayoutUtils.ScaleToStageScale (this.mBody_mc);
				this.mBody_mc.x = (LayoutUtils.STAGE_W - this.mBody_mc.width) * 0.5f;
				this.mBody_mc.y = (LayoutUtils.STAGE_H - this.mBody_mc.height) * 0.5f;
			}

			mKeyboardCloseY = this.mBody_mc.y;
		}

		/// <summary>
		/// Child order sets the stacking: the curtain lies behind the container, the paper is
		/// inserted at index 0 so it sits behind everything in the body clip, and the footer goes
		/// on top.
		/// </summary>
		protected virtual void AddChildren()
		{
			this.AddAsset (null);	// 親も用意する
			this.mBg_mc = new BackgroundView (0.8f, true);
			this.mAsset_mc.addChild(this.mBg_mc);

			this.mContainer_mc = new DisplayObjectContainer ();
			this.mAsset_mc.addChild (mContainer_mc);

			/** ダイアログの本体の生成 */
			this.mBody_mc = CreateBody ();

			mPaper_mc = new AlertPaper (AsMovieClip (mBody_mc, "paper_mc"));
			this.mBody_mc.addChildAt (mPaper_mc, 0);
			mContainer_mc.addChild (mBody_mc);

			mFooter_mc = new DisplayObjectContainer ();
			this.mBody_mc.addChild (mFooter_mc);
		}

		/// <summary>
		/// AlignTitleLine reads mHLine_1_mc without a null check, so this must run before the Align
		/// methods.
		/// </summary>
		protected void InitLines()
		{
			this.mHLine_1_mc = AsMovieClip (mBody_mc, "hLine_1_mc");
			this.mHLine_2_mc = AsMovieClip (mBody_mc, "hLine_2_mc");
		}
		/// <summary>
		/// A null title adds nothing; a second call returns the first title and ignores the new
		/// text. The title is placed at y 160, and AlignTitleLine puts the first line under it.
		/// </summary>
		protected AlertTitle AddTitle(string title, int size=53)
		{
			if (title == null) {
				return null;
			}
			if (this.mTitle_mc != null) {
				return this.mTitle_mc;
			}
			this.mTitle_mc = new AlertTitle (this.InnerWidth, title, size);
			this.mBody_mc.addChild (this.mTitle_mc);
			this.mTitle_mc.x = this.InnerLeft;
			this.mTitle_mc.y = 160;
			return this.mTitle_mc;
		}

		/// <summary>
		/// Replaces any earlier message; toY is only a starting point, since AlignMessageAndLines
		/// moves the message under the first line.
		/// </summary>
		protected AlertMessage AddMessage(string message, float toY = 305)
		{
			this.RemoveMessage ();
			this.mMessage_mc = new AlertMessage (this.InnerWidth, message);
			this.mBody_mc.addChild (mMessage_mc);
			this.mMessage_mc.y = toY;
			this.mMessage_mc.x = this.InnerLeft;

			return this.mMessage_mc;
		}

		/// <summary>
		/// A null label falls back to CLOSE_LABEL; center uses the whole body width, not the inner
		/// area.
		/// </summary>
		protected AlertButton AddCloseButton(AlertButtonStyle style = AlertButtonStyle.LIGHT_BROWN_2, MovieClip asset = null, bool center = false, string label = CLOSE_LABEL)
		{
			AlertButton result = this.AddAlertButton (CLOSE_INDEX, label ?? CLOSE_LABEL, style, asset);
			if (center) {
				result.x = (this.mBody_mc.width - result.width) * 0.5f;
			}
			this.mFooter_mc.addChild (result);
			return result;
		}

		/// <summary>
		/// Each button routes presses to OnSelect with its index and is tracked in mButtons so
		/// Destroy can release it.
		/// </summary>
		protected AlertButton AddAlertButton(int index, string label, AlertButtonStyle style, MovieClip asset=null)
		{
			var button = new AlertButton(index, label, this.OnSelect, style, asset);
			this.mButtons.Add (button);
			this.mFooter_mc.addChild (button);
			return button;
		}

		private void OnSelect(AlertButton button, int index)
		{
			this.SelectedIndex = index;
			this.Close ();
		}

		protected void Select(int index)
		{
			this.SelectedIndex = index;
			this.Close ();
		}

		/// <summary>
		/// The callback runs before Destroy, so it can still read SelectedIndex. If the callback
		/// shows another alert, that alert is pushed above this one, and Destroy then removes this
		/// one from the middle of the stack without reshowing anything.
		/// </summary>
		protected void Close()
		{
			if (mSelectedCallback != null) {
				this.mSelectedCallback (this, SelectedIndex);
			}
			this.Destroy ();
		}

		private void RemoveMessage()
		{
			if (this.mMessage_mc != null) {
				this.mMessage_mc.Destroy ();
				this.mBody_mc.removeChild (mMessage_mc);
				this.mMessage_mc = null;
			}
		}

		private void RemoveTitle()
		{
			if (this.mTitle_mc != null) {
				this.mTitle_mc.Destroy ();
				this.mBody_mc.removeChild (mTitle_mc);
				this.mTitle_mc = null;
			}
		}

		/// <summary>
		/// Example: a title at y 160 with height 60 puts the line at 250; with no title the line
		/// sits at 170.
		/// </summary>
		protected void AlignTitleLine()
		{
			if (this.mTitle_mc != null) {
				this.mHLine_1_mc.y = this.mTitle_mc.y + this.mTitle_mc.height + 30;
			} else {
				this.mHLine_1_mc.y = 170;
			}
		}

		protected void AlignMessageAndLines(float messageMarginTop=65, float messageMarginBottom=50)
		{
			if (this.mMessage_mc == null || this.mHLine_1_mc == null || this.mHLine_2_mc == null) {
				return;
			}
			this.mMessage_mc.y = this.mHLine_1_mc.y + messageMarginTop;
			this.mHLine_2_mc.y = this.mMessage_mc.y + this.mMessage_mc.TextHeight + messageMarginBottom;

		}

		protected void AlignFooter(DisplayObject target)
		{
			this.mFooter_mc.y = target.y + 60;
		}

		protected void AlignForDefaultAlert(float messageMarginTop=65, float messageMarginBottom=50)
		{	// バリエーションの中でも一般的な手続きを用意しておく
			this.AlignTitleLine ();
			this.AlignMessageAndLines (messageMarginTop, messageMarginBottom);
			this.AlignFooter (this.mHLine_2_mc);
		}
		protected virtual void AlignAssets()
		{
		}

		/// <summary>
		/// The negative button sits at the inner left edge; the positive one starts 20 past its
		/// width, so its place depends on the negative label.
		/// </summary>
		protected void Add2ColumnButtons(string positiveLabel, string negativeLabel)
		{
			AlertButton cancel_btn = this.AddAlertButton (NEGATIVE_INDEX, negativeLabel, AlertButtonStyle.LIGHT_BROWN_2);
			cancel_btn.x = this.InnerLeft;
			float margin = 20;
			float cancel_w = cancel_btn.width;
			AlertButton execute_btn = this.AddAlertButton (POSITIVE_INDEX, positiveLabel, AlertButtonStyle.DARK_BROWN_2);
			execute_btn.x = this.InnerLeft + cancel_w + margin;
		}
		/// <summary>
		/// Layout stores mKeyboardCloseY; mKeyboardOpenY is read by SetUpInputField but not
		/// assigned in this class, so it stays 0 unless a subclass sets it.
		/// </summary>
		protected float mKeyboardCloseY;
		protected float mKeyboardOpenY;
		/// <summary>
		/// The positive button starts disabled and turns on only when the text has at least
		/// minChars characters and the input reports Valid; with minChars 4 it stays off at 3
		/// characters. Focus moves the body to mKeyboardOpenY and back, and a click on the paper
		/// closes the keyboard.
		/// </summary>
		protected void SetUpInputField(InputTextView input_mc, AlertButton positive_btn, int minChars, Action inputCallback = null)
		{
			positive_btn.Enabled = false;
			input_mc.InputTextChangeEvent += (sender, e) => {
				positive_btn.Enabled = input_mc.Text.Length >= minChars && input_mc.Valid;
				if(inputCallback != null) inputCallback();
			};
			input_mc.InputTextFocusEvent += (sender, e) => {
				if (e.IsFocus) {
					// お知らせを上に持っていく
					this.mBody_mc.y = mKeyboardOpenY;
				} else {
					this.mBody_mc.y = mKeyboardCloseY;
				}
			};
			mPaper_mc.addEventListener (MouseEvent.CLICK, e => {
				input_mc.CloseKeyboard();
			});
		}

	}
}
