// Stand-in for SimpleJSON, the small JSON library that the game reads server replies and data files with.
// Written from its callers: a node tree (JSONNode, JSONClass for objects, JSONArray, JSONData for values),
// a parser (JSON.Parse / JSONNode.Parse) and a writer (ToString gives compact JSON).
// A key or index that is missing reads as a placeholder node that equals null, reads as empty/0/false,
// and, once something is written into it, joins the tree at that place.
// The game writes some of its own messages with bare keys and words ("{accept: True}", PvPReadyPlayer):
// the parser takes a bare key, or a bare word that is no number, true, false or null, as a string.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public class JSONNode : IEnumerable
	{
		public virtual JSONNode this[int aIndex] { get { return new JSONLazyCreator(this, null); } set { } }

		public virtual JSONNode this[string aKey] { get { return new JSONLazyCreator(this, aKey); } set { } }

		public virtual string Value { get { return ""; } set { } }

		public virtual int Count { get { return 0; } }

		public virtual void Add(string aKey, JSONNode aItem) { }

		public void Add(JSONNode aItem) { Add(null, aItem); }

		public virtual JSONNode Remove(string aKey) { return null; }

		public virtual JSONNode Remove(int aIndex) { return null; }

		public virtual JSONNode Remove(JSONNode aNode) { return aNode; }

		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }

		public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }

		internal virtual void Write(StringBuilder sb) { sb.Append("null"); }

		// A value node keeps its text; the typed views read and write it.
		public virtual int AsInt
		{
			get
			{
				int i;
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
				// Falls back to the number's whole part, so "2.9" reads as 2 here; SimpleJSON's
				// AsInt gives 0 for any text that int.TryParse rejects.
				return (int)AsDouble;
			}
			set { Set(new JSONData(value)); }
		}

		public virtual long AsLong
		{
			get
			{
				long l;
				if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
				return (long)AsDouble;
			}
			set { Set(new JSONData(value)); }
		}

		public virtual float AsFloat
		{
			get { return (float)AsDouble; }
			set { Set(new JSONData(value)); }
		}

		public virtual double AsDouble
		{
			get
			{
				double d;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0.0;
			}
			set { Set(new JSONData(value)); }
		}

		public virtual bool AsBool
		{
			get
			{
				bool b;
				if (bool.TryParse(Value, out b)) return b;
				// A value that is not true or false counts as true here only when it reads as a
				// nonzero number. SimpleJSON's AsBool takes any non-empty text as true, so "yes"
				// is true there but false here.
				return AsDouble != 0.0;
			}
			set { Set(new JSONData(value)); }
		}

		public virtual JSONArray AsArray { get { return this as JSONArray; } }

		public virtual JSONClass AsObject { get { return this as JSONClass; } }

		// Writes a typed value in this node's place (a value node takes it over; a missing one joins the tree).
		internal virtual void Set(JSONData aValue) { }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }

		public static implicit operator string(JSONNode d) { return d == null ? null : d.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null || b is JSONLazyCreator) return (object)a == null || a is JSONLazyCreator;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(JSONNode a, object b) { return !(a == b); }

		public override bool Equals(object obj) { return this == obj; }

		public override int GetHashCode() { return base.GetHashCode(); }

		public static JSONNode Parse(string aJSON) { return new JSONParser(aJSON).ParseDocument(); }

		internal static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s ?? "")
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	public class JSONArray : JSONNode, IEnumerable<JSONNode>
	{
		private readonly List<JSONNode> mList = new List<JSONNode>();

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < mList.Count ? mList[aIndex] : new JSONLazyCreator(this, null); }
			set
			{
				if (aIndex >= 0 && aIndex < mList.Count) mList[aIndex] = value;
				else mList.Add(value);
			}
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, null); }
			set { mList.Add(value); }
		}

		public override int Count { get { return mList.Count; } }

		public override void Add(string aKey, JSONNode aItem) { mList.Add(aItem); }

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= mList.Count) return null;
			var node = mList[aIndex];
			mList.RemoveAt(aIndex);
			return node;
		}

		public override JSONNode Remove(JSONNode aNode) { mList.Remove(aNode); return aNode; }

		public override IEnumerable<JSONNode> Childs { get { return mList; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < mList.Count; i++)
			{
				if (i > 0) sb.Append(',');
				if ((object)mList[i] == null) sb.Append("null"); else mList[i].Write(sb);
			}
			sb.Append(']');
		}
	}

	public class JSONClass : JSONNode, IEnumerable<JSONNode>
	{
		private readonly OrderedDictionary<string, JSONNode> mDict = new OrderedDictionary<string, JSONNode>();

		public override JSONNode this[string aKey]
		{
			get
			{
				JSONNode node;
				return aKey != null && mDict.TryGetValue(aKey, out node) ? node : new JSONLazyCreator(this, aKey);
			}
			set { Add(aKey, value); }
		}

		public override JSONNode this[int aIndex]
		{
			get { return aIndex >= 0 && aIndex < mDict.Count ? mDict.GetAt(aIndex).Value : new JSONLazyCreator(this, null); }
			set
			{
				if (aIndex >= 0 && aIndex < mDict.Count) mDict.SetAt(aIndex, value);
				else Add(null, value);
			}
		}

		public override int Count { get { return mDict.Count; } }

		public IEnumerable<string> Keys { get { return mDict.Keys; } }

		public override void Add(string aKey, JSONNode aItem)
		{
			// An item added without a key gets a key of its own.
			mDict[aKey ?? Guid.NewGuid().ToString()] = aItem;
		}

		public override JSONNode Remove(string aKey)
		{
			JSONNode node;
			if (aKey == null || !mDict.Remove(aKey, out node)) return null;
			return node;
		}

		public override JSONNode Remove(int aIndex)
		{
			if (aIndex < 0 || aIndex >= mDict.Count) return null;
			var node = mDict.GetAt(aIndex).Value;
			mDict.RemoveAt(aIndex);
			return node;
		}

		public override JSONNode Remove(JSONNode aNode)
		{
			for (int i = 0; i < mDict.Count; i++)
			{
				if (ReferenceEquals(mDict.GetAt(i).Value, aNode)) { mDict.RemoveAt(i); break; }
			}
			return aNode;
		}

		public bool HasKey(string aKey) { return aKey != null && mDict.ContainsKey(aKey); }

		public override IEnumerable<JSONNode> Childs { get { return mDict.Values; } }

		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			bool first = true;
			foreach (var pair in mDict)
			{
				if (!first) sb.Append(',');
				first = false;
				WriteString(sb, pair.Key);
				sb.Append(':');
				if ((object)pair.Value == null) sb.Append("null"); else pair.Value.Write(sb);
			}
			sb.Append('}');
		}
	}

	// A value: its text, and how it is written (a string in quotes, or a bare number, true/false, null).
	public class JSONData : JSONNode
	{
		private string mData;
		private bool mQuoted;

		public JSONData(string aData) { mData = aData; mQuoted = true; }

		public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }

		public JSONData(long aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }

		public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), false) { }

		public JSONData(double aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), false) { }

		public JSONData(bool aData) : this(aData ? "true" : "false", false) { }

		internal JSONData(string aData, bool aQuoted) { mData = aData; mQuoted = aQuoted; }

		public override string Value
		{
			get { return mData; }
			set { mData = value; mQuoted = true; }
		}

		internal override void Set(JSONData aValue) { mData = aValue.mData; mQuoted = aValue.mQuoted; }

		internal override void Write(StringBuilder sb)
		{
			// Numbers and true/false are written bare here, while SimpleJSON's JSONData writes
			// every value in quotes.
			if (mQuoted) WriteString(sb, mData);
			else sb.Append(mData);
		}
	}

	// Stands for a key or index that is not there: equals null, reads as empty; writing into it puts a node there.
	internal class JSONLazyCreator : JSONNode
	{
		private readonly JSONNode mParent;
		private readonly string mKey;

		public JSONLazyCreator(JSONNode aParent, string aKey) { mParent = aParent; mKey = aKey; }

		private T Put<T>(T aNode) where T : JSONNode
		{
			if (mKey == null) mParent.Add(aNode);
			else mParent[mKey] = aNode;
			return aNode;
		}

		public override JSONNode this[int aIndex]
		{
			get { return new JSONLazyCreator(this, null); }
			set { Put(new JSONArray()).Add(value); }
		}

		public override JSONNode this[string aKey]
		{
			get { return new JSONLazyCreator(this, aKey); }
			set { Put(new JSONClass()).Add(aKey, value); }
		}

		public override string Value { get { return ""; } set { Put(new JSONData(value)); } }

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aKey == null) Put(new JSONArray()).Add(aItem);
			else Put(new JSONClass()).Add(aKey, aItem);
		}

		public override JSONArray AsArray { get { return Put(new JSONArray()); } }

		public override JSONClass AsObject { get { return Put(new JSONClass()); } }

		internal override void Set(JSONData aValue) { Put(aValue); }

		internal override void Write(StringBuilder sb) { }
	}

	public static class JSON
	{
		public static JSONNode Parse(string aJSON) { return JSONNode.Parse(aJSON); }
	}

	internal class JSONParser
	{
		private readonly string mText;
		private int mPos;

		public JSONParser(string aText) { mText = aText ?? ""; }

		public JSONNode ParseDocument()
		{
			SkipSpace();
			if (mPos >= mText.Length) return null;
			var node = ParseValue();
			SkipSpace();
			if (mPos < mText.Length) throw Error("text after the end of the value");
			return node;
		}

		private Exception Error(string what)
		{
			return new FormatException(string.Format("JSON Parse: {0} at {1}", what, mPos));
		}

		private void SkipSpace()
		{
			while (mPos < mText.Length && char.IsWhiteSpace(mText[mPos])) mPos++;
		}

		private JSONNode ParseValue()
		{
			SkipSpace();
			if (mPos >= mText.Length) throw Error("unexpected end");
			char c = mText[mPos];
			if (c == '{') return ParseObject();
			if (c == '[') return ParseArray();
			if (c == '"' || c == '\'') return new JSONData(ParseString());
			string token = ParseBare();
			if (token.Length == 0) throw Error("a value is missing");
			double d;
			if (token == "true" || token == "false" || token == "null"
				|| double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
			{
				return new JSONData(token, false);
			}
			return new JSONData(token);
		}

		private string ParseBare()
		{
			int start = mPos;
			while (mPos < mText.Length && ",:]}".IndexOf(mText[mPos]) < 0 && !char.IsWhiteSpace(mText[mPos])) mPos++;
			return mText.Substring(start, mPos - start);
		}

		private JSONClass ParseObject()
		{
			var obj = new JSONClass();
			mPos++;
			SkipSpace();
			if (mPos < mText.Length && mText[mPos] == '}') { mPos++; return obj; }
			while (true)
			{
				SkipSpace();
				if (mPos >= mText.Length) throw Error("a key is missing");
				string key = mText[mPos] == '"' || mText[mPos] == '\'' ? ParseString() : ParseBare();
				if (key.Length == 0) throw Error("a key is missing");
				SkipSpace();
				if (mPos >= mText.Length || mText[mPos] != ':') throw Error("':' is missing");
				mPos++;
				obj.Add(key, ParseValue());
				SkipSpace();
				if (mPos >= mText.Length) throw Error("'}' is missing");
				if (mText[mPos] == ',') { mPos++; continue; }
				if (mText[mPos] == '}') { mPos++; return obj; }
				throw Error("',' or '}' is missing");
			}
		}

		private JSONArray ParseArray()
		{
			var arr = new JSONArray();
			mPos++;
			SkipSpace();
			if (mPos < mText.Length && mText[mPos] == ']') { mPos++; return arr; }
			while (true)
			{
				arr.Add(ParseValue());
				SkipSpace();
				if (mPos >= mText.Length) throw Error("']' is missing");
				// A comma before the ']' ends the array too (the tribe test's embedded data has one).
				if (mText[mPos] == ',') { mPos++; SkipSpace(); if (mPos < mText.Length && mText[mPos] == ']') { mPos++; return arr; } continue; }
				if (mText[mPos] == ']') { mPos++; return arr; }
				throw Error("',' or ']' is missing");
			}
		}

		private string ParseString()
		{
			char quote = mText[mPos++];
			var sb = new StringBuilder();
			while (true)
			{
				if (mPos >= mText.Length) throw Error("a string is not closed");
				char c = mText[mPos++];
				if (c == quote) return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (mPos >= mText.Length) throw Error("a string is not closed");
				char e = mText[mPos++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (mPos + 4 > mText.Length) throw Error("a \\u escape is cut short");
						sb.Append((char)int.Parse(mText.Substring(mPos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						mPos += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}
}
