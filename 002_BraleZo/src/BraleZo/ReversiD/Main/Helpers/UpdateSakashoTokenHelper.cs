/*
 * Fetches a Sakasho game linkage player token and registers it with the game API, then reports to
 * the stored callback: null on success, or an APIError from either step. Update cancels any run in
 * progress and then runs the two steps in series, followed by a final step that calls Callback.
 * The routine, token and callback are shared static state, so only one run exists at a time.
 */
using System;
using System.Collections;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Main.Models;
using SimpleJSON;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class UpdateSakashoTokenHelper
    {
        static Routine mUpdateRoutine;
        static string mPlayerToken;
        private static Action<APIError> mCallback;

        public static void Update(Action<APIError> callback)
        {
            Stop();
            mCallback = callback;
            mUpdateRoutine = Routine.Serial(new[] {
                RetrieveSakashoPlayerToken(),
                RegisterSakashoToken(),
                Routine.Func(() => Callback())
            });
            UnityUtils.StartCoroutine(mUpdateRoutine);
        }

        static IEnumerator RetrieveSakashoPlayerToken()
        {
            Debug.LogWarning("Sakashoのトークンを取得.\n");
            // The token is cleared so the wait loop below ends only when the success handler
            // stores a new one. On error, Callback stops this routine.
            mPlayerToken = null;
            SakashoGameServerLinkage.GetLinkagePlayerToken((data) => {
                JSONNode response = JSONNode.Parse(data);
                mPlayerToken = response["sakasho_player_game_linkage_token"];
            }, (sakashoError) => {
                Callback(new APIError(sakashoError));
            });

            while (mPlayerToken == null) {
                yield return null;
            }
        }

        static IEnumerator RegisterSakashoToken()
        {
            Debug.LogWarning("APIに新しいSakashoトークンを登録.\n");

            // Only the success handler clears wait. The error path ends this routine through
            // Callback and Stop.
            bool wait = true;
            var api = new UpdateSakashoTokenAPI(UserManager.Instance.Session);
            api.RegisterCallback(
                sender => {
                    wait = false;
                    Debug.LogWarning("登録成功.\n");
                },
                (sender,apiError) => {
                    Callback(apiError);
                }
            );

            api.Send(mPlayerToken);

            while (wait) {
                yield return null;
            }
        }

        static void Stop()
        {
            // Stop also clears mCallback, so a later Callback from a run that was already stopped
            // finds no callback and reports nothing.
            UnityUtils.StopCoroutine(mUpdateRoutine);
            mUpdateRoutine = null;
            mCallback = null;
        }

        static void Callback(APIError error = null)
        {
            // The callback is copied first because Stop clears mCallback.
            var callback = mCallback;
            // Stop runs before the callback, so a callback that starts a new Update keeps that
            // new run.
            Stop();
            if (callback != null) {
                callback(error);
            }
        }
    }
}
