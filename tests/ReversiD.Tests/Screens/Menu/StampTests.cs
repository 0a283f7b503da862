using System.Linq;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Controllers.CardBox;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Views;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using Xunit;

namespace ReversiD.Tests.Screens.Menu
{
    // The stamps, which the card box tab's stamp button opens: the sets of stamps a player sends in battle.
    public class StampTests
    {
        // The set shows the server's stamp in its first place; changing that place to another stamp saves
        // the sets with it.
        [Fact]
        public void TheStampSetShowsTheServersStampsAndChangesOne()
        {
            using (var menu = new MenuRun(TabContent.CARD_BOX))
            {
                menu.Tabs.Tap("stamp_btn");
                menu.Tabs.Until(() => menu.Tabs.Current is StampTopViewController && menu.Tabs.Shown<StampThumbnail>().Any(), "the stamps");
                Assert.Equal("/api/stamp/list", menu.Tabs.Start.Run.Server.Requests.Last(r => r.Path.StartsWith("/api")).Path);
                // A place with a stamp shows its second frame, an empty place its first.
                Assert.Equal(2, ((MovieClip)menu.Tabs.Art("btn_0")).currentFrame);
                Assert.Equal(1, ((MovieClip)menu.Tabs.Art("btn_1")).currentFrame);

                menu.Tabs.Tap("btn_0");
                menu.Tabs.Until(() => menu.Tabs.Current is StampChangeSoloViewController && menu.Tabs.Shown<StampBoxThumbnail>().Count(t => t.Index >= 0) >= 2, "the stamps to choose from");
                menu.Tabs.Tap(menu.Tabs.Shown<StampBoxThumbnail>().First(t => t.Index == 1).getChildAt(0));
                menu.Tabs.Tap("ok_btn");

                var sets = menu.Tabs.Sent("/api/stamp/save")["stamp_set"];
                Assert.Equal(1, sets[0]["set_no"].AsInt);
                Assert.Equal("1002", (string)sets[0]["stamp_id"][0]);
                Assert.Equal("", (string)sets[0]["stamp_id"][1]);
                menu.Tabs.Until(() => menu.Tabs.Current is StampTopViewController, "the stamps again");
            }
        }
    }
}
