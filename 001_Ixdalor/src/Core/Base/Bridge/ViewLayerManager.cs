/*
 * Keeps a static, ordered list of the names of visible view GameObjects, where the last entry is
 * the front view. ViewObj.Visible adds and removes names. HandleOnBackPressed sends
 * OnBackKeyPressed to the front GameObject, and GetFrontViewObjName lets Visible report true only
 * for that view.
 */
using System.Collections;
using Ixdalor.Core.Base.Common;
using UnityEngine;
using System.Linq;

namespace Ixdalor.Core.Base.Bridge{
  public class ViewLayerManager{
    private static string OnBackKeyPressed = "OnBackKeyPressed";
    private static ArrayList visibleViews = new ArrayList();

    public static void RegisterView(string gameObjName)
    {
      // A name already present keeps its old position, so showing a registered view again does not
      // bring it to the front.
      if(visibleViews.Contains(gameObjName)){
        return;
      }

      if(MLog.isDebugLogEnabled()){
        MLog.d("RegisterView " + gameObjName);
      }
  
      visibleViews.Add(gameObjName);
    }

    public static void RemoveView(string gameObjName)
    {
      if(!visibleViews.Contains(gameObjName)){
        return;
      }
      
      if(MLog.isDebugLogEnabled()){
        MLog.d("RemoveView " + gameObjName);    
      }
      
      visibleViews.Remove(gameObjName);

      if (MLog.isVerboseLogEnabled())
      {
        string str = string.Join(", ", visibleViews.ToArray().Select(e => e.ToString()).ToArray());
        MLog.v("All visible views: " + (string.IsNullOrEmpty(str) ? "(empty)" : str));
      }
    }

    public static bool HandleOnBackPressed()
    {
      if (visibleViews.Count > 0)
      {
        string gameObjName = (string)visibleViews[visibleViews.Count - 1];
        // GameObject.Find sees only active objects; when the front name is not found, the method
        // returns false and the list stays as it is.
        GameObject obj = GameObject.Find(gameObjName);
        if (obj != null)
        {
          if(MLog.isDebugLogEnabled()){
            MLog.d("HandleOnBackPressed: " + gameObjName);
          }

          obj.SendMessage(OnBackKeyPressed);
          
          return true;
        }
      }

      return false;
    }

    public static string GetFrontViewObjName()
    {
      if (visibleViews.Count > 0)
      {
        string gameObjName = (string)visibleViews[visibleViews.Count - 1];

        return gameObjName;
      }

      return string.Empty;
    }
  }
}
