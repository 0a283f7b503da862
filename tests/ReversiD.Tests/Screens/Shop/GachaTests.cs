using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Gacha;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using ReversiD.Tests.Screens.Tabs;
using Xunit;

namespace ReversiD.Tests.Screens.Shop
{
    // The gacha tab: its top screen lists the server's gachas, a plate's button draws (behind the
    // confirmation), and its bingo banner shows the gacha's bingo sheet.
    public class GachaTests
    {
        // A single draw of the premium gacha costs its price in star pieces: the draw screen sends it and
        // takes the server's result (the star pieces left). The machine that shows it then runs in the
        // GachaMachine scene, which is not here (its scene and 3D art are not in the project).
        [Fact]
        public void APremiumPlatesButtonDrawsAfterTheConfirmation()
        {
            using (var tabs = new TabsRun(TabContent.GACHA, "Shop"))
            {
                Assert.Contains(tabs.Texts(), t => t.StartsWith("開催期間"));
                tabs.Tap("exec_1_btn");
                Assert.Contains(tabs.Texts(), t => t.StartsWith("星のかけら5個"));
                tabs.Press(tabs.Art("AlertButton_DARK_BROWN_2"));
                tabs.Until(() => tabs.Current is PremiumViewController && UserManager.Instance.User.VC == 20, "the draw");
                var sent = tabs.Sent("/api/gacha/vc");
                Assert.Equal(new[] { "p0101", "1", "5" }, new[] { (string)sent["gacha_id"], (string)sent["times"], (string)sent["vc_count"] });
            }
        }

        // The bingo banner asks for the gacha's bingo sheet and shows it: the rewards of the cells not
        // yet got, and the bingo's own reward.
        [Fact]
        public void TheBingoBannerShowsTheServersBingoSheet()
        {
            using (var tabs = new TabsRun(TabContent.GACHA, "Shop"))
            {
                tabs.Tap(tabs.Shown<SlideBanner>().Last());
                Assert.Equal("p0101", (string)tabs.Sent("/api/gacha/bingostatus")["gacha_id"]);
                tabs.Until(() => tabs.Shown<GachaBingoView>().Any(), "the bingo sheet");
                var rewards = tabs.Shown<RewardThumbnail>().Select(r => r.Reward).ToList();
                Assert.Equal(new long[] { 200, 300, 400, 600, 700, 800, 900 }, rewards.Take(7).Select(r => r.Gold));
                Assert.Equal(50, rewards.Last().VC);
            }
        }
    }
}
