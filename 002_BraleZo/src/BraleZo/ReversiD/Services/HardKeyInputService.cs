/*
 * Turns the Escape, Home and Menu keys into a back action for the rest of the app. One instance
 * persists across scene loads. Update records a key release and acts on it in the following
 * frame's Update. A back press goes to the most recently registered one-shot target, which is
 * removed once handled. When no one-shot targets are registered, it goes to every handler
 * subscribed to BackEvent instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BraleZo.ReversiD.Services {
	public class HardKeyBackEventArgs : EventArgs
	{
	}

	public class HardKeyInputService : MonoBehaviour {

		/// <summary>
		/// このサービスのシングルトン実体
		/// </summary>
		private static HardKeyInputService mInstance;
		/// <summary>
		/// このサービスのシングルトン実体
		/// </summary>
		public static HardKeyInputService Instance {
			get{ 
				return mInstance;
			}
		}

		/// <summary>
		/// Android戻るキーが押されたかどうかのフラグ
		/// </summary>
		private bool mBackSelected;

		/// <summary>
		/// 戻るキーの強制処理スタック
		/// </summary>
		private List<IHardKeyBackable> mHighPriortyOneShotStack = new List<IHardKeyBackable>();



		/// <summary>
		/// 戻るキーイベントへのアクセス（デリゲート管理用）
		/// </summary>
	    private event EventHandler<HardKeyBackEventArgs> BackEvent = delegate { };

		/// <summary>
		/// 初期化処理
		/// </summary>
		void Awake ()
		{
			// Any later copy destroys its own GameObject, so only the first instance handles keys.
			if (mInstance != null) {
				Destroy (gameObject);
				return;
			}

			DontDestroyOnLoad (gameObject);

			mInstance = this;

			Enabled = true;
		}

		void Start() {
			Test();
		}

		/// <summary>
		/// Android戻るキーが押されたことの検知
		/// </summary>
		void Update ()
		{
			if (!Enabled) {
				return;			
			}

			// Runs before polling, so a key released in frame N is handled in frame N+1. A flag
			// set just before Enabled went false is handled once Enabled is true again.
			if (mBackSelected) {
				Back ();
				mBackSelected = false;
			}

			if (Input.GetKeyUp (KeyCode.Home) || Input.GetKeyUp (KeyCode.Escape) || Input.GetKeyUp(KeyCode.Menu)) {
				mBackSelected = true;
			}
		}

		/// <summary>
		/// サービスの生死状態
		/// </summary>
		public bool Enabled
		{
			set;
			get;
		}

		/// <summary>
		/// 戻るキーイベント登録
		/// </summary>
		/// <param name="action">イベント発生時の呼び出されるデリゲート</param>
		public void RegisterBackEvent(EventHandler<HardKeyBackEventArgs> action) {
			// Removing the handler first stops it from being added twice, so it runs once per
			// press.
			UnregisterBackEvent (action);
			BackEvent += action;
		}

		/// <summary>
		/// 戻るキーイベント破棄
		/// </summary>
		/// <param name="action">破棄されるデリゲート</param>
		public void UnregisterBackEvent(EventHandler<HardKeyBackEventArgs> action) {
			BackEvent -= action;
		}

		/// <summary>
		/// ワンショットのイベントを登録
		/// </summary>
		/// <param name="target">実行インスタンス</param>
		public void RegisterOneShot(IHardKeyBackable target) {
			// Registering an existing target again moves it to the end of the list, which makes it
			// the next one to run.
			UnregisterOneShot(target);
			mHighPriortyOneShotStack.Add(target);
		}

		/// <summary>
		/// ワンショットのイベントを破棄
		/// </summary>
		/// <param name="target">実行インスタンス</param>
		public void UnregisterOneShot(IHardKeyBackable target) {
			if (mHighPriortyOneShotStack.Contains(target)) {
				mHighPriortyOneShotStack.Remove(target);
			}
		}

		/// <summary>
		/// すべてのワンショットのイベントを破棄
		/// </summary>
		public void UnregisterAllOneShot() {
			mHighPriortyOneShotStack.Clear();
		}

		/// <summary>
		/// 戻るキーが押された際の実行処理
		/// </summary>
		private void Back () {
			
			if(mHighPriortyOneShotStack.Count != 0){
				
				//優先スタックの先頭側を実行し、使用済みワンショットは削除
				var target = mHighPriortyOneShotStack[mHighPriortyOneShotStack.Count - 1];
				// The target is removed before it is called, so a target that re-registers itself
				// inside its handler stays registered for the next press.
				UnregisterOneShot(target);
				target.OnTapHardKeyBackButton();
				
			} else {
			
				Debug.LogWarning("Back hard key selected.\n");
				// Because BackEvent starts with an empty delegate, this call works even when no
				// handlers are registered.
				BackEvent(this, new HardKeyBackEventArgs());	//登録されたデリゲートを実行
                Test();
			}

		}

		private void Test() {

		}

	}
}
