/*
 * Holds one line of dialogue with an optional UI action and battle result, built either from
 * strings or, for JSON, from already-typed values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Utils;

namespace BraleZo.ReversiD.Models
{
	public struct Serif
	{
		public Serif(string value, string action = null, string result = null) : this()
		{
			// An empty value returns before any property is set, so the action and result
			// arguments are ignored and keep their default values.
			if (string.IsNullOrEmpty(value)) return;

			Value  = value;
			// The action name must match an enum name exactly, including case; unknown names
			// become NONE. The result is upper-cased first, so "win" parses like "WIN".
			Action = string.IsNullOrEmpty(action) || !Enum.IsDefined(typeof(BattleUIAction), action) ?
						BattleUIAction.NONE : (BattleUIAction)Enum.Parse(typeof(BattleUIAction), action);

			Result = string.IsNullOrEmpty(result) || !Enum.IsDefined(typeof(BattleResult), result.ToUpper()) ?
						BattleResult.NONE : (BattleResult)Enum.Parse(typeof(BattleResult), result.ToUpper());
		}

		[Newtonsoft.Json.JsonConstructor]
		public Serif(string value, int action, BattleResult result) : this()
		{
			if (string.IsNullOrEmpty(value)) return;
			Value  = value;
			// The int is cast to BattleUIAction without checking that it is a defined value.
			Action = (BattleUIAction)action;
			Result = result;
		}

		public string Value { get; private set; }
		public BattleUIAction Action { get; private set; }
		public BattleResult Result { get; private set; }

		public override string ToString ()
		{
			return string.Format ("[Serif: Value={0}, Action={1}, Result={2}]", Value, Action, Result);
		}
	} 
}
