/*
 * A WebViewObj subtype with its own factory, which creates a new GameObject, attaches this
 * component and names it through setInitParam.
 */
using UnityEngine;

using Ixdalor.Core.Base.Common;
using Ixdalor.Core.Base.Bridge.Handler;

namespace Ixdalor.Core.Base.Bridge
{
  public class DashboardObj : WebViewObj {
    public static DashboardObj GetDashboradObj(string commandName, string gameObjName) {
      DashboardObj obj = new GameObject().AddComponent<DashboardObj>();
      obj.setInitParam(commandName, gameObjName);
      
      return obj;
    }
  }
}
