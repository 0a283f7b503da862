/*
 * Enemy card piece on the battle board: it shows a MovieClip asset at the frame picked by its
 * region and adds aura, confusion, curse, lock and avoid-icon states on top of it. Prevent,
 * EternalPrevent and UnPrevent flip the IsPrevented flag as soon as they are called and return
 * routines that animate the avoid icon after a 2-second delay. The aura stays suppressed while the
 * piece is prevented. Curse borrows a display from a shared pool and gives it back when the damage
 * is -1.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Presentations;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Battles.Presentations;
using UnityEngine;
using pumpkin.display;

namespace BraleZo.ReversiD.Battles.Views
{
	internal class EnemyUIBsPiece : MovieClip, ICanPrevent, ICanConfuse, ICanCursed, IBackStagePiece
	{
		public string CharaID { get; private set;}
		public string CardUqId { get; private set;}
		public string SkillUqId_Primary { get; private set;}
		public Tribe Tribe { get; private set;}

		private MovieClip Icon_lock;
		private MovieClip Icon_avoid;

		private bool IsPrevented;

		private GameObject _confuse;

		public EnemyUIBsPiece(MovieClip asset, Region region, string cardUqId, string skillPrimaryUqId)
		{
			this.CardUqId = cardUqId;
			this.SkillUqId_Primary = skillPrimaryUqId;

			// The frame shown is the region's integer value.
			asset.gotoAndStop((int)region);

			this.addChild(asset);

			this.aura = new AuraDisplay(asset, true);
			this.confusion = new ConfusionDisplay(asset, true, new Vector2(25, -10));
			this.Icon_lock = asset.getChildByName<MovieClip>("lock");
			this.Icon_avoid = asset.getChildByName<MovieClip>("avoid");

			// Both icons start hidden; Lock and the prevent routines reveal them.
			this.Icon_avoid.visible = 
			this.Icon_lock.visible = false;

			this.IsPrevented = false;
		}

		public CurseDisplay CurseDisplay { get; private set; }

		public void Destroy()
		{
			this.HideAura();
			this.ClearConfusion();
			this.RemoveFromDisplayList();
		}

		public void AddAuraNameDisplay (SkillNameDisplay disp)
		{
			// なし
		}

		public IEnumerator BuildTumbnail()
		{
			yield return null;
		}

		public IEnumerator Show(float delay, bool reqPopupAnim, bool withSE)
		{
			// Waits for the delay, then plays an optional sound. It then zooms the piece up or
			// snaps its scale to 1, and plays a second optional sound.
			return Routine.Then(delay
				, Routine.Func(() => {
					if(withSE) AudioManager.PlayAudioEvent("sfx_btl016");
				})
				, reqPopupAnim ? BasicAnimation.ZoomUp(this, 0f, 1f, 1.2f, 0.15f, 0.2f)
							   : Routine2.Func(() => this.scaleY = this.scaleX = 1f)
				, Routine.Func(() => {
					if(withSE) AudioManager.PlayAudioEvent("sfx_btl001");
				})
			);
		}

		public void ShowAura()
		{
			// A prevented piece never shows its aura, so BeginUnPrevent only succeeds because
			// UnPrevent clears the flag before its routine runs.
			if(this.aura.IsShow || this.IsPrevented) return;

			this.aura.Show();
		}

		public void HideAura()
		{
			this.aura.Hide();
		}

		public IEnumerator Select()
		{
			// なし
			yield return null;
		}

		public IEnumerator UnSelect()
		{
			// なし
			yield return null;
		}

		public IEnumerator EternalPrevent()
		{
			// The flag is set when the method is called, not when the routine runs, so a second
			// call made before the first routine finishes still gets an empty routine.
			if(this.IsPrevented) return Routine.Empty();

			this.IsPrevented = true;

			// After 2 seconds the icon appears at full alpha, holds for 1.5 seconds, then fades
			// out over 0.4 seconds and is hidden. IsPrevented stays true, so the aura stays hidden
			// until UnPrevent.
			return Routine.Then(2f
				, Routine.Func(BeginEternalPrevent)
				, Routine.Wait(1.5f)
				, Routine.Tween(Tween.Create(1f, 0f, 0.4f).OnUpdate(v => this.Icon_avoid.alpha = v).OnComplete(() => this.Icon_avoid.visible = false))
			);
		}

		public IEnumerator Prevent()
		{
			if(this.IsPrevented) return Routine.Empty();

			this.IsPrevented = true;

			// The icon starts at alpha 0 and fades in, and it stays visible afterwards.
			return Routine.Then(2f
				, Routine.Func(BeginPrevent)
				, Routine.Tween(Tween.Create(0f, 1f, 0.4f).OnUpdate(v => this.Icon_avoid.alpha = v).OnComplete(() => this.Icon_avoid.alpha = 1f))
			);
		}

		public IEnumerator UnPrevent()
		{
			if(!this.IsPrevented) return Routine.Empty();

			this.IsPrevented = false;

			// Shows the icon at full alpha and restores the aura, then fades the icon out and
			// hides it.
			return Routine.Then(2f
				, Routine.Func(BeginUnPrevent)
				, Routine.Tween(Tween.Create(1f, 0f, 0.4f).OnUpdate(v => this.Icon_avoid.alpha = v).OnComplete(() => {
					this.Icon_avoid.alpha = 0f;
					this.Icon_avoid.visible = false;
				}))
			);
		}

		private bool isLock;

		public bool IsLock
		{
			get { return this.isLock; }
		}

		/// <summary>
		/// With useIcon false the piece is locked without showing the icon; UnLock hides the icon
		/// either way.
		/// </summary>
		public void Lock(bool useIcon = true)
		{
			if(this.isLock) return;

			this.isLock = true;
			if(useIcon) this.Icon_lock.visible = this.isLock;
		}

		public void UnLock()
		{
			if(!this.isLock) return;

			this.isLock = false;
			this.Icon_lock.visible = this.isLock;
		}

		public IEnumerator Confuse()
		{
			return this.confusion.Show();
		}

		public void ClearConfusion()
		{
			this.confusion.Hide();
		}

		public IEnumerator Win()
		{
			yield return null;
		}

		public IEnumerator Lose()
		{
			yield return null;
		}

		private readonly AuraDisplay aura;
		private readonly ConfusionDisplay confusion;

		public IEnumerator Curse(int curseDamage, int curseAmount)
		{
			// ダメージでない場合は表示しない
			if(curseDamage == -1) return Routine2.Func(ReleaseCurseDisplay);

			// A pooled display is taken only once and then reused for later curses until it is
			// released.
			if(this.CurseDisplay == null)
			{
				this.CurseDisplay = BattleObjectPool.CurseMiniPool.New();
			}
			return this.CurseDisplay.DoEffect(this, curseDamage, this.CardUqId, curseAmount);
		}

		private void BeginEternalPrevent()
		{
			this.Icon_avoid.alpha = 1f;
			this.Icon_avoid.visible = true;
			this.HideAura();
		}

		private void BeginPrevent()
		{
			this.Icon_avoid.alpha = 0f;
			this.Icon_avoid.visible = true;
			this.HideAura();
		}

		private void BeginUnPrevent()
		{
			this.Icon_avoid.alpha = 1f;
			this.Icon_avoid.visible = true;
			this.ShowAura();
		}

		/// <summary>
		/// Gives the display back to the pool and clears the reference, so the next damaging Curse
		/// takes a new one.
		/// </summary>
		private void ReleaseCurseDisplay()
		{
			if (this.CurseDisplay != null)
			{
				BattleObjectPool.CurseMiniPool.Return(this.CurseDisplay);
			}
			this.CurseDisplay = null;
		}
	}
}
