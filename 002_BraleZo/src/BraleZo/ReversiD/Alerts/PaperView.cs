/*
 * A callback-less Alert that hides its background and pins the body at the origin; ShowAt only
 * logs an error, and Destroy does nothing.
 */
using pumpkin.display;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Alerts
{
	public class PaperView : Alert
	{
		public PaperView(string title, string message)
		{
			InitBody(title, message);
			Layout();
		}
		
		public override void ShowAt(DisplayObjectContainer target_mc, string se)
		{
			UnityEngine.Debug.LogError("Bad call method.\n");
		}
		
		public override void Destroy()
		{}
		
		protected override void  Layout()
		{
			base.Layout();
			mBg_mc.visible = false;
			mBody_mc.x = 0f;
			mBody_mc.y = 0f;
		}
	}
}
