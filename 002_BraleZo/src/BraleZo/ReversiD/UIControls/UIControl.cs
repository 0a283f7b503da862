/*
 * Base for controls that wrap a display-list asset: it holds the asset, a free Tag and Delegate,
 * and forwards Visible to the asset; Destroy drops the asset and the Delegate.
 */
using pumpkin.display;
using pumpkin.events;

namespace BraleZo.ReversiD.UIControls
{
	public abstract class UIControl
	{
		public UIControl ()
		{
		}

		public UIControl (DisplayObjectContainer asset)
		{
			this.Asset = asset;
		}

		public object Tag { get; set; }
		public object Delegate { get; set; }
		public DisplayObjectContainer Asset { get; protected set; }

		public bool Visible {
			get {
				return this.Asset.visible;
			}
			set {
				this.Asset.visible = value;
			}
		}

		public virtual void Destroy ()
		{
			this.Asset = null;
			this.Delegate = null;
		}
	}
}
