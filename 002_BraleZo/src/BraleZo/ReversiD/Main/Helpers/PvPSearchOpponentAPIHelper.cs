/*
 * Runs PvP opponent searches against server APIs and keeps at most one polling search active at a
 * time. Each polling search first cancels the previous one, stores the ticket, and starts a
 * coroutine on a shared CoroutineTask. That coroutine waits the given delay, sends one request and
 * forwards the reply. The reply handler drops stale replies by comparing a captured search id with
 * the current one. It then either starts the same search again with the ticket from the server, or
 * reports success or failure. Destroy ends all of this for good: later calls return at once and
 * pending replies are ignored. Friend ID and friend list lookups are single requests with no
 * polling.
 */
using System;
using System.Collections;
using UnityEngine;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;

namespace BraleZo.ReversiD.Main.Helpers
{
    public sealed class PvPSearchOpponentAPIHelper
    {
        /// <summary>
        /// Delay in milliseconds before each repeated poll of the near, quick, colosseum, cup and
        /// BW searches; Wait turns 4000 into a 4-second wait.
        /// </summary>
        public const int RETRY_INTERVAL = 4000;
        /// <summary>
        /// Delay in milliseconds before each repeated class-match poll, which Wait turns into 3
        /// seconds.
        /// </summary>
        public const int RETRY_CLASS_MATCH_INTERVAL = 3000;

        public static double MacthingTimeSeconds { get; set; } // マッチング成立までの時間
        /// <summary>
        /// Matching ticket of the current search. It is set from the caller when a search starts,
        /// replaced by the ticket from the latest server reply on each retry, and cleared by
        /// LeaveTicket.
        /// </summary>
        public string Ticket { get; private set; }

        /// <summary>
        /// Set once by Destroy and never cleared. Every public search checks it first, every reply
        /// handler drops replies while it is set, and CanRetry turns false.
        /// </summary>
        private bool mIsDestroy;
        /// <summary>
        /// Hosts every wait, poll and location coroutine of this helper, so StopAllCoroutines on it
        /// halts whichever search is running.
        /// </summary>
        private CoroutineTask mSearchTask;
        /// <summary>
        /// Generation counter raised by each Cancel; a polling search captures the value at start
        /// and ignores any reply once the counter has moved on. Example: a search starts with id 3,
        /// another search's Cancel raises the counter to 4, and a late reply to the first search is
        /// discarded.
        /// </summary>
        private int mSearchId;

        public PvPSearchOpponentAPIHelper()
        {
            // Created up front so the search methods can start coroutines without a null check
            // until Destroy clears it.
            mSearchTask = CoroutineTask.Create("Task");
        }

        public void Destroy()
        {
            // The flag is set before the task is destroyed. Reply handlers that arrive later, and
            // search calls that would otherwise touch the now null task, then return early.
            mIsDestroy = true;
            if (mSearchTask != null)
            {
                mSearchTask.Destroy();
                mSearchTask = null;
            }
        }

        public void Cancel()
        {
            if (mSearchTask != null)
            {
                // Stops the wait and poll loops of any running search; an API request already sent
                // may still answer, and its callback is then ignored.
                mSearchTask.StopAllCoroutines();
            }
            mSearchId++;
        }

        public void LeaveTicket(PvPReadyType readyType)
        {
            // The current Ticket is passed as is, null included when no search has set one, and
            // then forgotten locally.
            PvPReadyHelper.LeaveMatchingTicket(readyType, Ticket);
            Ticket = null;
        }

        // フレンドユニークIDによる対戦者検索
        public void SearchUserUqId(
            ImmutableSessionModel session, string userUqId,
            Action<ImmutablePvPBattleOpponentModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            // Stops any polling search so that its replies are dropped. This request captures no
            // search id, so a later search does not discard its reply; only Destroy does.
            Cancel();

            PvPBattleOpponentAPI api = new PvPBattleOpponentAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent)
                {
                    if (mIsDestroy)
                    {
                        return;
                    }

                    if (success != null)
                    {
                        success(opponent);
                    }
                },
                delegate (AppAPI sender, APIError apiError)
                {
                    if (mIsDestroy)
                    {
                        return;
                    }

                    if (failure != null)
                    {
                        failure(apiError);
                    }
                }
            );
            // A single request with no retry; the reply reaches success or failure unless the
            // helper has been destroyed.
            api.SendWithUserUqId(userUqId);
        }

        public void SearchFriendList(
            ImmutableSessionModel session,
            Action<ImmutablePvPBattleOpponentListModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            PvPBattleFriendAPI api = new PvPBattleFriendAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentListModel opponents)
                {
                    if (mIsDestroy)
                    {
                        return;
                    }

                    if (success != null)
                    {
                        success(opponents);
                    }
                },
                delegate (AppAPI sender, APIError apiError)
                {
                    if (mIsDestroy)
                    {
                        return;
                    }

                    if (failure != null)
                    {
                        failure(apiError);
                    }
                }
            );
            // Like SearchUserUqId, this is one request whose reply is dropped only after Destroy.
            api.Send();
        }

        // 近くの対戦者を検索
        public void SearchNear(
            ImmutableSessionModel session,
            string ticket,
            int delay,
            Action<ImmutablePvPBattleOpponentListModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            // The ticket is stored before the coroutine starts, so LeaveTicket can release it
            // while the first delay is still running.
            Ticket = ticket;
            // Captured for the handler below. A retry calls this method again, and its Cancel
            // raises mSearchId before a fresh id is captured.
            int searchId = mSearchId;
            // Resolves to the private coroutine overload of SearchNear, which gets the device
            // location before it sends the request.
            mSearchTask.StartCoroutine(SearchNear(session, Ticket, delay, delegate (ImmutablePvPBattleOpponentListModel opponents, APIError apiError)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // A location failure ends the search at once and is never retried, unlike the
                // other errors here.
                if (apiError != null && apiError.Status == APIStatus.LOCATION_INVALID)
                {
                    failure(apiError);
                    return;
                }

                if (CanRetry)
                {
                    // An error reply arrives with null opponents, so any error other than a
                    // location failure lands here and is polled again while the helper is alive.
                    // Only a non-empty list reaches success.
                    if (opponents == null || opponents.Count == 0)
                    {
                        // An empty list carries the server's ticket for the next poll; with null
                        // opponents, the method's own ticket argument is reused. Example: the
                        // first call sends ticket "A", the server returns an empty list with
                        // ticket "B", and the next poll sends "B".
                        string ticket1 = opponents == null ? ticket : opponents.Ticket;
                        // Calls the public overload again with the 4000 ms delay; its Cancel stops
                        // this coroutine and it starts a new one.
                        SearchNear(session, ticket1, RETRY_INTERVAL, success, failure);
                        return;
                    }
                }

                if (apiError != null)
                {
                    failure(apiError);
                }
                else
                {
                    success(opponents);
                }
            }));
        }

        // クラス戦
        public void SearchClassMatch(
            ImmutableSessionModel session,
            string ticket,
            int deckNo,
            string season,
            string date,
            int delay,
            Action<ImmutablePvPBattleOpponentModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            Ticket = ticket;
            int searchId = mSearchId;
            // The coroutine returns the opponent, an error and the ticket from the server reply;
            // newTicket is null when an error came back.
            mSearchTask.StartCoroutine(RetrieveClassMatch(session, Ticket, deckNo, season, date, delay, delegate (ImmutablePvPBattleOpponentModel opponent, APIError apiError, string newTicket)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // Repeats only on a reply with no error and no opponent, using the server's new
                // ticket and the 3000 ms class-match delay; errors go straight to failure.
                if (CanRetryClassMatch(apiError) && opponent == null)
                {
                    SearchClassMatch(session, newTicket, deckNo, season, date, RETRY_CLASS_MATCH_INTERVAL, success, failure);
                    return;
                }

                if (apiError != null)
                {
                    failure(apiError);
                }
                else
                {
                    success(opponent);
                }
            }));
        }

        // 通常対戦
        public void SearchQuick(ImmutableSessionModel session, string ticket, int delay, ICardDeck deck, Action<ImmutablePvPBattleOpponentModel> success, Action<APIError> failure)
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            Ticket = ticket;
            int searchId = mSearchId;
            // Same pattern as the class match, but with the 4000 ms delay and the deck object
            // passed through on every poll.
            mSearchTask.StartCoroutine(RetrieveQuickBattle(session, Ticket, delay, deck, delegate (ImmutablePvPBattleOpponentModel opponent, APIError error, string newTicket)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // Only a reply with no error and no opponent counts as still waiting; an error is
                // passed to failure.
                if (error == null && CanRetry && opponent == null)
                {
                    SearchQuick(session, newTicket, RETRY_INTERVAL, deck, success, failure);
                    return;
                }

                if (error != null)
                {
                    failure(error);
                }
                else
                {
                    success(opponent);
                }
            }));
        }

        // コロシアム対戦
        public void SearchColosseum(
            ImmutableSessionModel session,
            string colosseumId,
            string ticket,
            int deckNo,
            int delay,
            Action<ImmutablePvPBattleOpponentModel> successCallback,
            Action<APIError> failureCallback
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            Ticket = ticket;
            int searchId = mSearchId;
            mSearchTask.StartCoroutine(RetrieveColosseum(session, colosseumId, Ticket, deckNo, delay, delegate (ImmutablePvPBattleOpponentModel opponent, APIError apiError, string newTicket)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // Retries keep the colosseum id and deck number unchanged; only the ticket moves
                // on to the one from the last reply.
                if (CanRetryColosseum(apiError) && opponent == null)
                {
                    SearchColosseum(session, colosseumId, newTicket, deckNo, RETRY_INTERVAL, successCallback, failureCallback);
                    return;
                }

                if (apiError != null)
                {
                    failureCallback(apiError);
                }
                else
                {
                    successCallback(opponent);
                }
            }));
        }

        // カップ戦
        public void SearchCup(
            ImmutableSessionModel session,
            string cupId,
            string ticket,
            int deckNo,
            int delay,
            Action<ImmutablePvPBattleOpponentModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            Ticket = ticket;
            int searchId = mSearchId;
            mSearchTask.StartCoroutine(RetrieveCup(session, cupId, Ticket, deckNo, delay, delegate (ImmutablePvPBattleOpponentModel opponent, APIError error, string newTicket)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // A cup search retries only on an empty, error-free reply, with the cup id and
                // deck number unchanged.
                if (CanRetryCup(error) && opponent == null)
                {
                    SearchCup(session, cupId, newTicket, deckNo, RETRY_INTERVAL, success, failure);
                    return;
                }

                if (error != null)
                {
                    failure(error);
                }
                else
                {
                    success(opponent);
                }
            }));
        }

        // BWマッチ
        public void SearchBWMatch(
            ImmutableSessionModel session,
            string bwMatchId,
            string ticket,
            int deckNo,
            int delay,
            Action<ImmutablePvPBattleOpponentModel> success,
            Action<APIError> failure
        )
        {
            if (mIsDestroy)
            {
                return;
            }

            Cancel();

            Ticket = ticket;
            int searchId = mSearchId;
            mSearchTask.StartCoroutine(RetrieveBWMatch(session, bwMatchId, Ticket, deckNo, delay, delegate (ImmutablePvPBattleOpponentModel opponent, APIError error, string newTicket)
            {
                if (mIsDestroy || searchId != mSearchId)
                {
                    return;
                }

                // A BW match retries on the same rule as the cup search, keeping bwMatchId and
                // deckNo.
                if (CanRetryBWMatch(error) && opponent == null)
                {
                    SearchBWMatch(session, bwMatchId, newTicket, deckNo, RETRY_INTERVAL, success, failure);
                    return;
                }

                if (error != null)
                {
                    failure(error);
                }
                else
                {
                    success(opponent);
                }
            }));
        }


        /// <summary>
        /// All four CanRetry checks give the same result: true only when no error came back and
        /// Destroy has not been called.
        /// </summary>
        private bool CanRetryBWMatch(APIError apiError)
        {
            return apiError == null && CanRetry;
        }

        private bool CanRetryCup(APIError apiError)
        {
            return apiError == null && CanRetry;
        }

        private bool CanRetryColosseum(APIError apiError)
        {
            return apiError == null && CanRetry;
        }

        private bool CanRetryClassMatch(APIError apiError)
        {
            return apiError == null && CanRetry;
        }

        /// <summary>
        /// Only the destroy flag decides this; a cancelled search is stopped through mSearchId
        /// instead.
        /// </summary>
        private bool CanRetry
        {
            get { return !mIsDestroy; }
        }

        private IEnumerator SearchNear(
            ImmutableSessionModel session,
            string ticket,
            int interval,
            Action<ImmutablePvPBattleOpponentListModel, APIError> callback
        )
        {
            // Set by whichever callback fires first: API success, API error or location failure.
            bool isDone = false;
            // The delay runs before anything is sent, so even the first poll waits the caller's
            // delay.
            yield return Wait(interval);

            PvPBattleNearSearchAPI api = new PvPBattleNearSearchAPI(session);
            api.RegisterCallback(delegate (AppAPI sender, ImmutablePvPBattleOpponentListModel opponents) { isDone = true; callback(opponents, null); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError); });

            LocationHelper location = new LocationHelper();
            // Started on the shared task so that Cancel stops the location lookup too; the request
            // is sent with the ticket and coordinates only if the location is found.
            mSearchTask.StartCoroutine(location.RetrieveLocation(
                delegate (float latitude, float longitude) { api.Send(ticket, latitude, longitude); },
                delegate (string errorMessage)
                {
                    isDone = true;
                    // The near-search API object is given as sender; the public SearchNear
                    // recognises this error by its LOCATION_INVALID status.
                    APIError apiError = new APIError(APIStatus.LOCATION_INVALID, errorMessage, api);
                    callback(null, apiError);
                }));

            // Keeps the coroutine alive one frame at a time, so it finishes only after a reply or
            // error has been forwarded.
            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveClassMatch(
            ImmutableSessionModel session,
            string ticket,
            int deckNo,
            string season,
            string date,
            int interval,
            Action<ImmutablePvPBattleOpponentModel, APIError, string> callback
        )
        {
            bool isDone = false;
            yield return Wait(interval);

            PvPBattleClassMatchAPI api = new PvPBattleClassMatchAPI(session);
            // On success the opponent and the new ticket are forwarded; on error the opponent and
            // ticket are null.
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent, string newTicket) { isDone = true; callback(opponent, null, newTicket); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError, null); });

            // Deck number, season and date are sent unchanged on every poll; only the ticket
            // changes between polls.
            api.Send(ticket, deckNo, season, date);

            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveQuickBattle(ImmutableSessionModel session, string ticket, int interval, ICardDeck deck, Action<ImmutablePvPBattleOpponentModel, APIError, string> callback)
        {
            bool isDone = false;
            yield return Wait(interval);

            PvPBattleQuickSearchAPI api = new PvPBattleQuickSearchAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent, string newTicket) { isDone = true; callback(opponent, null, newTicket); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError, null); });
            // The same deck object goes with every poll of one quick search.
            api.Send(ticket, deck);

            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveColosseum(
            ImmutableSessionModel session,
            string colosssumId,
            string ticket,
            int deckNo,
            int interval,
            Action<ImmutablePvPBattleOpponentModel, APIError, string> callback
        )
        {
            bool isDone = false;
            yield return Wait(interval);

            PvPBattleColosseumAPI api = new PvPBattleColosseumAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent, string newTicket) { isDone = true; callback(opponent, null, newTicket); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError, null); });
            // The colosseum id is sent first, then the ticket and deck number.
            api.Send(colosssumId, ticket, deckNo);

            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveCup(
            ImmutableSessionModel session,
            string cupId,
            string ticket,
            int deckNo,
            int interval,
            Action<ImmutablePvPBattleOpponentModel, APIError, string> callback
        )
        {
            bool isDone = false;
            yield return Wait(interval);

            PvPBattleCupAPI api = new PvPBattleCupAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent, string newTicket) { isDone = true; callback(opponent, null, newTicket); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError, null); });
            // The cup request takes the cup id, the ticket and the deck number in that order.
            api.Send(cupId, ticket, deckNo);

            while (!isDone)
            {
                yield return null;
            }
        }

        private IEnumerator RetrieveBWMatch(
            ImmutableSessionModel session,
            string bwMatch,
            string ticket,
            int deckNo,
            int interval,
            Action<ImmutablePvPBattleOpponentModel, APIError, string> callback
        )
        {
            bool isDone = false;
            yield return Wait(interval);

            PvPBattleBWMatchAPI api = new PvPBattleBWMatchAPI(session);
            api.RegisterCallback(
                delegate (AppAPI sender, ImmutablePvPBattleOpponentModel opponent, string newTicket) { isDone = true; callback(opponent, null, newTicket); },
                delegate (AppAPI sender, APIError apiError) { isDone = true; callback(null, apiError, null); });
            // The BW match request takes its id, the ticket and the deck number in that order.
            api.Send(bwMatch, ticket, deckNo);

            while (!isDone)
            {
                yield return null;
            }
        }

        private WaitForSeconds Wait(int milliSec)
        {
            // Divides by 1000f so that fractions survive: 3000 gives 3.0 seconds and 1500 gives
            // 1.5 seconds.
            return new WaitForSeconds(milliSec / 1000f);
        }
    }
}
