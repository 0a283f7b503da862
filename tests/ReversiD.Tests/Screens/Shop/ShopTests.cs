using System;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Main.Controllers.Shop;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Shop
{
    // The shop tab: its top screen's buttons lead to the coin shops, which list the server's goods; a
    // good's exchange, confirmed, sends it and takes the coins left from the server's reply. The shop's
    // screens are laid out for a portrait screen (the stand-in's default is landscape, where their lists
    // have no height).
    public class ShopTests : IDisposable
    {
        public ShopTests()
        {
            Screen.SetResolution(640, 1136, true);
        }

        public void Dispose()
        {
            Screen.SetResolution(1136, 640, true);
        }

        // The shop tab, then the shop that the top screen's button in that coin's plate opens.
        static TabsRun OpenShop(string coin, string button)
        {
            var tabs = new TabsRun(TabContent.SHOP, "Shop");
            tabs.Tap(((DisplayObjectContainer)tabs.Art(coin)).getChildByName(button));
            ShowRows(tabs);
            return tabs;
        }

        // The lists' rows take their height from their art, which is blank here: the tables are given the
        // rows' height as the art gives it, and show the rows through their own delegates. (A list whose
        // height comes from a blank footer's scale, infinite here, is given a screen's height.)
        internal static void ShowRows(TabsRun tabs)
        {
            foreach (var table in tabs.Shown<TableView>())
            {
                if (float.IsNaN(table.MaskRect.height))
                {
                    typeof(ScrollView).GetProperty("MaskRect").SetValue(table, new Rect(0, 0, table.MaskRect.width, 800f));
                    table.ContentSize = table.ContentSize;
                    table.ScrollY = float.MaxValue;
                }
                var rect = table.DelegateCellRect;
                table.DelegateCellRect = i => new Rect(rect(i).x, i * 200f, 400f, 200f);
                table.ReloadVisibleCells();
            }
            tabs.Settle();
        }

        // A row's exchange button, then the confirmation's positive button.
        static void Exchange(TabsRun tabs)
        {
            tabs.Tap("purchase_btn");
            tabs.Tap("AlertButton_DARK_BROWN_2");
        }

        static string Goods(SimpleJSON.JSONNode sent)
        {
            return sent["goods_id"] + " x" + sent["buy_count"];
        }

        [Fact]
        public void TheCardShopListsTheServersCardsAndExchangesOneForReverseCoins()
        {
            using (var tabs = OpenShop("reverseCoin_mc", "card_btn"))
            {
                Assert.IsType<ReverseCoinShopCardViewController>(tabs.Current);
                Assert.Equal(new[] { "Elin" }, tabs.Shown<CardThumbnail>().Select(t => t.Card.Name_JP));
                Exchange(tabs);
                Assert.Equal("11 x1", Goods(tabs.Sent("/api/reversecoinshop/buycard")["card"][0]));
                Assert.Equal(600L, UserManager.Instance.User.ReverseCoin);
                Assert.Contains("Elinを1体、300逆転コインで交換しました。", tabs.Texts());
            }
        }

        [Fact]
        public void TheEvolutionItemShopListsTheServersItemsAndExchangesOne()
        {
            using (var tabs = OpenShop("reverseCoin_mc", "evoItem_btn"))
            {
                Assert.IsType<ShopEvoItemViewController>(tabs.Current);
                Assert.Contains("Ember Stone", tabs.Texts());
                Exchange(tabs);
                Assert.Equal("21 x1", Goods(tabs.Sent("/api/reversecoinshop/buyevoitem")["evoitem"][0]));
                Assert.Equal(850L, UserManager.Instance.User.ReverseCoin);
                Assert.Contains("Ember Stoneを1個、合計50逆転コインで交換しました。", tabs.Texts());
            }
        }

        // A count typed on the device's number pad, past what an int holds, is more than the coins pay for:
        // the shop says so and sends nothing.
        [Fact]
        public void AnEvolutionItemCountPastAnIntIsRefusedForTheCoins()
        {
            using (var tabs = OpenShop("reverseCoin_mc", "evoItem_btn"))
            {
                tabs.Tap("purchase_btn");
                var field = tabs.Shown<InputNumberView>().Single();
                tabs.Tap(field);
                var keyboard = (TouchScreenKeyboard)typeof(InputTextView).GetField("mKeyboard", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(field);
                keyboard.text = "9999999999";
                keyboard.active = false;
                tabs.Settle();
                tabs.Tap("AlertButton_DARK_BROWN_2");
                Assert.Contains(tabs.Texts(), t => t.StartsWith("逆転コインが足りないので交換できません。"));
                Assert.DoesNotContain(tabs.Start.Run.Server.Requests, r => r.Path == "/api/reversecoinshop/buyevoitem");
                Assert.Equal(900L, UserManager.Instance.User.ReverseCoin);
                Assert.Empty(tabs.Errors);
            }
        }

        // The reverse coin shop's events: an event area's ticket.
        [Fact]
        public void TheReverseCoinEventShopListsTheServersEventsAndExchangesOne()
        {
            using (var tabs = OpenShop("reverseCoin_mc", "event_btn"))
            {
                Assert.IsType<ShopPurchasableEventViewController>(tabs.Current);
                Exchange(tabs);
                Assert.Equal("41", (string)tabs.Sent("/api/reversecoinshop/buyevent")["event_goods_id"]);
                Assert.Equal(700L, UserManager.Instance.User.ReverseCoin);
                Assert.Contains(tabs.Texts(), t => t.StartsWith("Moon Gate") && t.EndsWith("200逆転コインで交換しました。"));
            }
        }

        [Fact]
        public void TheBattleCoinShopListsTheServersCardsAndExchangesOneForBattleCoins()
        {
            using (var tabs = OpenShop("battleCoin_mc", "card_btn"))
            {
                Assert.IsType<BattleCoinShopCardViewController>(tabs.Current);
                Assert.Equal(new[] { "Fenn" }, tabs.Shown<CardThumbnail>().Select(t => t.Card.Name_JP));
                Exchange(tabs);
                Assert.Equal("31 x1", Goods(tabs.Sent("/api/battlecoinshop/buycard")["card"][0]));
                Assert.Equal(300L, UserManager.Instance.User.BattleCoin);
                Assert.Contains("Fennを1体、100バトルコインで交換しました。", tabs.Texts());
            }
        }
    }
}
