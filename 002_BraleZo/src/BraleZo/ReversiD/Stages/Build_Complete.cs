/*
 * A void callback type with no parameters, named for a finished stage build.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Stages
{
	public delegate void Build_Complete();
}
