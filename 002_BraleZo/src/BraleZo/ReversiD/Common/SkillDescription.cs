/*
 * Turns a skill's description template into display text by replacing {name} and [symbol]
 * placeholders with values read from a JSON parameter tree. GenerateCompText scans the template
 * and finds the first child (or grandchild) of the parameter node that holds each placeholder's
 * key. It passes that node to GetVariableStr. GetVariableStr strips any @ suffix to choose a
 * formatting rule, then either formats the number itself or hands the raw value to one of the
 * small mapping helpers, which return Japanese labels. Symbol labels come from the shared
 * StaticData card type string table, so that table must be loaded for symbols to render.
 */
using System;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Battles.Models;
using System.Text.RegularExpressions;
using System.Linq;
using SimpleJSON;

namespace BraleZo.ReversiD.Common
{
    public class SkillDescription
    {
        /// <summary>
        /// スキルの説明文を生成する
        /// </summary>
        public static string GenerateCompText(
            string desc,
            SimpleJSON.JSONNode param)
        {
            if (string.IsNullOrEmpty(desc))
            {
                return string.Empty;
            }

            // The match is lazy, so "{a} and {b}" yields two matches; an opening brace can also
            // pair with a closing square bracket, and group 2 is the key between them.
            var matches = Regex.Matches(desc, @"(\{|\[)(.+?)(\}|\])");
            foreach (Match m in matches)
            {
                var variable = m.Groups[2].Value;
                // Searches param's direct children in order and takes the first one that has the
                // key itself or through one of its own children; if several children hold the key,
                // only the first is used.
                var iterableData = param.Childs.FirstOrDefault(child =>
                    child[variable] != null ||
                    child.Childs.Any(c => c[variable] != null)
                );

                if (iterableData != null)
                {
                    // When the key sits one level deeper, step down to the first grandchild
                    // holding it, so GetVariableStr can index it directly.
                    if (iterableData[variable] == null)
                    {
                        iterableData = iterableData.Childs.FirstOrDefault(child => child[variable] != null);
                    }

                    // Only the key "symbol" is rebuilt with square brackets and every other key
                    // with braces, so text such as [per] matches the regex but is left as is.
                    var currentVariable = variable == ("symbol") ? ("[" + variable + "]") : ("{" + variable + "}");
                    // Replace swaps every occurrence, so a repeated placeholder is resolved on its
                    // first match and later matches find nothing left to replace.
                    desc = desc.Replace(
                        currentVariable,
                        GetVariableStr(iterableData, variable)
                    );
                }
            }

            return desc;
        }

        private static string GetVariableStr(JSONNode json, string variable)
        {
            // 条件付きの変数の場合、"@"が含まれているのでそれ以降は削除
            string variableWithoutAt;
            // The base name picks the formatting rule, but the full key with its suffix is still
            // used to read json, e.g. "absl@1" is formatted as absl from json["absl@1"].
            if (variable.Contains('@'))
            {
                variableWithoutAt = variable.Remove(variable.IndexOf('@'));
            }
            else
            {
                variableWithoutAt = variable;
            }
            switch(variableWithoutAt)
            {
            case "absl":
            case "absl_cond":
            case "piece":
            case "piece_cond":
            case "flip":
            case "append":
            case "turn":
            case "sacrifice_absl":
            case "sacrifice_per":
            case "flip_cond":
                {
                    // Truncates toward zero, then the three-section format prints positives as
                    // digits and both zero and negatives as a literal 0: 3.9 gives "3", 0 gives
                    // "0", -2 gives "0".
                    var varint = Math.Truncate(json[variable].AsFloat);
                    return varint.ToString("#;\\0;\\0");
                }
            case "piece_long":
                {
                    var pieceLong = (int)Math.Truncate(json[variable].AsFloat);
                    // -1 selects the all-targets wording; any other count is embedded in the
                    // random phrase, e.g. 3 gives the phrase with 3.
                    return pieceLong == -1 ? "すべてに" : string.Format("にランダムで{0}つ", pieceLong);
                }
            case "piece_long2":
                {
                    var pieceLong2 = (int)Math.Truncate(json[variable].AsFloat);
                    // Same rule as piece_long, but the wording lacks the leading particle.
                    return pieceLong2 == -1 ? "すべて" : string.Format("ランダムで{0}つ", pieceLong2);
                }
            case "per":
            case "per_cond":
            case "perdown_min":
            case "perdown_max":
            case "mlt":
            case "mlt_max_fx":
            case "mlt_min":
            case "mlt_max":
            case "gain_base":
            case "gain_delta":
            case "gain_max":
                {
                    // The format keeps up to two decimals for positives and prints 0 for zero or
                    // negatives: 1.5 gives "1.5", 2.0 gives "2", -0.3 gives "0".
                    var varfloat = json[variable].AsFloat;
                    return varfloat.ToString("0.##;\\0;\\0");
                }
            case "tribe":
            case "tribe_cond":
            case "target_tribe":
            case "tribe_fx":
            case "pen_fx":
                return VariableToTribe(json[variable].Value);
            case "target":
            case "target_cond":
            case "target_fx":
            case "turn_cond":
                return VariableToTarget(json[variable].Value);
            case "range":
            case "range_cond":
                return VariableToRange(json[variable].Value);
            case "compare":
                return VariableToCompare(json[variable].Value);
            case "symbol":
                return VariableToSymbol(json[variable].AsArray);
            case "bsindex_fx":
                // The float is cast to int, dropping any fraction, before a position label is
                // picked.
                return VariableToBackStageTarget((int)json[variable].AsFloat);
            case "atk_minmax_fx":
                return VariableToBackStageATK(json[variable].Value);
            case "cell_from":
                return VariableToCellFrom(json[variable].Value);
            case "cell_to":
                return VariableToCellTo(json[variable].Value);
            case "pick":
                return VariableToPickRange(json[variable].Value);
            case "cursedPickMode":
                return VariableToCursedPickMode(json[variable].Value);
            }
            // Keys with no rule return the stored value as plain text.
            return json[variable].Value;
        }

        private static string VariableToTribe(string tribe)
        {
            // An unrecognised tribe becomes an empty string, which removes the placeholder from
            // the text.
            switch(tribe)
            {
            case "god":
                return "神";
            case "demon":
                return "魔";
            case "dragon":
                return "竜";
            case "all":
                return "キャラ";
            default:
                return string.Empty;
            }
        }

        private static string VariableToTarget(string target)
        {
            switch(target)
            {
            case "self":
                return "自分";
            case "opponent": // falls through
            case "enemy":
                return "相手";
            case "both":
                return "自分、相手両方";
            default:
                return string.Empty;
            }
        }

        private static string VariableToRange(string range)
        {
            switch(range)
            {
            case "board":
                return "盤面";
            case "backstage":
                return "手駒";
            case "deck":
                return "デッキ";
            default:
                return string.Empty;
            }
        }

        private static string VariableToCompare(string compare)
        {
            switch(compare)
            {
            case ">=":
                return "以上";
            case "==":
                return "ちょうど";
            case "<=":
                return "以下";
            default:
                return string.Empty;
            }
        }

        private static string VariableToBackStageTarget(int target)
        {
            switch (target)
            {
            // -1 means every piece; 0 to 3 name the slot counted from the left, with 3 labelled as
            // the rightmost, and any other index gives an empty string.
            case -1:
                return "すべての";
            case 0:
                return "一番左にある";
            case 1:
                return "左から2番目の";
            case 2:
                return "左から3番目の";
            case 3:
                return "一番右にある";
            default:
                return string.Empty;
            }
        }

        private static string VariableToBackStageATK(string target)
        {
            switch (target)
            {
            case "min":
                return "最もATKの小さい";
            case "max":
                return "最もATKの大きい";
            default:
                return string.Empty;
            }
        }

        private static string VariableToSymbol(SimpleJSON.JSONNode symbols)
        {
            if (symbols == null)
            {
                return string.Empty;
            }

            var symItr = symbols.Childs;

            // Two or more symbols are joined with "・", so ["a","b"] becomes the label of a, then
            // "・", then the label of b.
            switch (symbols.Count)
            {
            case 0:
                return string.Empty;
            case 1:
                return SymbolToString(symItr.ElementAt(0).Value);
            default:
                return symItr
                .Select(s => SymbolToString(s.Value))
                .Aggregate((a, b) => string.Format("{0}・{1}", a, b));
            }
        }

        private static string SymbolToString(string symstr)
        {
            if (StaticData.Instance.CardTypeString == null)
            {
                return string.Empty;
            }
            // Unknown symbol keys fall back to the table's "unknown" entry; the node's text
            // converts implicitly to string.
            var strJSON = StaticData.Instance.CardTypeString[symstr] != null
                ? StaticData.Instance.CardTypeString[symstr]["text"]
                : StaticData.Instance.CardTypeString["unknown"]["text"];

            return strJSON;
        }

        private static string VariableToCellFrom(string cell)
        {
            // Both cell helpers return empty for null and otherwise defer to CellKind's two
            // renderings, one for the source cell and one for the destination.
            return cell == null ? string.Empty : new CellKind(cell).ToString();
        }
        private static string VariableToCellTo(string cell)
        {
            return cell == null ? string.Empty : new CellKind(cell).ToStringForCellTo();
        }

        private static string VariableToPickRange(string pick)
        {
            switch(pick)
            {
            case "board": return "ターン開始時の盤面の駒のうち、自分の駒でキャラ駒でない";
            case "flip": return "ひっくり返した";
            // Unlike the other mappers, an unrecognised pick value is passed through unchanged
            // instead of becoming empty.
            default: return pick;
            }
        }

        private static string VariableToCursedPickMode(string cursedPickMode)
        {
            switch (cursedPickMode)
            {
            case "cursed": return "呪い状態の";
            case "uncursed": return "呪い状態でない";
            default: return string.Empty;
            }
        }
    }
}
