/*
 * A calc method that holds one message string taken from the "message" entry of the JSON "param".
 * Value_ForMock returns that string, and hashing and equality use it alone.
 */
using System.Linq;
using Newtonsoft.Json;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
    public class MockCalcMethod : AbstractCalcMethod
    {
        [JsonProperty]
        private readonly string _value;

        public MockCalcMethod(JSONNode param)
        {
            JSONArray paramArray = param["param"] as JSONArray;
            if (paramArray != null)
            {
                // When "param" is an array, the first child that has "message" is used; that child
                // is looked up on param["param"].
                this._value = (string)paramArray.Childs.FirstOrDefault(n => n["message"] != null)["message"];
            }
            else
            {
                // When "param" is not an array, the message is read from the param object
                // directly.
                this._value = (string)param["param"]["message"];
            }
        }

        [JsonConstructor]
        public MockCalcMethod(string value)
        {
            this._value = value;
        }

        public string Value_ForMock()
        {
            return _value;
        }

        public override int GetHashCode()
        {
            return _value.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var o = obj as MockCalcMethod;
            if (o == null)
            {
                return false;
            }
            // Uses the string == operator, so the comparison is ordinal and two null messages
            // count as equal.
            return o.Value_ForMock() == Value_ForMock();
        }
    }
}
