using System.Linq;
using BraleZo.ReversiD.Models;

namespace BraleZo.ReversiD.Skills {
	
	public static partial class SkillFactory
	{
		/// <summary>
		/// Builds the calc method named by def.Method. "A,B" keeps both to be read one by one
		/// (IndependentCalcMethodGroup); "A+B", "A*B" and "A^B" join their values by sum, product
		/// and power. An empty method gives null, which Skill turns into a NullCalcMethod.
		/// </summary>
		static ICalcMethod Method (ISkillDef def)
		{
			var methods = def.Method;
			if (string.IsNullOrEmpty (methods)) {
				return null;
			}
			if (methods.Contains (',')) {
				return new IndependentCalcMethodGroup (CalcMethods (methods, ',', def));
			} else if (methods.Contains ('+')) {
				return new PlusCalcMethodGroup (CalcMethods (methods, '+', def));
			} else if (methods.Contains ('*')) {
				return new MultiCalcMethodGroup (CalcMethods (methods, '*', def));
			} else if (methods.Contains ('^')) {
				return new PowerCalcMethodGroup (CalcMethods (methods, '^', def));
			}
			return SkillElement<ICalcMethod> (methods, string.Empty, ConvertExtendParameter (def.Param, methods));
		}

		static ICalcMethod[] CalcMethods (string methods, char delimiter, ISkillDef def)
		{
			return ParseMultipleCalcMethods (methods, delimiter, def)
				.Select (pair => SkillElement<ICalcMethod> (pair.Key, string.Empty, ConvertExtendParameter (pair.Value, pair.Key)))
				.ToArray ();
		}
	}
}
