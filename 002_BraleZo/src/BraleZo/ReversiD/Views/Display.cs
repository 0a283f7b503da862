/*
 * Wraps an optional single child in a container whose Show and Hide coroutines set visible and
 * alpha together, and whose Destroy detaches it through UniSWFUtils.
 */
using pumpkin.display;
using System.Collections;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Views
{
	public class Display : DisplayObjectContainer, IDisplay
	{
		public Display(DisplayObject child = null)
		{
			this.Initialize(child);
		}

		private DisplayObject _child;

		public DisplayObject Child {
			get {
				return _child;
			}
		}

		/// <summary>
		/// A second call replaces the stored reference, but any earlier child stays attached.
		/// </summary>
		public void Initialize(DisplayObject child)
		{
			this._child = child;
			if (this._child != null)
			{
				this.addChild(this._child);
			}
		}

		public virtual IEnumerator Show() 
		{
			visible = true;
			alpha = 1;
			yield return null;
		}

		public virtual IEnumerator Hide() 
		{
			visible = false;
			alpha = 0;
			yield return null;
		}

		public virtual void Destroy()
		{
			UniSWFUtils.RemoveFromDisplayList (this);
		}
	}
}
