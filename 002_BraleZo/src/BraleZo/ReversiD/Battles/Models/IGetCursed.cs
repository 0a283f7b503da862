/*
 * Registers and unregisters curses by unique ID, and reports whether a curse is present, each
 * curse's damage and the total damage.
 */
namespace BraleZo.ReversiD.Battles.Models {
	public interface IGetCursed {
		void Register(string curseUqId, string cardUqId, int curseDmg, bool isSimulation);
		bool HasCursed(string skillUqId);
		int GetCurseDmg(string curseSkillUqId);
		int GetTotalCurseDmg();
		void UnRegister(string curseSkillUqId);
	}
}
