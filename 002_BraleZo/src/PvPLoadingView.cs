/*
 * Shows a single full-screen PvP loading overlay. It holds a loading bar, tips, a navigation bar,
 * an attention clip and a cycling message. Instance creates it lazily and hidden. SetNavLabel must
 * run before Show, because LayoutMessage reads nav.height. Show builds the parts in order and
 * fades the overlay in, then starts the message loop. Hide fades everything out and calls Destroy,
 * which clears the singleton so the next access builds a fresh overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Bridge;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

public class PvPLoadingView : MovieClip, IDisplay
{
	public IProgressView Loading { get; private set; }

    private static PvPLoadingView instance;
	public static PvPLoadingView Instance
	{
		// After Destroy sets instance to null, the next access creates and registers a new
		// overlay.
		get { return instance ?? (instance = Create()); }
	}

	private PvPLoadingView()
	{
		mouseEnabled = mouseChildrenEnabled = false;

		bg = MainBattleBridge.CreateCommonBG(true /* isBlackMask */);

		message = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "message");
		message.gotoAndStop(1);
		message.alpha = 0f;
		// messageY is the resting height that ShowMessage animates around. It starts at 20% of the
		// screen height and is later replaced by LayoutMessage.
		messageY = message.y = Screen.height * 0.2f;
		addChild(message);

		attention = LinkageSWF.CreateMovieClip(LinkageSWF.BATTLE_PVP, "pvpAttetion");
		addChild(attention);

		// The overlay stays hidden until ShowCountainer fades it in.
		visible = false;
	}

	private static PvPLoadingView Create()
	{
		var sprite = new PvPLoadingView();

		sprite.x = Screen.width / 2;

		UniSWFUtils.AddToDisplayList(
			sprite,
			layer: Layer.CONTENT);

		return sprite;
	}

	public void SetNavLabel(PvPType type)
	{
		nav = MainBattleBridge.CreateNavigationBar("対戦準備", type);
		nav.scaleX = nav.scaleY = 1f / UniSWFUtils.fluidScale;
        // Inserted below the current top child, so that child stays drawn over the navigation bar.
        addChildAt(nav, this.numChildren - 1);

        // A negative half-width centres the bar on the container's origin, which Create places at
        // mid-screen.
        nav.x = nav.width / 2 * -1;
	}

	public float Progress
	{
		get
		{
			// Reads 0 before SetupLoading runs, and writes are ignored until then.
			return Loading != null
				? Loading.Progress
				: 0f;
		}
		set
		{
			if (Loading != null)
				Loading.Progress = value;
		}
	}

	public IEnumerator Show()
	{
		// The order matters. LayoutMessage needs Tips and nav, and LayoutAttention reads the
		// message.y that LayoutMessage sets. If Tips is still null, both layout steps return
		// without moving anything.
		return Routine2.Serial(
			Routine.Func(SetupLoading),
			SetupTips(),
			Routine2.Func(LayoutMessage),
			Routine2.Func(LayoutAttention),
			ShowCountainer(),
			Routine2.Func(StartMessageTask)
        );
	}

	public IEnumerator Hide()
	{
		// Over 0.4 seconds both the overlay and the background go from opaque to transparent, then
		// Destroy runs.
		return
			Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInOutExpo)
				.OnUpdate(v =>
				{
					alpha = 1f - v;
					bg.alpha = alpha;
				})
				.OnComplete(Destroy)
				.ToRoutine();
	}

	#region Tips

	private IDestroyable Tips;

	private void ReleaseTips()
	{
		if (Tips == null) return;
		Tips.Destroy();
		Tips = null;
	}

	#endregion

	#region Destroy

	public void Destroy()
	{
		if (nav != null)
			MainBattleBridge.DestroyAppDisplayObjectContainer(nav);
		if (Loading != null)
			Loading.Destroy();
		Loading = null;
		StopMessageTask();
		UniSWFUtils.RemoveFromDisplayList(this);
		UniSWFUtils.RemoveFromDisplayList(bg);
		ReleaseTips();
		// Clearing instance also ends the MessageTask loop on its next check.
		instance = null;
	}

	#endregion

	#region Tasks

	private IEnumerator SetupTips()
	{
		// Tips are built only once, and a second Show reuses them.
		if (Tips != null)
			return Routine2.Empty();
		return
			MainBattleBridge.CreateTipsView(this, tips =>
			{
				Tips = tips;
				var obj = tips as DisplayObject;
				LayoutChild(obj, (Screen.width - obj.width) / 2, 500);
			});
	}

	private void SetupLoading()
	{
		if (Loading != null) return; // すでに作成済み
		Loading = MainBattleBridge.CreateLoadingBar(null);
		var child = Loading as DisplayObject;
		// If the bar is not a DisplayObject, it is kept but never placed on screen.
		if (child == null) return;
		addChild(child);
		LayoutChild(child, globalX: 0, offsetY: 70);
		Loading.Progress = 0f;
	}

	private void LayoutChild(DisplayObject child, float globalX, float offsetY)
	{
		if (child == null) return;
		child.scaleX = child.scaleY = 1f / UniSWFUtils.fluidScale;
		// offsetY is measured up from the screen bottom in unscaled units. For example, with
		// fluidScale 2, offsetY 70 and a 1080-pixel screen, the global y is 940. The child is
		// scaled by the inverse of fluidScale to cancel the global scaling.
		var learpos = new Vector2(globalX, Screen.height - offsetY * UniSWFUtils.fluidScale);
		learpos = globalToLocal(learpos);
		child.x = learpos.x;
		child.y = learpos.y;
	}

	private void LayoutMessage()
	{
		var target = Tips as DisplayObjectContainer;
		if (target == null) return;
		UniSWFUtils.AddToDisplayList(this, layer: Layer.CONTENT);
		addChild(message);
		var localpos = new Vector2(0, nav.height);
		var globalpos = localToGlobal(localpos);
		var localpos2 = new Vector2(0, target.y);
		var globalpos2 = (target.parent).localToGlobal(localpos2);
		// The message is placed halfway between the bottom of the nav bar and the top of the tips,
		// converted into the message parent's space.
		var napos = globalpos + (globalpos2 - globalpos) / 2;
		var learpos = message.parent.globalToLocal(napos);
		messageY = message.y = learpos.y;
	}

    private void LayoutAttention()
    {
        var target = Tips as DisplayObjectContainer;
        if (target == null) return;

        var localpos = new Vector2(Screen.width / 2, message.y + message.height);
        var globalpos = localToGlobal(localpos);
        var localpos2 = new Vector2(0, target.y);
        var globalpos2 = localToGlobal(localpos2);
        // The attention clip sits 40% of the way from the message's bottom edge to the tips' top.
        var newpos = globalpos + (globalpos2 - globalpos) * 0.4f;
        var learpos = globalToLocal(newpos);

        attention.x = message.x;
        attention.y = learpos.y;
    }

	private IEnumerator ShowCountainer()
	{
		// When the overlay is already visible, nothing animates. Otherwise the background is shown
		// opaque at once while the container fades in.
		return
			visible
				? Routine2.Empty()
				: Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInOutExpo)
					.OnStart(() =>
					{
						visible = true;
						alpha = 0f;
						bg.alpha = 1f;
					})
					.OnUpdate(v =>
					{
						alpha = v;
					})
					.ToRoutine();
	}

	#endregion

	#region MessageTask

	private void StartMessageTask()
	{
		Debug.Log("[PvP] StartMessageTask: " + messageTask);
		// Only one message loop runs at a time.
		if (messageTask != null) return;
		messageTask = Routine2.FromEnumerator(MessageTask());
		UnityUtils.StartCoroutine(messageTask);
	}

	public void StopMessageTask()
	{
		if (messageTask != null)
			messageTask.Stop();
		messageTask = null;
		// Removing the message from the display list makes message.stage null, which ends the
		// loop.
		UniSWFUtils.RemoveFromDisplayList(message);
	}

	private IEnumerator MessageTask()
	{
		var count = 0;

		while (message.stage != null && instance != null)
		{
			var waiting = true;

			// The first pass keeps frame 1. Later passes pick a random frame: with 5 frames and
			// rnd 0.43, CeilToInt(2.15) gives frame 3.
			if (count++ > 0)
			{
				var rnd = UnityEngine.Random.value;
				var frm = Mathf.CeilToInt(rnd * message.totalFrames);
				message.gotoAndStop(frm);
			}

			// The loop waits for the callback, so each message finishes its full cycle before the
			// next one starts.
			UnityUtils.StartCoroutine(ShowMessage(() => waiting = false));

			while (waiting) yield return null;
		}
	}

	private IEnumerator ShowMessage(Action callback)
	{
		// The message fades in while sliding down 50 units onto messageY, holds for 3 seconds,
		// then fades out while sliding 50 units further down. One cycle takes about 3.8 seconds.
		return Routine2.Serial(
			Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInOutExpo)
				.OnUpdate(v =>
				{
					message.alpha = v;
					message.y = (1f - v) * -50 + messageY;
				})
				.ToRoutine(),
			Routine2.Wait(3f),
			Tween.Create(0f, 1f, 0.4f, 0f, Easing.easeInOutExpo)
				.OnUpdate(v =>
				{
					message.alpha = 1f - v;
					message.y = v * 50 + messageY;
				})
				.ToRoutine(),
			Routine2.Func(callback)
		);
	}

	// メッセージ
	private readonly DisplayObjectContainer bg;
	private readonly MovieClip message;
	private readonly MovieClip attention;
	private DisplayObjectContainer nav;
	private float messageY;
	private Routine2 messageTask;

	#endregion
}
