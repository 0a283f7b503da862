/*
 * Filter on a skill's combo state: doesn't matter, must combo, or must not.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Skills
{
	public enum ComboFilter
	{
		DoesntMatter,
		RequiredCombo,
		NeverCombo,
	}
}
