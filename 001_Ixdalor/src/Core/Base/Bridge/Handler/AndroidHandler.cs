/*
 * Reaches Unity's Android Java classes by reflection to send a command to the Java class named in
 * Const.UNITYPROXY_CLASS. The static constructor resolves the types, builds the proxy and picks
 * the CallStatic overload once. Invoke passes the command JSON to the static Java method Execute
 * and reads the result's retValue field, returning an empty string when it is null.
 */
using UnityEngine;

using Ixdalor.Core.Base.Bridge;
using Ixdalor.Core.Base.Util;
using Ixdalor.Core.Base.Common;

using System;
using System.Reflection;
using System.Linq;

namespace Ixdalor.Core.Base.Bridge.Handler {
  internal class AndroidHandler {
    static Type AndroidJavaClass;
    static Type AndroidJavaObject;
    static MethodInfo AndroidJavaObjectGetMethod;
    static object proxy;
    static MethodInfo CallStaticMethod;

    static AndroidHandler() {
      // With throwOnError true a missing type fails the static constructor, so every later Invoke
      // throws and CommandHandler reports retCode 9.
      AndroidJavaClass = Type.GetType("UnityEngine.AndroidJavaClass, UnityEngine", true);
      AndroidJavaObject = Type.GetType("UnityEngine.AndroidJavaObject, UnityEngine", true);

      AndroidJavaObjectGetMethod =
        AndroidJavaObject.GetMethod("Get").MakeGenericMethod(typeof(string));

      proxy = Activator.CreateInstance(AndroidJavaClass, Const .UNITYPROXY_CLASS);

      var methods = AndroidJavaClass.GetMethods();
      var callStaticMethods = methods.Where (x => x.Name.Equals("CallStatic"));
 
      foreach (var method in callStaticMethods) {
        if (method.IsGenericMethod) {
          CallStaticMethod =
            method.MakeGenericMethod (AndroidJavaObject);
          break;
        }

      }

    }

    public static string Invoke(Command cmd) {
      object retJavaObj = CallStaticMethod.Invoke(proxy, new object[] { "Execute", new object[] { cmd.toJSONString() } });
      object retValue = AndroidJavaObjectGetMethod.Invoke (retJavaObj, new object[] { "retValue" });

      MLog.d ("retJavaObj=" + retValue);

      if (retValue == null) {
        return string.Empty;
      }
    
      return retValue.ToString();
    }
  }
}
