using System;
using System.Linq;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using ReversiD.Tests.Screens.Tabs;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Shop
{
    // Star pieces (VC) bought from the store: the shop's header button opens the purchase screen, which
    // lists the store's products; the store stand-in takes no payment, so a product's purchase is refused
    // and nothing is granted or sent to the game server. (The store has a product up only for this test.)
    public class PurchaseTests : IDisposable
    {
        public PurchaseTests()
        {
            Screen.SetResolution(640, 1136, true);
            SakashoPayment.Products = "[{\"id\":7001,\"name\":\"Star pieces x10\",\"price\":\"120\",\"label\":10}]";
        }

        public void Dispose()
        {
            SakashoPayment.Products = "[]";
            Screen.SetResolution(1136, 640, true);
        }

        [Fact]
        public void AStarPiecePurchaseIsRefusedUnpaidAndNothingIsGranted()
        {
            using (var tabs = new TabsRun(TabContent.SHOP, "Shop"))
            {
                tabs.Tap("purchase_btn");
                ShopTests.ShowRows(tabs);
                Assert.Equal(new[] { "Star pieces x10" }, tabs.Shown<StarPieceCell>().Select(c => c.Product.Name));
                Assert.Contains("/api/purchase/limit", tabs.Start.Run.Server.Requests.Select(r => r.Path));

                tabs.Tap("purchase_btn");
                Assert.Contains(tabs.Texts(), t => t.StartsWith("購入に失敗しました。"));
                Assert.DoesNotContain("/api/purchase/sync", tabs.Start.Run.Server.Requests.Select(r => r.Path));
                Assert.Equal(25, UserManager.Instance.User.VC);
            }
        }
    }
}
