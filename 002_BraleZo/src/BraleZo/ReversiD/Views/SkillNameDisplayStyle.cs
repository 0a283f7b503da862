/*
 * Where a skill name is shown: cut-in, board or list.
 */
namespace BraleZo.ReversiD.Views
{
	public enum SkillNameDisplayStyle
	{
		CUTIN,
		BOARD,
		LIST
	};
}
