using System;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Main.Models;

namespace BraleZo.ReversiD.Main.Helpers
{
    /// <summary>
    /// デッキ倉庫への保存とデッキ倉庫からの読み込み (デッキ編成画面から)
    /// </summary>
    public class StockDeckDelegate
    {
        /// <summary>
        /// Saves the deck to the stock after the player confirms it with a comment. When every
        /// stocked deck is a favourite nothing can make room, and the stock list is offered
        /// instead; when the stock is full, the oldest deck that is no favourite is replaced
        /// after a confirmation. listCallback opens the stock deck list; it runs once the saved
        /// alert is closed.
        /// </summary>
        public void ShowDeckSaveAlert(DeckValidator deckValidator, CardDeckModel deck, Action listCallback)
        {
            StockDeckStatusModel status = deckValidator.StockDeckStatus;

            if (status != null && status.IsFullFavoriteStockDeck)
            {
                AlertsFactory.CreateStockDeckAllFavorite(CameraHelper.AlertLayer, (alert, index) =>
                {
                    if (alert.IsSelectPositive && listCallback != null)
                    {
                        listCallback();
                    }
                });
                return;
            }

            // 100 is the stock's size, as StockDeckStatusModel counts it.
            if (status != null && status.StockCount == 100)
            {
                AlertsFactory.CreateStockDeckMax(CameraHelper.AlertLayer, status.OldestDeckName, (alert, index) =>
                {
                    if (alert.IsSelectPositive)
                    {
                        ShowCommentAlert(deckValidator, deck, listCallback);
                    }
                });
                return;
            }

            ShowCommentAlert(deckValidator, deck, listCallback);
        }

        /// <summary>
        /// Overwrites the deck with the stocked one. The callback gets the loaded deck, already put
        /// into the validator's deck list, or null when the load failed.
        /// </summary>
        public void LoadStockDeck(DeckValidator deckValidator, CardDeckModel sourceCardDeck, IStockDeck sourceStockDeck, Action<CardDeckModel> callback)
        {
            var api = new StockDeckLoadAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, loadedCardDeck) =>
            {
                MainScene.Instance.Unlock();
                deckValidator.ChangeCardDeck(loadedCardDeck);
                callback(loadedCardDeck);
            }, (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, (alert, index) =>
                {
                    callback(null);
                }, "閉じる");
            });
            MainScene.Instance.Lock(true);
            api.Send(deckValidator.CardBox, sourceCardDeck, sourceStockDeck);
        }

        private void ShowCommentAlert(DeckValidator deckValidator, CardDeckModel deck, Action listCallback)
        {
            InputStockDeckCommentAlert commentAlert = null;
            commentAlert = AlertsFactory.CreateInputStockDeckComment(CameraHelper.AlertLayer, deck.DeckName, (alert, index) =>
            {
                if (alert.IsSelectPositive)
                {
                    SaveDeck(deckValidator, deck, commentAlert.Comment, commentAlert.CheckedFavorite, listCallback);
                }
            });
        }

        private void SaveDeck(DeckValidator deckValidator, CardDeckModel deck, string comment, bool favorite, Action listCallback)
        {
            var api = new StockDeckSaveAPI(UserManager.Instance.Session);
            api.RegisterCallback((sender, deckId, status) =>
            {
                MainScene.Instance.Unlock();
                deckValidator.StockDeckStatus = status;
                AlertsFactory.CreateStockDeckSaved(CameraHelper.AlertLayer, (alert, index) =>
                {
                    if (listCallback != null)
                    {
                        listCallback();
                    }
                });
            }, (sender, apiError) =>
            {
                MainScene.Instance.Unlock();
                AlertsFactory.CreateAPIError(CameraHelper.AlertLayer, apiError, null, "閉じる");
            });
            MainScene.Instance.Lock(true);
            api.Send(deck.Type, deck.No, deck.DeckName, comment, favorite);
        }
    }
}
