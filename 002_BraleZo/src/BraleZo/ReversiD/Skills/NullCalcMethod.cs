/*
 * A calc method with no data whose parameterless Value is always 0, so every instance equals every
 * other and all instances share one hash code.
 */
namespace BraleZo.ReversiD.Skills
{
    public class NullCalcMethod : AbstractCalcMethod
    {
        public NullCalcMethod()
        {
        }

        /// <summary>
        /// The other overloads keep AbstractCalcMethod's defaults.
        /// </summary>
        public override float Value()
        {
            return 0;
        }

        public override int GetHashCode()
        {
            return Value().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var o = obj as NullCalcMethod;
            if (o == null)
            {
                return false;
            }
            return o.Value() == Value();
        }
    }
}
