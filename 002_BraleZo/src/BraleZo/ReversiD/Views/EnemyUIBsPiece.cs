/*
 * Presents one enemy piece by wrapping a MovieClip asset: it picks the asset's frame from the
 * region, keeps the lock and avoid icons hidden at first, and draws an aura over the asset. A
 * prevented flag links the aura to the avoid icon: Prevent and EternalPrevent set the flag and
 * hide the aura, and UnPrevent clears it and shows the aura again. Lock only toggles the lock
 * icon. The thumbnail, select, win and lose coroutines yield once and do nothing for enemy pieces.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Assets;

using pumpkin.text;

namespace BraleZo.ReversiD.Views
{
	internal class EnemyUIBsPiece : pumpkin.display.MovieClip, ICanPrevent, IBackStagePiece
	{
		private pumpkin.display.MovieClip Icon_lock;
		private pumpkin.display.MovieClip Icon_avoid;
		private bool IsPrevented;
		private readonly AuraDisplay aura;

		public EnemyUIBsPiece(
			pumpkin.display.MovieClip asset
			, Region region
			, string cardUqId
			, string skillPrimaryUqId)
		{
			CardUqId = cardUqId;
			SkillUqId_Primary = skillPrimaryUqId;
			
			// The region's integer value is used as the frame number, so the asset's frames must
			// follow the order of the Region values.
			asset.gotoAndStop((int)region);
			addChild(asset);
			
			aura = new AuraDisplay(asset, true);

			Icon_lock = asset.getChildByName<pumpkin.display.MovieClip>("lock");
			Icon_avoid = asset.getChildByName<pumpkin.display.MovieClip>("avoid");
			// Both icons stay hidden until a Prevent-family routine or Lock shows them.
			Icon_lock.visible = Icon_avoid.visible = false;
			IsPrevented = false;
		}

		public string	CharaID		{ get; private set; }	// IBackStagePiece
		public string	CardUqId	{ get; private set; }	// IBackStagePiece
		public string	SkillUqId_Primary	{ get; private set; }	// IBackStagePiece
		public Tribe	Tribe		{ get; private set; }	// IBackStagePiece

		public void Destroy()
		{
			// The aura is hidden before the piece leaves the display list.
			this.HideAura();

			UniSWFUtils.RemoveFromDisplayList(this);
		}

		public void AddAuraNameDisplay(SkillNameDisplay disp)
		{
			// not support
		}

		public IEnumerator BuildTumbnail()
		{
			// enemy no use tumbnail.
			yield return null;
		}

		public IEnumerator Show(float delay, bool reqPopupAnim, bool withSE)
		{
			// After the delay, three steps run: an optional sound, then either an instant scale of
			// 1 or a ZoomUp pop-up, then a second optional sound; when withSE is false both sounds
			// are skipped but the scale step still runs.
			return Routine.Then(delay, new[]
			{
				Routine.Func(() => { if (withSE) { AudioManager.PlayAudioEvent("sfx_btl016"); } })
				, !reqPopupAnim
					? Routine2.Func(() => scaleX = scaleY = 1f)
					: BasicAnimation.ZoomUp(this, 0f, 1f, 1.2f, 0.15f, 0.2f)
				, Routine.Func(() => { if (withSE) { AudioManager.PlayAudioEvent("sfx_btl001"); } })
			});
		}

		public void ShowAura()
		{
			// While the piece is prevented this returns without showing anything, so UnPrevent
			// must clear the flag before it calls this method.
			if (aura.IsShow || IsPrevented) { return; }
			aura.Show();
		}

		public void HideAura()
		{
			aura.Hide();
		}

		public IEnumerator Select()
		{
			// no event
			yield return null;
		}
		public IEnumerator UnSelect()
		{
			// no event
			yield return null;
		}

		public IEnumerator EternalPrevent()
		{
			// Repeated calls return an empty routine. The flag is set at call time, not when the
			// returned routine runs, so ShowAura is blocked at once.
			if (IsPrevented) { return Routine.Empty(); }
			IsPrevented = true;

			// Shows the avoid icon at full alpha and hides the aura, holds for 1.5 s, then fades
			// the icon out over 0.4 s and hides it; the piece stays prevented with no icon
			// showing.
			return Routine.Then(2f, new[]
			{
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 1f;
					Icon_avoid.visible = true;
					HideAura();
				})
				, Routine.Wait(1.5f)
				, Routine.Tween(Tween.Create(1f, 0f, 0.4f, easing: Easing.easeInOutExpo)
					.OnUpdate(v => Icon_avoid.alpha = v)
					.OnComplete(() => Icon_avoid.visible = false)
				)
			});
		}

		public IEnumerator Prevent()
		{
			if (IsPrevented) { return Routine.Empty(); }
			IsPrevented = true;

			// Unlike EternalPrevent, this fades the avoid icon in from 0 to 1 over 0.4 s and
			// leaves it visible until UnPrevent runs.
			return Routine.Then(2f, new[]
			{
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 0f;
					Icon_avoid.visible = true;
					HideAura();
				})
				, Routine.Tween(Tween.Create(0f, 1f, 0.4f, easing: Easing.easeInOutExpo)
					.OnUpdate(v => Icon_avoid.alpha = v)
					.OnComplete(() => Icon_avoid.alpha = 1f)
				)
			});
		}

		public IEnumerator UnPrevent()
		{
			if (!IsPrevented) { return Routine.Empty(); }
			// The flag is cleared before the routine's first step calls ShowAura, so the prevented
			// check there passes.
			IsPrevented = false;

			return Routine.Then(2f, new[]
			{
				Routine.Func(() =>
				{
					Icon_avoid.alpha = 1f;
					Icon_avoid.visible = true;
					ShowAura();
				})
				, Routine.Tween(Tween.Create(1f, 0f, 0.4f, easing: Easing.easeInOutExpo)
					.OnUpdate(v => Icon_avoid.alpha = v)
					.OnComplete(() => { Icon_avoid.alpha = 0f; Icon_avoid.visible = false; })
				)
			});
		}

		/// <summary>
		/// The lock state is separate from the prevented state and affects only the lock icon.
		/// </summary>
		private bool isLock;
		public bool IsLock { get { return isLock; } }
		public void Lock(bool useIcon = true)
		{
			if (isLock) { return; }
			isLock = true;

			// With useIcon false the piece is locked with no icon, and UnLock still sets the icon
			// hidden.
			if (useIcon) { Icon_lock.visible = isLock; }
		}
		public void UnLock()
		{
			if (!isLock) { return; }
			isLock = false;

			Icon_lock.visible = isLock;
		}

		public IEnumerator Win()
		{
			// enemy no use
			yield return null;
		}

		public IEnumerator Lose()
		{
			// enemy no use
			yield return null;
		}
	}
}
