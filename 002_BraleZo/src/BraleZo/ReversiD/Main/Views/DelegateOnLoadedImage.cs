/*
 * A void callback type with no parameters, named for signalling that an image has loaded.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Main.Views
{
	public delegate void DelegateOnLoadedImage();
}
