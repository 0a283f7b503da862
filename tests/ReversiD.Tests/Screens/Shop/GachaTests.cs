using System;
using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Gacha;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Main.Views.Gacha;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;
using BraleZo.ReversiD.Views;
using ReversiD.Tests.Screens.Tabs;
using Xunit;

namespace ReversiD.Tests.Screens.Shop
{
    // The gacha tab: its top screen lists the server's gachas, a plate's button draws (behind the
    // confirmation) and the gacha machine shows the card drawn, and its bingo banner shows the gacha's
    // bingo sheet.
    public class GachaTests
    {
        // A single draw of the premium gacha costs its price in star pieces: the draw screen sends it and
        // takes the server's result (the star pieces left). The gacha machine (the GachaMachine scene, its
        // art blank) then waits for its lever, plays its cuts with the card drawn, and hands on to the card's
        // rarity and detail; closed, the draw goes back to the gacha top.
        [Fact]
        public void APremiumPlatesButtonDrawsAfterTheConfirmation()
        {
            using (var tabs = new TabsRun(TabContent.GACHA, "Shop"))
            {
                Assert.Contains(tabs.Texts(), t => t.StartsWith("開催期間"));
                tabs.Tap("exec_1_btn");
                Assert.Contains(tabs.Texts(), t => t.StartsWith("星のかけら5個"));
                TabsRun.Press(tabs.Art("AlertButton_DARK_BROWN_2"));
                tabs.Until(() => tabs.Current is PremiumViewController && UserManager.Instance.User.VC == 20, "the draw");
                var sent = tabs.Sent("/api/gacha/vc");
                Assert.Equal(new[] { "p0101", "1", "5" }, new[] { (string)sent["gacha_id"], (string)sent["times"], (string)sent["vc_count"] });
                // The machine's arrows ask for its lever to be pulled (TouchScript's pan on it).
                var arrow = new Func<GachaMachineArrow>(() => UnityEngine.Object.FindObjectOfType<GachaMachineArrow>());
                tabs.Until(() => arrow() != null && arrow().GetComponent<MeshRenderer>().enabled, "the lever's attention");
                var lever = arrow().GetComponentInParent<SimplePanGesture>();
                lever.SetState(Gesture.GestureState.Began);
                lever.LocalDeltaPosition = new Vector3(0f, -1f, 0f);
                lever.SetState(Gesture.GestureState.Changed);
                FrameLoop.Run(2);
                lever.SetState(Gesture.GestureState.Ended);
                tabs.Until(() => tabs.Shown<CharacterRarityView>().Any(), "the drawn card's rarity");
                // The machine showed the card drawn as the piece of its rarity, on its conveyor.
                var machine = UnityEngine.SceneManagement.SceneManager.GetSceneByName("GachaMachine").GetRootGameObjects()[0];
                Assert.Equal(new[] { "othello_s(Clone)" }, machine.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith("othello") && t.gameObject.activeSelf).Select(t => t.name));
                tabs.Until(() => tabs.Texts().Contains("Dion"), "the drawn card's detail");
                Assert.Equal("u4", (string)tabs.Sent("/api/cardbox/detail")["card_uqid"]);
                // Closed once its character has loaded (its indicator on, then off).
                tabs.Until(() => tabs.Shown<ActivityIndicator>().Any(a => a.visible), "the character's loading");
                tabs.Until(() => tabs.Shown<ActivityIndicator>().All(a => !a.visible), "the character");
                tabs.Tap(((pumpkin.display.DisplayObjectContainer)tabs.Art("CardDetailView")).getChildAt(0));
                tabs.Until(() => tabs.Current is GachaTopViewController, "the gacha top");
            }
        }

        // The bingo banner asks for the gacha's bingo sheet and shows it: the rewards of the cells not
        // yet got, and the bingo's own reward; its close button closes it.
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
                // It appears and its got cells blink on the timings of its settings asset; then its close
                // button, switched on, closes it.
                tabs.Until(() => tabs.Shown().Any(o => o.name == "BtnClose" && o.visible), "the close button");
                tabs.Tap("BtnClose");
                Assert.Empty(tabs.Shown<GachaBingoView>());
                Assert.Empty(tabs.Errors);
            }
        }
    }
}
