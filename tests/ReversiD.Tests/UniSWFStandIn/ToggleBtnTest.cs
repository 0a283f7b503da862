using BraleZo.ReversiD.Battles.Views;
using pumpkin.display;
using ReversiD.Tests.Screens.Start;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.UniSWFStandIn
{
    // The battle menu's ON/OFF button, built on the stage from blank art, toggled by taps (the press
    // toggles it; each tap ends with its release).
    public class ToggleBtnTest
    {
        [Fact]
        public void ATapOnTheArtTogglesTheButton()
        {
            FrameLoop.Reset();
            var stage = new GameObject("2D Camera").AddComponent<MovieClipOverlayCameraBehaviour>().stage;
            var menu = new MovieClip("swf/battle/battleUI.swf:battleMenu");
            var button = new ToggleBtn(menu.getChildByName<MovieClip>("btn0"));
            button.Initialize();
            stage.addChild(button);
            var art = button.getChildAt<MovieClip>(0);

            StartRun.Tap(art);
            Assert.True(button.Value);
            Assert.Equal(2, art.currentFrame);

            StartRun.Tap(art);
            Assert.False(button.Value);

            button.Reset();
            StartRun.Tap(art);
            Assert.False(button.Value);
        }
    }
}
