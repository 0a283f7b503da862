/*
 * Table cell that shows one event battle area as a banner. A static constructor builds and
 * destroys a throwaway instance only to measure CELL_RECT, so the asset must be loadable when the
 * type is first used. Update sets the base frame from the event type and the banner from the
 * colosseum short id or the area id. It also sets the remaining time and the message colour and
 * text. The versus icon is replaced only when the PvP flag changes.
 */
using System;
using pumpkin.display;
using UnityEngine;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Views;
using BraleZo.ReversiD.Assets;

namespace BraleZo.ReversiD.Main.Views
{
	public class EventBannerCell : BannerBasicCell
	{
		public static readonly Rect CELL_RECT;	
		
		private EventBanner mBanner_mc; 
		private MovieClip mVsIcon_mc;
		public ImmutableBattleAreaModel EventArea { get; private set; }
		
		static EventBannerCell()
		{
			// A null callback is passed because this instance exists only to be measured.
			var t = new EventBannerCell(null);
			CELL_RECT = new Rect(0, 0, t.width, t.height);
			t.Destroy();
		}
		
		public EventBannerCell(Action<ITableCell> selectedCallback) : base(selectedCallback)
		{
			AddChildren();
			InitButton();
			Layout();
		}
		
		public override void Destroy()
		{
			mBanner_mc.Destroy();
			if (mButton != null) mButton.Destroy();
			
			base.Destroy();
		}
		
		public void Update(ImmutableBattleAreaModel area)
		{
			var prevEvtArea = this.EventArea;
			this.EventArea = area;

			// The frame index is the numeric value of EventType, so the frame order in the asset
			// must follow the enum's order.
			mBase_mc.gotoAndStop( (int)EventArea.EventType );
			var evtId = EventArea.IsColosseum ? EventArea.ColosseumShortId : EventArea.Id;
			mBanner_mc.Update( evtId );
			SetRestTimeText( EventArea.ToTime );
			SetMessageColor();
			SetMessageText( "開催期間", EventArea.ToTime );
			// On the first Update prevEvtArea is null, which forces the icon to be created.
			if (prevEvtArea == null || prevEvtArea.IsPvPEvent != EventArea.IsPvPEvent) {
				UpdateVsIcon();
			}
		}
		
		private void AddChildren()
		{
			AddAsset(LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, "EventCell"));
			mBase_mc = AsMovieClip(mAsset_mc, "base_mc");
			AddEventBanner();
			AddMessage(Color.white);
			AddRestTime();
		}
		
		private void AddEventBanner()
		{
			mBanner_mc = new EventBanner();
			mBanner_mc.x = 15f;
			mBanner_mc.y = 52f;
			mAsset_mc.addChild(mBanner_mc);
		}
		
		private void UpdateVsIcon()
		{
			// The old icon is detached before the new one is made, so the asset holds at most one
			// icon.
			if (mVsIcon_mc != null)
				mAsset_mc.removeChild(mVsIcon_mc);
			
			mVsIcon_mc = LinkageSWF.CreateMovieClip(LinkageSWF.QUEST, EventArea.IsPvPEvent ? "IconVsPlayer" : "IconVsCPU");
			mAsset_mc.addChild(mVsIcon_mc);			
			// Places the icon 20 units in from the asset's right edge.
			mVsIcon_mc.x = mAsset_mc.width - mVsIcon_mc.width - 20;
			mVsIcon_mc.y = 10;
		}
		
		private void SetMessageColor()
		{
			// Event types not listed in the switch keep this white.
			Color co = Color.white;
				
			switch(EventArea.EventType) {
			case EventBattleType.TERM:
				co = ColorUtils.HexToColor(0xC84402);
				break;
			case EventBattleType.TIME:
				co = ColorUtils.HexToColor(0x3D91CB);
				break;
			case EventBattleType.WEEK:
				co = ColorUtils.HexToColor(0x1D9577);
				break;
			case EventBattleType.CD:
			case EventBattleType.CT:			
				co = ColorUtils.HexToColor(0xBC3966);
				break;
			}
				
			mMessage_txt.textFormat.color = co;
		}
	}
}
