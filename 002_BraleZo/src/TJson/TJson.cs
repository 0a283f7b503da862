/*
 * Supporting types for a JSON reader that works through text step by step. The exception types
 * build their messages from the input and the position: the parse exception shows the current
 * status, the character index and a nearby slice with a ">>>" marker. TJState carries the reading
 * status, a string buffer, the finished label and value, and either a list or a hash container.
 * Its is* methods classify the finished value text as bool, int, double or null.
 */
namespace TJson {
	using System;
	using System.Text;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;

	/// <summary>
	/// JSON Parse Exception
	/// </summary>
	public class TJException : Exception {
		public TJException(string json, int charIndex, TJState state, string message) : base(state.status.ToString() + " charAt:" + charIndex + " " + message + " near=" + json.Substring(Math.Max(0, charIndex - 10), Math.Min(json.Length - Math.Max(0, charIndex -10), Math.Max(0, charIndex - 10) + 20)).Insert((Math.Max(0, charIndex - 10) != 0 ? 10 : charIndex), ">>>") + " :"){}
	}

	/// <summary>
	/// 値がグラマ違うけどその指定で合っているか？
	/// </summary>
	public class TJValueException : Exception {
		public TJValueException(string label, string reqType, string message) : base(label + "を" + reqType + "で求めたが" + message + "で登録されている"){}
	}
	public class TJConvertException : Exception {
		public TJConvertException(string message) : base(message) {}
	}

	/// <summary>
	/// パース時の状態定義
	/// </summary>
	public class TJState {
		/// <summary>
		/// The reader starts in the outline status.
		/// </summary>
		public		ReadingStatus status = ReadingStatus.outline;
		public		StringBuilder reading; 
		public		bool		  escape = false;
		public		bool		  readingIsString = false;
		
		public		string		  label = string.Empty;
		public		string		  value = string.Empty;
		
		public		bool		  isString = false;
		public		bool		  isList = false;
		//	containerはlistかhashが設定される
		public		List<TJsonData>	list;
		public		Dictionary<string, TJsonData> hash;
		
		/// <summary>
		/// Must be called before addSB; without a buffer, addSB logs the character and drops it.
		/// </summary>
		public void makeSB() {
			reading = new StringBuilder();
		}
		public void addSB(string s) {
			if(reading != null) {
				reading.Append(s);
			} else {
				UnityEngine.Debug.LogError("バッファがないのに文字" + s + "をセットしようとしています@TJson.addSB : " + label);
			}
		}
		/// <summary>
		/// Copies the buffer into label when the status is endLabel and into value when it is
		/// endValue; for any other status both stay unchanged.
		/// </summary>
		public void finSB() {
			if(status == ReadingStatus.endLabel) {
				label = reading.ToString();
			} else if(status == ReadingStatus.endValue) {
				value = reading.ToString();
			}
		}
		
		public void setArray(List<TJsonData> list) {
			this.list = list;
		}
		public bool isArray() {
			if(list == null) {
				return false;
			}
			return true;
		}
		
		public void setHash(Dictionary<string, TJsonData> hash) {
			this.hash = hash;
		}
		public bool isHash() {
			if(hash == null) {
				return false;
			}
			return true;
		}
		
		public bool isBool() {
			if(value == "true" || value == "True" || value == "false" || value == "False") {
				return true;
			}
			return false;
		}
		public bool isInt() {
			// Optional minus followed by digits only: "-12" matches, "1.0" does not.
			Regex rex = new Regex(@"^-?[\d]+$");
			if(rex.IsMatch(value)) {
				return true;
			}
			return false;
		}
		public bool isDouble() {
			// Digits and dots with an optional exponent that must carry a sign: "1e-005" matches,
			// "1e5" does not.
			Regex rex = new Regex(@"^-?[\d\.]+([eE][-+]\d+)*$");	//2010-11-06
			//	1e-005
			if(rex.IsMatch(value)) {
				return true;
			}
			return false;
		}
		public bool isNull() {
			if(value == "null" || value == "Null") {
				return true;
			}
			return false;
		}
	}
}
