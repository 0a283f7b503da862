/*
 * Twitter calls: log in and out, get the session, request email, and compose with a card and
 * hashtags.
 */
using Fabric.Twitter;

namespace Fabric.Internal.Twitter
{
    internal interface ITwitter
    {
        void LogIn();
        void LogOut();
        TwitterSession Session();
        void RequestEmail(TwitterSession session);
        void Compose(TwitterSession session, Card card, string[] hashtags);
    }
}
