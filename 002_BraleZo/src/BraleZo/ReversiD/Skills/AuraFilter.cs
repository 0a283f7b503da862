/*
 * Filter on a skill's aura state: doesn't matter, must be an aura, or must not be.
 */
#region Usage


#endregion

namespace BraleZo.ReversiD.Skills
{
	public enum AuraFilter
	{
		DoesntMatter,
		RequiredAura,
		NeverAura,
	}
}
