/*
 * Extends a stamp with its category, whether it is owned or new, and a text on how to get it.
 */
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Main.Models
{
	public interface IStampInfo : IStamp
	{
		int CategoryId { get; }
		bool IsGet { get; }
		bool IsNew { get; }
		string HowToGet { get; }
	}
}
