/*
 * Level-gated wrapper over Unity's Debug log calls. Trace, verbose and debug start off; info, warn
 * and error start on. Only debug has a public setter, while VERBOSE is internal, so code in the
 * same assembly can switch it. Each writer returns early when its flag is off and prefixes the
 * level tag.
 */
using UnityEngine;
using System;
namespace  Ixdalor.Core.Base.Common{
  public static class MLog
  {
    private static bool TRACE = false;
    internal static bool VERBOSE = false;
    private static bool DEBUG = false;
    private static bool INFO = true;
    private static bool WARN = true;
    private static bool ERROR = true;
    
    public static void setDebugLogEnabled(bool enable){
      DEBUG = enable;
    }
    
    public static bool isTraceLogEnabled(){
      return TRACE;
    }
    
    public static bool isVerboseLogEnabled(){
      return VERBOSE;
    }
    
    public static bool isDebugLogEnabled(){
      return DEBUG;
    }
    
    public static void v(object message) {
      if (!VERBOSE)
      {
        return;
      }
      Debug.Log("[VERBOSE] " + message);
      
    }
    
    /// <summary>
    /// The flag is checked before string.Format, so a disabled level costs no formatting; callers
    /// still guard with isVerboseLogEnabled to skip building the arguments.
    /// </summary>
    public static void vf(string message, params object[] args)
    {
      if (!VERBOSE)
      {
        return;
      }
      
      string format = string.Format(message, args);
      v(format);
    }
    
    public static void d(object message)
    {
      if (!DEBUG)
      {
        return;
      }
      
      Debug.Log("[DEBUG] " + message);
    }
    
    public static void df(string message, params object[] args)
    {
      if (!DEBUG)
      {
        return;
      }
      
      string format = string.Format(message, args);
      d(format);
    }
    
    /// <summary>
    /// Writes one debug line per key, or a single note when the dictionary is null; nothing is
    /// written with debug off.
    /// </summary>
    public static void dumpDic(System.Collections.Generic.Dictionary<string, string> dic)
    {
      if (!DEBUG) { return; }
      
      if(dic == null){
        d("Dictionary is null.");
        return;
      }
      
      foreach (string key in dic.Keys) { 
        d(string.Format("dic {0} : {1}", key, dic [key]));
      }
    }
    
    public static void i(object message) {
      if (!INFO)
      {
        return;
      }
      Debug.Log("[INFO]  " + message);
    }
    
    public static void ifo(string message, params object[] args)
    {
      // Unlike the other formatting writers, this one formats before the INFO check inside i.
      string format = string.Format(message, args);
      i(format);
    }
    
    public static void w(object message)
    {
      if (!WARN)
      {
        return;
      }
      Debug.LogWarning("[WARN] " + message);
    }
    
    public static void e(object message)
    {
      if (!ERROR)
      {
        return;
      }
      Debug.LogError("[ERROR] " + message);
    }
    
    public static void ef(string message, params object[] args)
    {
      if (!ERROR)
      {
        return;
      }
      
      string format = string.Format(message, args);
      e(format);
    }
    
    /// <summary>
    /// Logs ex.ToString(), which includes the type, message and stack trace, at error level.
    /// </summary>
    public static void ex(Exception ex)
    {
      if (!ERROR)
      {
        return;
      }
      
      e(ex.ToString());
      
    }
  }
} // end of namespace Ixdalor.Core.Base.Common
