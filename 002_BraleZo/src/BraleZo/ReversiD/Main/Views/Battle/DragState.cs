/*
 * Phases of a drag in battle views, valued 0 to 2 in the order Begin, Drag, End.
 */
namespace BraleZo.ReversiD.Main.Views.Battle
{
	public enum DragState
	{
		Begin,
		Drag,
		End,
	};
}
