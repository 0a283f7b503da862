/*
 * Reads typed settings out of a skill's JSON parameter, which may hold "param", "var" and "const"
 * sections. Parse finds the node for a key, takes its string value and converts it to the
 * requested type. It returns the supplied fallback when the parameter, key or value is missing or
 * when conversion fails. Lookups prefer param over var over const, and a dotted key walks nested
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

namespace BraleZo.ReversiD.Skills
{
    public class SkillParamParser
    {
        public SkillParamParser()
        {
        }
        //============
        // Static
        //============
        public static T Parse<T>(string key, JSONNode param, T fallThrow)
        {
            if (param == null)
            {
                return fallThrow;
            }

            if (string.IsNullOrEmpty(key))
            {
                return fallThrow;
            }

            var valueStr = ExtractValue(key, param);
            if (valueStr == null)
            {
                return fallThrow;
            }

            Type t = typeof(T);
            if (t.IsEnum)
            {
                // Enum names are compared upper-cased, so "poison" resolves to POISON. An
                // undefined name yields the fallback instead of throwing.
                return (Enum.IsDefined(t, valueStr.ToUpper())) ? (T)Enum.Parse(typeof(T), valueStr.ToUpper()) : fallThrow;
            }
            else
            {
                // Integer text is truncated at the decimal point rather than rounded, so "3.7"
                // parses as 3 and "-2.5" as -2.
                if (t.Name == "Int32" && valueStr.Contains("."))
                {
                    valueStr = valueStr.Split('.')[0];
                }
                // Nullable targets are converted to their underlying type, because
                // Convert.ChangeType cannot target Nullable directly.
                t = Nullable.GetUnderlyingType(t) ?? t;
                T result;
                try
                {
                    result = (T)Convert.ChangeType(valueStr, t);
                }
                catch
                {
                    // Conversion failures are logged and replaced by the fallback rather than
                    // propagated.
                    Debug.LogError(string.Format("{0} can't cast to {1}", valueStr, t));
                    result = fallThrow;
                }
                return result;
            }
        }

        private static string ExtractValue(string key, JSONNode param)
        {
            var jsonNode = ExtractJsonNode(key, param);
            return jsonNode != null ? jsonNode.Value : null;
        }

        public static JSONNode ExtractJsonNode(string key, JSONNode param)
        {
            var c = param["const"];
            var v = param["var"];
            var p = param["param"];
            
            // For example, "a.b" resolves param["a"]["b"] if it exists, otherwise var["a"]["b"],
            // otherwise const["a"]["b"].
            if (key.Contains("."))
            {
                var path = key.Split('.').ToList();
                return SearchNestNode(path, p, v, c);
            }
            if (p != null && p[key] != null)
                return p[key];
            if (v != null && v[key] != null)
                return v[key];
            if (c != null && c[key] != null)
                return c[key];
            return null;
        }

        private static JSONNode SearchNestNode(List<string> path, JSONNode parameter, JSONNode variable, JSONNode constant)
        {
            var target = path[0];
            // Parameter = [param] is stronger than variable,constant.
            if (parameter != null && parameter[target] != null)
            {
                // GetRestPath and SearchNode_internal remove entries from the list they receive.
                // The param and var branches therefore work on copies, which keeps the path intact
                // for the next branch, and the const branch, being last, may consume the original.
                var result = SearchNode_internal(GetRestPath(new List<string>(path)), parameter[target]);
                // A section that holds the first segment but not the rest does not end the search;
                // it falls through to the next section.
                if (result != null)
                {
                    return result;
                }
            }
            if (variable != null && variable[target] != null)
            {
                var result = SearchNode_internal(GetRestPath(new List<string>(path)), variable[target]);
                if (result != null)
                {
                    return result;
                }
            }
            if (constant != null && constant[target] != null)
            {
                var result = SearchNode_internal(GetRestPath(path), constant[target]);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        private static List<string> GetRestPath(List<string> path)
        {
            path.RemoveAt(0);
            return path;
        }

        private static JSONNode SearchNode_internal(List<string> path, JSONNode json)
        {
            // An emptied path means every segment has been matched, so the current node is the
            // answer.
            if (path.Count == 0)
            {
                return json;
            }
            var p = path[0];
            return (json != null && json[p] != null) ? SearchNode_internal(GetRestPath(path), json[p]) : null;
        }
    }
}
