namespace BraleZo.ReversiD.Battles.Models
{
	using System;
	using System.Collections;
	using UnityEngine;
	using Alerts;
	using Bridge;
	using Common;
	using Services;

	/// <summary>
	/// Confirm stop.
	/// </summary>
	public static class ConfirmRecoveryBattle
	{
		/// <summary>
		/// All state is static, so only one recovery prompt can be live at a time, and a finished
		/// one stays finished because nothing resets these flags.
		/// </summary>
		private static bool _reconfirm;
		/// <summary>
		/// Set by Release and never cleared, so once a choice is made, further opens and back key
		/// presses do nothing.
		/// </summary>
		private static bool _determined;
		private static bool _isClosing;
		private static Action _recovery;
		private static Action _cancel;

		/// <summary>
		/// Create the confirmation dialog.
		/// </summary>
		/// <param name="recovery">Recover.</param>
		/// <param name="cancel">Cancel.</param>
		public static void CreateDialog(Action recovery, Action cancel)
		{
			_recovery = recovery;
			_cancel = cancel;

			// The back key handler is registered before the first dialog opens so a press while it
			// is showing switches between the two questions.
			EnabledBackHardKey(true);

			OpenConfirmDialog();
		}

		/// <summary>
		/// Open the confirmation dialog.
		/// </summary>
		public static void OpenConfirmDialog()
		{
			// Guards against reopening after a choice, which could otherwise run the recovery or
			// cancel callback a second time.
			if (_determined)
			{
				return;
			}

			// Open interruption question dialog layer.
			if (!_reconfirm)
			{
				MainBattleBridge.CreateCommonDialog(
					null,
					AlertDefinition.EnumToMessage(AlertDefinition.Message.RECOVERY_QUEST),
					AlertDefinition.EnumToLabel(AlertDefinition.Label.YES),
					AlertDefinition.EnumToLabel(AlertDefinition.Label.NO),
					(alert, i) =>
					{
						if (i == MainBattleBridge.NEGATIVE_INDEX)
						{
							// Answering no to resuming does not cancel directly; it asks a second
							// question whether to discard the saved battle.
							_reconfirm = true;
							OpenConfirmDialog();
						}
						else if (i == MainBattleBridge.POSITIVE_INDEX)
						{
							// Release runs before the callback so the back key handler is gone and
							// the guards are set before any scene change the callback starts.
							Release();
							_recovery();
						}
					});
			}
			// Open layer.
			else
			{
				MainBattleBridge.CreateCommonDialog(
					null,
					AlertDefinition.EnumToMessage(AlertDefinition.Message.CONFIRM_DISPOSE_QUEST),
					AlertDefinition.EnumToLabel(AlertDefinition.Label.DISCARD_SNAPSHOOT),
					AlertDefinition.EnumToLabel(AlertDefinition.Label.CANCEL),
					(alert, i) =>
					{
						if (i == MainBattleBridge.POSITIVE_INDEX)
						{
							Release();
							_cancel();
						}
						else
						{
							// Any answer other than discard returns to the first question, so the
							// prompt loops until the player either resumes or discards.
							_reconfirm = false;
							OpenConfirmDialog();
						}
					});
			}
		}

		/// <summary>
		/// Processing of enable back key.
		/// </summary>
		/// <param name="enabled">True:enabled</param>
		private static void EnabledBackHardKey(bool enabled)
		{
			if (HardKeyInputService.Instance == null)
			{
				return;
			}

			if (enabled)
			{
				HardKeyInputService.Instance.RegisterBackEvent(OnBackHardKeyEvent);
			}
			else
			{
				HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
			}
		}

		/// <summary>
		/// Wait until dialog is completely closed.
		/// </summary>
		/// <returns>IEnumerator.</returns>
		private static IEnumerator WatchAlertStatus()
		{
			// Blocks repeated back key presses from starting more watchers while the current
			// dialog is still closing.
			_isClosing = true;

			while (Alert.IsActive)
			{
				yield return null;
			}

			_isClosing = false;

			// Flips to the other question, so the back key acts like a no on the first dialog and
			// like cancel on the second.
			_reconfirm = !_reconfirm;
			OpenConfirmDialog();
		}

		#region HardKeyEvent

		/// <summary>
		/// Call back of back key event.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="args">Arguments.</param>
		private static void OnBackHardKeyEvent(object sender, HardKeyBackEventArgs args)
		{
			if (_determined || _isClosing)
			{
				return;
			}

			UnityUtils.StartCoroutine(WatchAlertStatus());
		}

		#endregion

		/// <summary>
		/// Release of resource used.
		/// </summary>
		public static void Release()
		{
			_determined = true;
			// Unlike EnabledBackHardKey, this does not check for a null service instance.
			HardKeyInputService.Instance.UnregisterBackEvent(OnBackHardKeyEvent);
		}
	}
}
