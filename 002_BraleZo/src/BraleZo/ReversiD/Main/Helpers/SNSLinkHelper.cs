/*
 * Gives display names for the supported social networks and links or unlinks the current account
 * with them. Link and Unlink choose a routine for each network by SNSType. Linking first logs into
 * that network's service, then sends the token it gets to the matching server link API, using the
 * session UserManager holds at that moment. Every link path ends in one callback call with either
 * the link result or an error, never both. Unlinking needs no network login and reports only an
 * error or null.
 */
using System;
using UnityEngine;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Helpers
{
    public static class SNSLinkHelper
    {
        /// <summary>
        /// Any unmatched value gives "?".
        /// </summary>
        public static string GetSNSName(SNSType type)
        {
            switch (type)
            {
                case SNSType.FACEBOOK: return "Facebook";
                case SNSType.TWITTER: return "Twitter";
                case SNSType.LINE: return "LINE";
            }
            return "?";
        }

        /// <summary>
        /// forceLogout goes to the network login and forceUpdate goes to the server link request.
        /// For an unmatched type an error is only logged and the callback is never called.
        /// </summary>
        public static void Link(SNSType type, bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            switch (type)
            {
                case SNSType.FACEBOOK: { LinkFacebook(forceLogout, forceUpdate, callback); } break;
                case SNSType.TWITTER: { LinkTwitter(forceLogout, forceUpdate, callback); } break;
                case SNSType.LINE: { LinkLINE(forceLogout, forceUpdate, callback); } break;
                default: { Debug.LogError("Invalid SNSType: " + type); } break;
            }
        }

        /// <summary>
        /// Same dispatch as Link; for an unmatched type the callback is never called.
        /// </summary>
        public static void Unlink(SNSType type, Action<APIError> callback)
        {
            switch (type)
            {
                case SNSType.FACEBOOK: { UnlinkFacebook(callback); } break;
                case SNSType.TWITTER: { UnlinkTwitter(callback); } break;
                case SNSType.LINE: { UnlinkLINE(callback); } break;
                default: { Debug.LogError("Invalid SNSType: " + type); } break;
            }
        }

        private static void LinkFacebook(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            FBService service = new FBService();
            service.Login(forceLogout, delegate (FBLoginStatus status, string errorMessage) {
                // The reported status and the service's own login state must both show success
                // before the token is sent. Otherwise the service's message becomes a
                // FACEBOOK_LOGIN_ERROR with no API sender.
                if (status == FBLoginStatus.SUCCEEDED && service.IsLoggedIn)
                {
                    // The session is read inside the login callback, so it is whatever session is
                    // current when the login finishes.
                    ImmutableSessionModel session = UserManager.Instance.Session;
                    FacebookLinkAPI api = new FacebookLinkAPI(session);

                    api.RegisterCallback(delegate (AppAPI s, ImmutableDeviceLinkModel result) { callback(result, null); }, delegate (AppAPI s, APIError apiError) { callback(null, apiError); });
                    api.Send(service.AccessToken, forceUpdate);
                }
                else
                {
                    APIError apiError = new APIError(APIStatus.FACEBOOK_LOGIN_ERROR, errorMessage, null);
                    callback(null, apiError);
                }
            });
        }

        private static void LinkTwitter(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            TwitterService service = new TwitterService();
            service.Login(forceLogout, delegate (string error) {
                if (error == null)
                {
                    ImmutableSessionModel session = UserManager.Instance.Session;
                    TwitterLinkAPI api = new TwitterLinkAPI(session);

                    api.RegisterCallback(delegate (AppAPI s, ImmutableDeviceLinkModel result) { callback(result, null); },
                        delegate (AppAPI s, APIError apiError)
                        {
                            // An invalid-token reply logs the Twitter service out before the error
                            // is passed on; other errors leave the login in place.
                            if (apiError.Status == APIStatus.ERRORS_TWITTER_INVALIDTOKEN)
                            {
                                service.Logout();
                            }
                            callback(null, apiError);
                        }
                    );
                    // Twitter sends both the token and its secret, unlike the other two networks.
                    api.Send(service.AccessToken, service.AccessTokenSecret, forceUpdate);
                }
                else
                {
                    // The login error string becomes a TWITTER_LOGIN_ERROR with no API sender.
                    APIError apiError = new APIError(APIStatus.TWITTER_LOGIN_ERROR, error, null);
                    callback(null, apiError);
                }
            });
        }

        private static void LinkLINE(bool forceLogout, bool forceUpdate, Action<ImmutableDeviceLinkModel, APIError> callback)
        {
            LINEService service = new LINEService();
            service.Login(forceLogout, delegate (string error)
            {
                if (error == null)
                {
                    ImmutableSessionModel session = UserManager.Instance.Session;
                    LineLinkAPI api = new LineLinkAPI(session);

                    api.RegisterCallback(delegate (AppAPI s, ImmutableDeviceLinkModel result) { callback(result, null); },
                        delegate (AppAPI s, APIError apiError) { callback(null, apiError); });
                    // The token is read for Send before the service is destroyed on the next line;
                    // both branches destroy the LINE service once it has been used.
                    api.Send(service.AccessToken, forceUpdate);
                    service.Destroy();
                }
                else
                {
                    APIError apiError= new APIError(APIStatus.LINE_LOGIN_ERROR, error, null);
                    callback(null, apiError);
                    service.Destroy();
                }
            });
        }

        private static void UnlinkFacebook(Action<APIError> callback)
        {
            ImmutableSessionModel session = UserManager.Instance.Session;
            FacebookUnlinkAPI api = new FacebookUnlinkAPI(session);
            // Success carries no payload, so it is reported as a null error; the same holds for
            // the Twitter and LINE unlinks.
            api.RegisterCallback(delegate (AppAPI sender) { callback(null); }, delegate(AppAPI sender, APIError apiError) { callback(apiError); });
            api.Send();
        }

        private static void UnlinkTwitter(Action<APIError> callback)
        {
            ImmutableSessionModel session = UserManager.Instance.Session;
            TwitterUnlinkAPI api = new TwitterUnlinkAPI(session);
            api.RegisterCallback(delegate (AppAPI sender) { callback(null); }, delegate (AppAPI sender, APIError apiError) { callback(apiError); });
            api.Send();
        }

        private static void UnlinkLINE(Action<APIError> callback)
        {
            ImmutableSessionModel session = UserManager.Instance.Session;
            LineUnlinkAPI api = new LineUnlinkAPI(session);
            api.RegisterCallback(delegate(AppAPI sender) {callback(null); }, delegate (AppAPI sender, APIError apiError) { callback(apiError); });
            api.Send();
        }
    }
}
