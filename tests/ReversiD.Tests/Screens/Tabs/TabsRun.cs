using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Main.Controllers;
using BraleZo.ReversiD.Main.Models;
using BraleZo.ReversiD.Main.Helpers;
using pumpkin.display;
using pumpkin.text;
using ReversiD.Tests.Screens.Start;
using UnityEngine;

namespace ReversiD.Tests.Screens.Tabs
{
    // The main tabs as the game reaches them: the start behind its security check (StartRun, on the start's
    // replies with the tabs' own, Data/Screens/Tabs, and the screens' folders given, laid over them) through the login to the Main scene,
    // whose MainTabBarController opens at the tab given (ApplicationSettings.StartedTabContent). The test
    // then works the screens as a player does: it taps their art and reads what they show.
    public sealed class TabsRun : IDisposable
    {
        public readonly StartRun Start;
        private readonly List<string> mErrors = new List<string>();

        public TabsRun(TabContent tab, params string[] screens)
        {
            Application.logMessageReceived += OnLog;
            Start = new StartRun("Start");
            ProcessObjects.ReviveUIButtons();
            // The card detail's view is kept for the process too; an earlier run's engine reset could end
            // it while it loaded its character (which left it half destroyed): the next run starts without it.
            typeof(CardDetailViewController).GetField("mDetailView_mc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            ProcessObjects.ReviveTweenEngine();
            // So are the card lists' sort and filter settings, which a new process starts without.
            ((System.Collections.IDictionary)typeof(CardSortInfoFactory).GetField("mTable", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // So are the flags that a web page or a modal (the missions, the gift box, the favourites) is up, which
            // an earlier run's engine reset left set: the battle tab's home would take no tap with one up. And the
            // events of alerts, web pages and the PvP ready screens keep only the empty handler they start with,
            // without an earlier run's screens (a web page or the home left up), which threw on this run's alerts.
            typeof(WebViewController).GetProperty("Existed").SetValue(null, false);
            foreach (var modal in new[] { typeof(MissionModalNavigationController), typeof(GiftBoxModalNavigationController), typeof(FavoriteModalNavigationController) })
            {
                modal.GetProperty("Presented").SetValue(null, false);
            }
            foreach (var owner in new[] { typeof(BraleZo.ReversiD.Alerts.AbstractAlert), typeof(WebViewController), typeof(BraleZo.ReversiD.Main.Controllers.PvPBattle.PvPReadyNavigationController) })
            {
                foreach (var field in owner.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                {
                    if (field.GetValue(null) is Delegate handlers)
                    {
                        field.SetValue(null, handlers.GetInvocationList()[0]);
                    }
                }
            }
            foreach (var overlay in new[] { "Tabs" }.Concat(screens.Where(s => s != null)))
            {
                Start.Run.Lay(Path.Combine(AppContext.BaseDirectory, "Data", "Screens", overlay));
            }
            // Read only when the Main scene builds its tabs.
            ApplicationSettings.StartedTabContent = tab;
            Start.RunToTheMainScene();
            Until(() => Current != null && TabBar.SelectedTabContent == tab, "the tab");
            Settle();
            mErrors.Clear();
        }

        // The exceptions and errors the game logged since the tab opened.
        public List<string> Errors
        {
            get { return mErrors; }
        }

        public MainTabBarController TabBar
        {
            get { return Start.TabBar; }
        }

        // The screen on top of the selected tab's navigation.
        public AppViewController Current
        {
            get {
                var navigation = TabBar == null ? null : (AppNavigationController)typeof(MainTabBarController)
                    .GetField("mActiveNavigationController", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TabBar);
                return navigation == null ? null : navigation.CurrentViewController;
            }
        }

        // What the Main scene's stages show, in drawing order.
        public IEnumerable<DisplayObject> Shown()
        {
            return new[] { CameraHelper.Back2DStage, CameraHelper.Front2DStage, CameraHelper.Foreground2DStage }.SelectMany(BattleScreens.BattleSceneRun.Tree);
        }

        public List<T> Shown<T>() where T : DisplayObject
        {
            return Shown().OfType<T>().ToList();
        }

        // The art of that name drawn on top.
        public DisplayObject Art(string name)
        {
            var art = Shown().LastOrDefault(o => o.name == name);
            if (art == null)
            {
                throw new Exception("no " + name + " shown on " + Current);
            }
            return art;
        }

        // A tap: the press on the art, then a touch that ends and its release; then the frames until the screen settles.
        public void Tap(string name)
        {
            Tap(Art(name));
        }

        public void Tap(DisplayObject art)
        {
            Press(art);
            Settle();
        }

        // A tap (StartRun.Tap), without waiting for the screen to settle. While the stage is locked, its lock
        // takes the touch and the tap does nothing.
        public static void Press(DisplayObject art)
        {
            if (!Locked)
            {
                StartRun.Tap(art);
            }
        }

        // A tap on a uGUI button (the battle tab home's), as the event system sends a player's: a click, unless
        // the stage is locked or the raycaster of the button's canvas is off; then the frames until the screen settles.
        public void Tap(UnityEngine.UI.Button button)
        {
            var canvas = button.transform;
            while (canvas != null && canvas.GetComponents<UnityEngine.UI.GraphicRaycaster>().Length == 0)
            {
                canvas = canvas.parent;
            }
            if (!Locked && canvas != null && canvas.GetComponents<UnityEngine.UI.GraphicRaycaster>()[0].enabled)
            {
                UnityEngine.EventSystems.ExecuteEvents.Execute<UnityEngine.EventSystems.IPointerClickHandler>(button.gameObject,
                    new UnityEngine.EventSystems.PointerEventData(null), (handler, e) => handler.OnPointerClick((UnityEngine.EventSystems.PointerEventData)e));
            }
            Settle();
        }

        // Whether the Main scene's stage lock (ApplicationUtils.LockStage's overlay over the screen) is up.
        public static bool Locked
        {
            get { return BraleZo.ReversiD.Utils.ApplicationUtils.LockedStage(CameraHelper.Front2DStage); }
        }

        // The texts shown.
        public List<string> Texts()
        {
            return Shown<TextField>().Select(t => t.text).ToList();
        }

        // A tap on the card's thumbnail.
        public void TapCard(string name)
        {
            Tap(Card(name));
        }

        // The card's thumbnail art (the card box's, where a screen shows the card twice).
        public DisplayObject Card(string name)
        {
            var thumbs = Shown<BraleZo.ReversiD.Main.Views.CardThumbnail>().Where(t => t.Card != null && t.Card.Name_JP == name).ToList();
            return (thumbs.LastOrDefault(InCardBox) ?? thumbs.Last()).getChildAt(0);
        }

        static bool InCardBox(DisplayObject shown)
        {
            for (var parent = shown.parent; parent != null; parent = parent.parent)
            {
                if (parent is BraleZo.ReversiD.Main.Views.CardBoxView)
                {
                    return true;
                }
            }
            return false;
        }

        // The data the game sent in its last request to the path.
        public SimpleJSON.JSONNode Sent(string path)
        {
            var request = Start.Run.Server.Requests.Last(r => r.Path == path);
            return SimpleJSON.JSON.Parse(request.Data)["data"];
        }

        // A tap on the menu's row at that index.
        public void TapCell(int index)
        {
            Tap(Shown<BraleZo.ReversiD.Main.Views.SelectMenuCell>().First(c => c.Index == index).getChildAt(0));
        }

        // Scrolls the list on top down, a screen at a time, until the art of that name shows.
        public void ScrollTo(string name)
        {
            var table = Shown<BraleZo.ReversiD.Views.TableView>().Last();
            while (!Shown().Any(o => o.name == name) && table.ScrollY > -table.ContentSize.y)
            {
                table.ScrollY -= table.MaskRect.height;
                FrameLoop.Run(2);
            }
        }

        // A tap on the alert's button of that label.
        public void TapAlert(string label)
        {
            Tap(Shown<BraleZo.ReversiD.Alerts.AlertButton>().Last(b => b.LabelName == label));
        }

        // Frames until the screens stop moving and the stage is no longer locked.
        public void Settle()
        {
            FrameLoop.Run(30);
            Until(() => !Locked, "the unlocked stage");
        }

        // Runs frames until done holds; else fails with the requests the stand-in received.
        public void Until(Func<bool> done, string what)
        {
            if (!Start.Run.RunUntil(done) || Start.Failure != null)
            {
                throw new Exception(what + " did not come (" + Start.Failure + ") on " + Current + ": "
                    + string.Join(" ", Start.Run.Server.Requests.Select(r => r.Path).Where(p => p.StartsWith("/api"))) + "\n" + string.Join("\n", mErrors) + "\n" + (MainScene.Instance == null ? "" : string.Join(" ", Shown().Select(o => o.GetType().Name + ":" + o.name))));
            }
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                mErrors.Add(condition + "\n" + stackTrace);
            }
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Start.Dispose();
        }
    }
}
