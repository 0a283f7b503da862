/*
 * Asks Android for one runtime permission through a separate Java proxy activity and reports the
 * outcome as a bool. Check reads the device SDK level and reports true at once below level 23.
 * Otherwise it calls RequestPermission and yields each frame until the callback has fired, so it
 * is meant to run as a coroutine. RequestPermission puts the permission name and callback into a
 * RequestPermissionProxy. StartActivity registers that proxy with the Java activity class before
 * launching the activity, so the activity's lifecycle calls reach the proxy, which requests the
 * permission on start and finishes the activity once the result arrives.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Android実機でのみ動作する権限要求ヘルパー
/// </summary>
public static class AndroidPermissionHelper
{
    public const string GET_ACCOUNTS = "android.permission.GET_ACCOUNTS";
    public const string ACCESS_FINE_LOCATION = "android.permission.ACCESS_FINE_LOCATION";
    /// <summary>
    /// This is the grant value the proxy compares against; any other grantResults value is reported
    /// as false.
    /// </summary>
    const int PERMISSION_GRANTED = 0;
    /// <summary>
    /// Devices below this SDK level are never asked. For example, a device reporting SDK_INT 22
    /// gets callback(true) immediately from Check.
    /// </summary>
    const int TARGET_SDK_VERSION = 23;

    /// <summary>
    /// 権限要求
    /// </summary>
    /// <param name="permission">権限名</param>
    /// <param name="callback">結果の通知先</param>
    public static void RequestPermission(string permission, Action<bool> callback)
    {
        var proxy = new RequestPermissionProxy
        {
            permissionName = permission,
            callback = callback
        };

        StartActivity(proxy);
    }

    /// <summary>
    /// 権限の確認と権限要求
    /// </summary>
    /// <param name="permission">権限名</param>
    /// <param name="callback">結果の通知先</param>
    public static IEnumerator Check(string permission, Action<bool> callback)
    {
        var sdk_version = 0;

        using (var build_version = new AndroidJavaClass("android.os.Build$VERSION")) 
        {
            sdk_version = build_version.GetStatic<int>("SDK_INT");
        }

        if (sdk_version < TARGET_SDK_VERSION)
        {
            callback(true);
            yield break;
        }

        // Set inside the wrapped callback, so the loop below stops yielding once the result has
        // been delivered; until then the coroutine keeps yielding every frame.
        bool isCallbacked = false;
        RequestPermission(permission, result =>
        {
            isCallbacked = true;
            callback(result);
        });

        while (!isCallbacked)
        {
            yield return null;
        }
    }

    static void StartActivity(AndroidJavaProxy proxy)
    {
        using (var proxyActivity = new AndroidJavaClass("com.dena.proxyactivity.ProxyActivity"))
        {
            // The proxy has to be handed over before startActivity, so that the new activity can
            // forward its lifecycle events to it.
            proxyActivity.CallStatic("SetCallback", proxy);
            using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    using (var intent = new AndroidJavaObject("android.content.Intent"))
                    {
                        using (var context = activity.Call<AndroidJavaObject>("getApplicationContext"))
                        {
                            intent.Call<AndroidJavaObject>("setAction", intent.GetStatic<string>("ACTION_MAIN"));
                            intent.Call<AndroidJavaObject>("setClassName", context, "com.dena.proxyactivity.ProxyActivity");
                            activity.Call("startActivity", intent);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Receives the Java activity's callbacks by method name through the IAndroidCallbacks
    /// interface; of these, only onStart and onRequestPermissionsResult do any work.
    /// </summary>
    class RequestPermissionProxy : AndroidJavaProxy
    {
        const int REQUEST_CODE = 1;

        public Action<bool> callback;
        public string permissionName;

        public RequestPermissionProxy() : base("com.dena.proxyactivity.IAndroidCallbacks")
        {
        }

        void onCreate(AndroidJavaObject activity, AndroidJavaObject savedInstanceState)
        {

        }

        void onDestroy(AndroidJavaObject activity)
        {

        }

        void onStart(AndroidJavaObject activity)
        {
            // Passes REQUEST_CODE so that the result handler can recognise its own answer.
            activity.Call("RequestPermission", permissionName, REQUEST_CODE);
        }

        void onStop(AndroidJavaObject activity)
        {

        }

        void onResume(AndroidJavaObject activity)
        {

        }

        void onPause(AndroidJavaObject activity)
        {

        }

        void onRequestPermissionsResult(AndroidJavaObject activity, int requestCode, string permissions, int grantResults)
        {
            // A result carrying a different request code skips the callback, but the activity is
            // still finished below.
            if (requestCode == REQUEST_CODE)
            {
                callback(grantResults == PERMISSION_GRANTED);
            }

            activity.Call("finish");
        }

        void onActivityResult(AndroidJavaObject activity, int requestCode, int resultCode, AndroidJavaObject data)
        {

        }
    }
}
