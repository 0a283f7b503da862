/*
 * Holds the string names shared by both sides of the bridge: command keys, the JSON envelope keys
 * written by Command.toJSONString, method names sent as the callMethod parameter, parameter keys
 * for each feature and the names of view handler methods. Most entries are mutable static fields;
 * the last two groups are const.
 */
using Ixdalor.Core.Base.Bridge;
using UnityEngine;

namespace Ixdalor.Core.Base.Bridge
{
  internal class Name
  {
    public static string CmdDestructor = "CmdDestructor";
    public static string CmdCookie = "CmdCookie";
    public static string CmdWebView = "CmdWebView";
    public static string CmdDashboardView = "CmdDashboardView";
    public static string CmdSDKInitialize = "CmdSDKInitialize";
    public static string CmdPreferences = "CmdPreferences";
    public static string CmdAlertDialog = "CmdAlertDialog";
    public static string CmdExtraProtocol = "CmdExtraProtocol";
    public static string CmdInAppBrowser = "CmdInAppBrowser";


    /// <summary>
    /// commandKey, callerGameObjName and jsonparam are the top-level keys of the JSON that
    /// Command.toJSONString builds. isUiThread and callMethod go inside jsonparam, added by
    /// ViewObj.getCommand and Command.Execute.
    /// </summary>
    public static string commandID = "commandID";
    public static string commandKey = "commandKey";
    public static string callerGameObjName = "callerGameObjName";
    /// <summary>
    /// The field is named callMethod, but the key written to the parameters is "callerMethod", so
    /// the receiving side has to read that spelling.
    /// </summary>
    public static string callMethod = "callerMethod";
    public static string isUiThread = "isUiThread";
    public static string isSyncUiThread = "isSyncUiThread";
    public static string jsonparam = "jsonparam";


    /// <summary>
    /// Booleans travel as these strings, as in getCommand's isUiThread = "true".
    /// </summary>
    public static string trueString = "true";
    public static string falseString = "false";

    public static string appId = "appId";
    public static string consumerKey = "consumerKey";
    public static string idfa = "idfa";
    public static string bundleVersion = "bundleVersion";
    public static string consumerSecret = "consumerSecret";
    public static string verifier = "verifier";
    public static string duid = "duid";
    public static string uiid = "uiid";
    public static string sdkDuid = "sdkDuid";
    public static string bundleId = "bundleId";

    public static string carrier = "carrier";
    public static string locale = "locale";
    public static string acceptLang = "acceptLang";
    public static string timeZone = "timeZone";
    public static string deviceModel = "deviceModel";
    public static string model = "model";
    public static string osVer = "osVer";
    public static string deviceFamily = "deviceFamily";

    public static string debug_log = "debug_log";
    public static string verbose_log = "verbose_log";
    public static string useAdvertisingID = "useAdvertisingID";

    public static string LoadUrl = "LoadUrl";
    public static string url = "url";
    public static string showSpinner = "showSpinner";
    public static string startVisible = "startVisible";
    public static string isModalWindow = "isModalWindow";
    public static string layoutBackgroundColor = "layoutBackgroundColor";

    public static string LoadErrorPage = "LoadErrorPage";
    public static string errorTitle = "errorTitle";
    public static string errorMessage = "errorMessage";
    
    public static string size = "size";
    public static string width = "width";
    public static string height = "height";
    public static string gravity = "gravity";

    public static string SetMargins = "SetMargins";
    public static string margins = "margins";
    public static string left = "left";
    public static string top = "top";
    public static string right = "right";
    public static string bottom = "bottom"; 
    
    public static string SetVisible = "SetVisible";
    public static string visible = "visible";
    public static string Hide = "Hide";
    
    /// <summary>
    /// Destroy and Redraw are sent by ViewObj as callMethod values, on GameObject destruction and
    /// on Android resume.
    /// </summary>
    public static string Destroy = "Destroy";
    public static string OnPause = "OnPause";
    public static string OnResume = "OnResume";
    public static string Reload = "Reload";
    public static string Redraw = "Redraw";

    public static string GoBack = "GoBack";
    public static string GoForward = "GoForward";
    public static string CanBack = "CanBack";

    public static string SetCookies = "SetCookies";
    public static string SyncCookies = "SyncCookies";
    public static string cookieDomain = "cookieDomain";
    public static string baseUrl = "baseUrl";
    public static string cookies = "cookies";

    public static string GetPreference = "GetPreference";
    public static string SavePreference = "SavePreference";
    public static string RemoveAllPreference = "RemoveAllPreference";
    public static string preferenceName = "preferenceName";
    public static string updateParams = "updateParams";
    public static string removeParams = "removeParams";

    public static string ShowAlert = "ShowAlert";
    public static string DismissAlert  = "DismissAlert";
    public static string alertTitle = "alertTitle";
    public static string alertMessage= "alertMessage";
    public static string okLabel = "okLabel";
    public static string cancelLabel = "cancelLabel";    
    public static string resIconId = "resIconId";


#region BrowserExtension API
    public static string LaunchInAppBrowser = "LaunchInAppBrowser";
    public static string IsInAppBrowserAvailable = "IsInAppBrowserAvailable";
    public static string isAvailable = "isAvailable";
    public static string GetLaunchUrl = "GetLaunchUrl";
    public static string launchUrlKeyName = "launchUrlKeyName";
#endregion BrowserExtension API   
    

    #region WebViewObj
    /// <summary>
    /// These are const and equal the names of WebViewObj's handler methods, so a Unity SendMessage
    /// with one of them on the view's GameObject reaches the method of the same name; renaming
    /// either side breaks that link.
    /// </summary>
    public const string HandleOnPageStarted = "HandleOnPageStarted";
    public const string HandleOnShouldOverrideUrl = "HandleOnShouldOverrideUrl";
    public const string HandleOnPageFinished = "HandleOnPageFinished";
    public const string HandleOnReceivedError = "HandleOnReceivedError";
    #endregion WebViewObj
    
    #region AlertDialogObj
    /// <summary>
    /// Matches AlertDialogObj.HandleOnAlertDismiss in the same way.
    /// </summary>
    public const string HandleOnAlertDismiss = "HandleOnAlertDismiss";
    #endregion AlertDialogObj
  }
}
