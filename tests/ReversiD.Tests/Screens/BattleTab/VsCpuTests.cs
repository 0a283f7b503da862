/*
 * Drives the battle tab's solo-play screens by tapping through a BattleTabRun, then checking the
 * current view controller, the texts shown and the last request path. One test goes from the top's
 * event list through an area's stage list to the deck select. The other opens the quest list,
 * picks a deck while its page is still sliding in, picks a helper, and waits until the battle asks
 * for its enemy deck. Steps that wait on a server reply poll with Until, so each tap must follow
 * the wait before it.
 */
using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Views;
using ReversiD.Tests.BattleScreens;
using ReversiD.Tests.Screens.Tabs;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // Solo play (vs CPU): its top lists the events of the stand-in's vscpu reply and leads to the quests;
    // an area's stage list leads to the deck select, then the helpers and the battle scene.
    public class VsCpuTests
    {
        /// <summary>
        /// Taps the first child of the one BattleAreaCell shown; Single throws when none or several
        /// are shown, so callers must first be on a page listing exactly one area.
        /// </summary>
        static void TapArea(BattleTabRun run)
        {
            run.Tabs.Tap(run.Tabs.Shown<BattleAreaCell>().Single().getChildAt(0));
        }

        [Fact]
        public void TheTopListsTheServersEventsAndAnEventsStageLeadsToTheDeckSelect()
        {
            using (var run = new BattleTabRun("VSCPUButton"))
            {
                Assert.IsType<VsCpuTopViewController>(run.Current);
                Assert.Contains("開催期間:2027/01/15 07:59:59まで", run.Tabs.Texts());

                TapArea(run);
                Assert.IsType<SelectBattleStageViewController>(run.Current);
                Assert.Contains("First Gate", run.Tabs.Texts());

                run.Tabs.Tap("EventStageCell_Ver_2");
                // The deck select shows only after the deck list reply, so the test polls with
                // Until instead of asserting right after the tap; the text names the wait if it
                // runs out.
                run.Tabs.Until(() => run.Current is SelectBattleDeckViewController, "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
                Assert.Contains("デッキ01", run.Tabs.Texts());
            }
        }

        [Fact]
        public void TheQuestButtonListsTheServersQuestAreasAndADeckChosenAtOnceLeadsThroughTheHelpersToTheBattle()
        {
            using (var run = new BattleTabRun("VSCPUButton", "Decks"))
            {
                run.Tabs.Tap("quest_btn");
                run.Tabs.Until(() => run.Current is QuestListViewController && run.Tabs.Shown<BattleAreaCell>().Count == 1, "the quests");
                Assert.Equal("/api/battle/quest", run.LastRequest);

                TapArea(run);
                Assert.IsType<SelectBattleStageViewController>(run.Current);
                Assert.Contains("Meadow Path", run.Tabs.Texts());

                // The deck is chosen as soon as its page shows, within the page's slide.
                TabsRun.Press(run.Tabs.Art("QuestStageCell"));
                // Besides the page and its DeckSelectButton, this waits for TabsRun.Locked to turn
                // false, so the tap below comes when the run no longer reports a lock.
                run.Tabs.Until(() => run.Current is SelectBattleDeckViewController && run.Tabs.Shown().Any(o => o.name == "DeckSelectButton") && !TabsRun.Locked, "the deck select");
                Assert.Contains("デッキ01", run.Tabs.Texts());
                run.Tabs.Tap("DeckSelectButton");

                run.Tabs.Until(() => run.Current is SelectHelperViewController && run.Tabs.Shown<HelperCell>().Count == 1, "the helpers");
                // BattleSceneRun.Tree walks the helper cell's display tree, and the first object
                // named btn_mc in it is pressed.
                TabsRun.Press(BattleSceneRun.Tree(run.Tabs.Shown<HelperCell>().Single()).First(o => o.name == "btn_mc"));
                // The battle's start is seen only in the server's request log, by a call to the
                // enemy deck path; the check after it needs no logged error mentioning Exception.
                run.Tabs.Until(() => run.Tabs.Start.Run.Server.Requests.Any(r => r.Path == "/api/battle/enemydeck"), "the battle's enemy deck");
                Assert.DoesNotContain(run.Tabs.Errors, e => e.Contains("Exception"));
            }
        }
    }
}
