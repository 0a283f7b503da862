/*
 * Text input built on a bitmap TTF text field. A click focuses the field, focus-in opens a
 * touchscreen keyboard, and an ENTER_FRAME handler copies the keyboard text into the field each
 * frame until the keyboard goes inactive. Every change passes through SetTextField, which
 * subclasses override to pre-filter; it then strips disallowed characters and raises
 * InputTextChangeEvent only when the text differs from the last one sent. InputTextFocusEvent
 * reports the keyboard opening and closing, and the overridable Validate sets the Valid flag sent
 * with each change.
 */
using System;
using System.Text.RegularExpressions;
using BraleZo.ReversiD.Common;
using pumpkin.display;
using pumpkin.events;
using pumpkin.swf;
using pumpkin.text;
using UnityEngine;
using Input = UnityEngine.Input;

namespace BraleZo.ReversiD.Views
{
	/// <summary>
	/// 入力テキスト表示オブジェクトコンテナ
	/// </summary>
	public class InputTextView : AppDisplayObjectContainer
	{
		/// <summary>
		/// 入力可能な文字パターン
		/// </summary>
		private const string PATTERN_1 = @"[^\w/:; ()&@.?,!”[\]{}#%^*+=~！”＃＄％＆’（）＝～｜‘｛＋＊｝＜＞？＿－＾＠「；：」、。・\-]";

		/// <summary>
		/// 入力不可能の文字パターン
		/// </summary>
		private const string PATTERN_2 = @"[\¥￥\\]";

		/// <summary>
		/// 入力テキストが更新されたときのイベント
		/// </summary>
		public event EventHandler<InputTextChangeEventArg> InputTextChangeEvent
		{
			add { this.mInputTextChangeEvent += value; }
			remove { this.mInputTextChangeEvent -= value; }
		}
		/// <summary>
		/// The backing events start with an empty delegate, so invoking them with no subscribers
		/// does not throw.
		/// </summary>
		event EventHandler<InputTextChangeEventArg> mInputTextChangeEvent = delegate {};

		/// <summary>
		/// 入力の始まりまたは終わりのイベント
		/// </summary>
		public event EventHandler<InputTextFocusEventArg> InputTextFocusEvent
		{
			add { this.mInputTextFocusEvent += value; }
			remove { this.mInputTextFocusEvent -= value; }
		}
		event EventHandler<InputTextFocusEventArg> mInputTextFocusEvent = delegate {};

		// キーボード入力
		protected TouchScreenKeyboard mKeyboard;

		// キーボードが開かれているかどうか
		protected bool mOpenedKeyboard = false;

		// 入力テキストフィールド
		protected UnityTTFBitmapTextField mInput_txt;

		// 入力形式のタイプ
		protected TouchScreenKeyboardType mKeyboardType;

		// 破棄されたかどうか
		protected bool mDestroy = false;

		// フォントサイズ
		private int mFontSize;

		// 最大文字数
		private int mMaxChars;

		// 複数行かどうか
		private bool mMultiline;

		// 最後にイベントを送信したテキスト
		private string mLastDispatchedText;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="asset">アセット</param>
		/// <param name="multiline">true:複数行、false:単一行</param>
		/// <param name="fontSize">フォントサイズ</param>
		/// <param name="maxChars">最大文字数</param>
		public InputTextView(MovieClip asset, bool multiline, int fontSize = 68, int maxChars = 10) : base(asset)
		{
			this.mMultiline = multiline;
			this.mFontSize = fontSize;
			this.mMaxChars = maxChars;
			this.mKeyboardType = TouchScreenKeyboardType.Default;
			// AddChildren sizes the field from this container's width and height, which come from
			// the asset passed to the base constructor.
			this.AddChildren();
			this.AddEvents();

			this.Layout();
		}

		/// <summary>
		/// 破棄処理
		/// </summary>
		public override void Destroy()
		{
			// Set first so that CloseKeyboard below skips the focus-lost event, and later
			// SetTextField or DispatchChangeEvent calls do nothing.
			this.mDestroy = true;
			this.mInput_txt.removeEventListener(FocusEvent.FOCUS_OUT, this.OnFocusOut);
			this.removeEventListener(CEvent.ENTER_FRAME, this.OnChangedInTouchDevice);
			// stage may be null here, as CloseKeyboard also allows.
			if (this.stage != null) {
				this.stage.focus = null;
			}
			this.CloseKeyboard();
			base.Destroy();
		}
		
		/// <summary>
		/// 入力テキストが有効かどうか
		/// </summary>
		public bool Valid
		{
			get { return this.Validate(); }
		}
		
		/// <summary>
		/// 入力不可能にする
		/// </summary>
		public void Disabled()
		{
			this.mInput_txt.mouseEnabled = false;
			this.mInput_txt.mouseChildrenEnabled = false;
			this.mInput_txt.alpha = 0.5f;
		}
		
		/// <summary>
		/// テキスト
		/// </summary>
		public string Text
		{
			get { return this.mInput_txt.text; }
			set { this.SetTextField(value); }
		}

		/// <summary>
		/// フィールド
		/// </summary>
		public UnityTTFBitmapTextField InputField
		{
			get { return this.mInput_txt; }
		}

		/// <summary>
		/// キーボードを閉じる
		/// </summary>
		public void CloseKeyboard()
		{
			// フォーカスを外す
			if (this.stage != null) {
				if (this.stage.focus == this.mInput_txt) {
					this.stage.focus = null;
				}
			}

			//フォーカス取った場合に閉じられたら送る
			if (!this.mDestroy && this.mKeyboard != null) {
				// Focus-lost is raised only when a keyboard was open and the view is not being
				// destroyed.
				this.mInputTextFocusEvent(this, new InputTextFocusEventArg(false));
			}
			
			if (this.mKeyboard != null) {
				this.mKeyboard.active = false;
			}
			
			// Clearing the reference stops OnChangedInTouchDevice from reading the keyboard on
			// later frames.
			this.mKeyboard = null;
		}

		/// <summary>
		/// レイアウトを行う
		/// </summary>
		protected override void Layout()
		{
			base.Layout();
		}
		
		/// <summary>
		/// テキストの有効性を検証する
		/// </summary>
		/// <returns>真ならば有効、偽ならば無効</returns>
		protected virtual bool Validate()
		{
			// Valid when the text has at least one non-whitespace character; an empty string
			// fails.
			return Regex.IsMatch(this.Text, @"\S");
		}
		
		/// <summary>
		/// 入力欄のテキストを設定する
		/// </summary>
		/// <param name="newText">新しいテキスト</param>
		protected virtual void SetTextField(string newText)
		{
			// PATTERN_1 is a negated class, so Replace deletes every character outside the listed
			// set; PATTERN_2 then deletes yen signs and backslashes.
			if (this.mDestroy) return;

			// 入力可能文字だけに絞る
			string applyText = Regex.Replace(newText, PATTERN_1, string.Empty);

			// 入力不可文字は消す
			applyText = Regex.Replace(applyText, PATTERN_2, string.Empty);

			// 入力可能文字だけに絞ったテキストをセットする
			this.mInput_txt.text = applyText;

			// そのテキストで入力済みを発行
			DispatchChangeEvent(applyText);
		}
		
		/// <summary>
		/// キーボードにテキストを設定する
		/// </summary>
		/// <param name="text">テキスト</param>
		protected virtual void SetKeyboardText(string text)
		{
			if (this.mDestroy || this.mKeyboard == null) {
				return;
			}
			this.mKeyboard.text = text;
		}
		
		/// <summary>
		/// 変更イベントを発火させる
		/// </summary>
		/// <param name="dispatchText">変更した文字列</param>
		protected void DispatchChangeEvent(string dispatchText)
		{
			if (this.mDestroy) return;
			// Only text that differs from the last dispatched text raises the event, so polling
			// unchanged keyboard text every frame fires nothing.
			if (this.mLastDispatchedText != dispatchText) {
				this.mLastDispatchedText = dispatchText;
				InputTextChangeEventArg e = new InputTextChangeEventArg(this.Valid, this.Text);
				this.mInputTextChangeEvent(this, e);
			}
		}
		
		/// <summary>
		/// Editor(KeyPress) で入力された時
		/// </summary>
		/// <param name="e">Event</param>
		protected virtual void OnChangedInEditor(CEvent e)
		{
			// Re-applies the filters to whatever the field holds after a key press.
			this.SetTextField(this.mInput_txt.text);
		}

		/// <summary>
		/// タッチデバイスで入力された時
		/// </summary>
		/// <param name="e">Event</param>
		protected virtual void OnChangedInTouchDevice(CEvent e)
		{
			if (this.mKeyboard == null) {
				return;
			}
			
			// When a stage exists, only the focused field takes the keyboard text.
			if (this.stage != null) {
				if (this.stage.focus != this.mInput_txt) {
					return;
				}
			}

			// An inactive keyboard has been dismissed: its final text is applied first, then
			// closing raises focus-lost.
			if (!this.mKeyboard.active) {
				this.SetTextField(this.mKeyboard.text);
				this.CloseKeyboard();
			} else {
				this.SetTextField(this.mKeyboard.text);
			}
		}
		
		/// <summary>
		/// 子要素を追加する
		/// </summary>
		private void AddChildren()
		{
			TextFormat tf = null;
			tf = ReversidText.CreateFormat(ReversidText.FONT_GOTHIC, ReversidText.COLOR_BROWN_DARK, this.mFontSize, TextFieldAlign.CENTER, this.mMultiline, 1.2f);
			this.mInput_txt = ReversidText.CreateField(tf);
			// Leaves a 15-unit margin on each side: the width is 30 less than the container and x
			// is 15.
			this.mInput_txt.width = this.width - 30; this.mInput_txt.height = this.height;
			this.mInput_txt.type = TextFieldType.INPUT;
			this.mInput_txt.maxChars = this.mMaxChars;
			this.mInput_txt.x = 15;
			this.mInput_txt.y = 28;
			this.mInput_txt.text = string.Empty;
			this.addChild(this.mInput_txt);
		}
		
		/// <summary>
		/// イベントを追加する
		/// </summary>
		private void AddEvents()
		{
			this.mInput_txt.addEventListener(FocusEvent.FOCUS_IN, this.OnFocusIn);
			this.addEventListener(MouseEvent.CLICK, this.OnMouseClick);
			// Turns IME composition on for Unity input as a whole, not just for this field.
			Input.imeCompositionMode = IMECompositionMode.On;
			this.addEventListener(CEvent.ENTER_FRAME, this.OnChangedInTouchDevice);			
		}
		
		/// <summary>
		/// キーボードを開く
		/// </summary>
		private void OpenKeyboard()
		{
			// Opens with the current text; SetKeyboardText then lets subclasses replace it, as
			// InputUserIdView does by sending digits only.
			this.mKeyboard = TouchScreenKeyboard.Open(this.mInput_txt.text, this.mKeyboardType);
			InputTextFocusEventArg e = new InputTextFocusEventArg(true);
			this.mInputTextFocusEvent(this, e);
			this.SetKeyboardText(this.Text);
		}

		private void OnMouseClick(CEvent e)
		{
			// Moves stage focus to the field; OnFocusIn, which is registered for FOCUS_IN, opens
			// the keyboard.
			this.stage.focus = this.mInput_txt;
			e.cancel();
		}

		private void OnFocusIn(CEvent e)
		{
			this.OpenKeyboard();
			// Added on each focus-in and removed by OnFocusOut itself or by Destroy.
			this.mInput_txt.addEventListener(FocusEvent.FOCUS_OUT, this.OnFocusOut);
		}

		private void OnFocusOut(CEvent e)
		{
			this.mInput_txt.removeEventListener(FocusEvent.FOCUS_OUT, this.OnFocusOut);
		}
	}
}
