/*
 * Gets the device's latitude and longitude as a coroutine through Unity's Input.location service
 * and reports the outcome through one of two callbacks. RetrieveLocation first makes sure location
 * permission is granted and starts the service. It then polls the status once per second until the
 * service leaves Initializing or a timeout taken from StaticData runs out, reads the coordinates
 * and stops the service.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Models;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// 位置情報取得のヘルパー。
    /// </summary>
    public class LocationHelper
    {
        /// <summary>
        /// Fallback coordinates that Latitude and Longitude return when the last reading holds a
        /// zero value.
        /// </summary>
        private static readonly float DEV_ZENTATO_LAT = 35.640186f;
        private static readonly float DEV_ZENTATO_LOT = 139.6568f;
        public bool IsEnabledByUser
        {
            get
            {
                return Input.location.isEnabledByUser;
            }
        }

        public float Latitude
        {
            get
            {
                LocationInfo location = Input.location.lastData;
                // A zero latitude is taken to mean there is no reading yet, so the fallback is
                // returned. Each axis is checked on its own.
                if (location.latitude == 0)
                {
                    return DEV_ZENTATO_LAT;
                }
                return Input.location.lastData.latitude;
            }
        }
        public float Longitude
        {
            get
            {
                LocationInfo location = Input.location.lastData;
                if (location.longitude == 0)
                {
                    return DEV_ZENTATO_LOT;
                }
                return Input.location.lastData.longitude;
            }
        }

        /// <summary>
        /// 位置情報を取得する実装。
        /// 端末の位置情報許可状態を確認し、位置情報を取得可能かチェックする。
        /// コルーチンとして動かすため、Unity画面が起動中にしか位置情報を取得できない。
        /// </summary>
        public IEnumerator RetrieveLocation(Action<float, float> successCallback, Action<string> failureCallback)
        {
            bool permitted = IsEnabledByUser;
            if (!permitted) {
                // The Android permission check runs only when the user has not enabled location,
                // and its callback result decides whether to continue.
                yield return AndroidPermissionHelper.Check( "android.permission.ACCESS_FINE_LOCATION", result => {
                    permitted = result;
                });
                if(!permitted)
                {
                    Debug.LogWarning("Disabled location service.");
                    failureCallback("位置情報サービスが無効です。設定アプリで位置情報サービスを許可してください。");
                    yield break;
                }
            }
            // 位置情報サービスを開始し、一定時間無反応ならばエラー。
            Input.location.Start(500);
            // The wait is five seconds shorter than FriendNearTimeoutSeconds. A setting of 30
            // allows up to 25 one-second polls, and a setting of 5 or less skips the loop and
            // reports a timeout at once.
            int maxWait = StaticData.Instance.FriendNearTimeoutSeconds - 5;
            WaitForSeconds waitForSeconds = new WaitForSeconds(1);
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
            {
                yield return waitForSeconds;
                maxWait--;
            }
            // Timeout is judged from the counter alone. A Failed status is checked only after
            // this.
            if (maxWait < 1)
            {
                Debug.LogWarning("LocationService timed out.\n");
                failureCallback("位置情報を取得できませんでした。タイムアウトしました。時間をおいてもう一度お試しください。");
                yield break;
            }
            if (Input.location.status == LocationServiceStatus.Failed)
            {
                Debug.LogWarning("LocationService unable to determine device location.\n");
                failureCallback("位置情報を取得できませんでした。設定アプリでこのアプリの位置情報サービスの設定を許可してください。");
                yield break;
            }
            Debug.Log("Location is " + Latitude + ", " + Longitude + ", " + Input.location.lastData.timestamp + "\n");
            // Success is reported before Stop, so lastData still holds this reading.
            successCallback(Latitude, Longitude);
            Input.location.Stop();
        }
    }
}
