/*
 * Class match reward kinds CLASSUP, MASTER and STOCK fixed at 1 to 3, with Undifined as 0.
 */
namespace BraleZo.ReversiD.Models
{
	public enum ClassMatchRewardType
	{
		Undifined = 0,
		CLASSUP = 1,
		MASTER = 2,
		STOCK = 3,
	}
}
