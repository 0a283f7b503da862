using System.Linq;
using BraleZo.ReversiD.Main.Controllers.Battle;
using BraleZo.ReversiD.Main.Views;
using Xunit;

namespace ReversiD.Tests.Screens.BattleTab
{
    // Solo play (vs CPU): its top lists the events of the stand-in's vscpu reply and leads to the quests;
    // an area's stage list leads to the deck select, the last screen before the battle scene.
    public class VsCpuTests
    {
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
                run.Tabs.Until(() => run.Current is SelectBattleDeckViewController, "the deck select");
                Assert.Equal("/api/deck/list", run.LastRequest);
                Assert.Contains("デッキ01", run.Tabs.Texts());
            }
        }

        [Fact]
        public void TheQuestButtonListsTheServersQuestAreasAndTheirStages()
        {
            using (var run = new BattleTabRun("VSCPUButton"))
            {
                run.Tabs.Tap("quest_btn");
                run.Tabs.Until(() => run.Current is QuestListViewController && run.Tabs.Shown<BattleAreaCell>().Count == 1, "the quests");
                Assert.Equal("/api/battle/quest", run.LastRequest);

                TapArea(run);
                Assert.IsType<SelectBattleStageViewController>(run.Current);
                Assert.Contains("Meadow Path", run.Tabs.Texts());

                run.Tabs.Tap("QuestStageCell");
                run.Tabs.Until(() => run.Current is SelectBattleDeckViewController, "the deck select");
                Assert.Contains("デッキ01", run.Tabs.Texts());
            }
        }
    }
}
