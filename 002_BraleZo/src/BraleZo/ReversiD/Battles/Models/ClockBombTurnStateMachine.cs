/*
 * Defines a turn state machine with a fixed set of named turn states linked in one forward order,
 * and lets it reuse skills from another machine. CreateAllStates supplies the states. BuildTree
 * links each state to every state after it, then sorts each state's children into conditional and
 * unconditional lists. TakeOverSkills copies the invoking skills of four states from a source
 * machine and records that machine in OriginalTSM.
 */
namespace BraleZo.ReversiD.Battles.Models
{
	public class ClockBombTurnStateMachine : global::BraleZo.ReversiD.Battles.Models.TurnStateMachine
	{
		public ClockBombTurnStateMachine ()
		{
		}
		/// <summary>
		/// The machine passed to TakeOverSkills; null until that call.
		/// </summary>
		public global::BraleZo.ReversiD.Battles.Models.TurnStateMachine OriginalTSM {
			get;
			private set;
		}
		protected override System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> CreateAllStates ()
		{
			return new System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> {
				new global::BraleZo.ReversiD.Battles.Models.TurnState_Start (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_End (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_3F (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_4D (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_4J (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_5H (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_5E (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_5F (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_7A (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_5D (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_7D (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_7E (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_8F (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_9A (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_10A (),
				new global::BraleZo.ReversiD.Battles.Models.TurnState_2D ()
			};
		}
		protected override void BuildTree ()
		{
			// START branches to every state in the order 3F, 4D, 4J, 5H, 5E, 5F, 7A, 5D, 7D, 8F,
			// 9A, 10A, 2D. Each later AddBranch lists only the states after its own, so a turn can
			// skip states but never go back; for example, 5F can lead to 7A or straight to 2D but
			// not to 4J.
			base.AddBranch ("START", new string[] {
				"3F",
				"4D",
				"4J",
				"5H",
				"5E",
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("3F", new string[] {
				"4D",
				"4J",
				"5H",
				"5E",
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("4D", new string[] {
				"4J",
				"5H",
				"5E",
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("4J", new string[] {
				"5H",
				"5E",
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("5H", new string[] {
				"5E",
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("5E", new string[] {
				"5F",
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("5F", new string[] {
				"7A",
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("7A", new string[] {
				"5D",
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("5D", new string[] {
				"7D",
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("7D", new string[] {
				"8F",
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("8F", new string[] {
				"9A",
				"10A",
				"2D"
			});
			base.AddBranch ("9A", new string[] {
				"10A",
				"2D"
			});
			base.AddBranch ("10A", new string[] {
				"2D"
			});
			// 2D is last in the order and gets no children.
			base.AddBranch ("2D", new string[0]);
			// Must come after every AddBranch call because it reads each state's Children. It
			// splits them by IsConditional into two lists, keeping the original order within each.
			base.AllStates.ForEach (delegate(global::BraleZo.ReversiD.Battles.Models.TurnState st) {
				System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> conditions = new System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> ();
				System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> unconditions = new System.Collections.Generic.List<global::BraleZo.ReversiD.Battles.Models.TurnState> ();
				st.Children.ForEach (delegate(global::BraleZo.ReversiD.Battles.Models.TurnState dest) {
					if (dest.IsConditional) {
						conditions.Add (dest);
						return;
					}
					unconditions.Add (dest);
				});
				st.Children_Conditional = conditions;
				st.Children_UnConditional = unconditions;
			});
		}
		public void TakeOverSkills (global::BraleZo.ReversiD.Battles.Models.TurnStateMachine stm)
		{
			this.OriginalTSM = stm;
			System.Collections.Generic.List<string> stateNames = new System.Collections.Generic.List<string> {
				"3F",
				"5D",
				"5E",
				"7D"
			};
			stateNames.ForEach (delegate(string state) {
				System.Collections.Generic.List<global::BraleZo.ReversiD.Skills.ISkill> invokingSkills = stm.GetState (state).InvokingSkills;
				this.GetState (state).InvokingSkills = invokingSkills;
				invokingSkills.ForEach (delegate(global::BraleZo.ReversiD.Skills.ISkill s) {
					if (!this.AllSkills.Contains (s)) {
						this.AllSkills.Add (s);
					}
				});
			});
		}
	}
}
