using BraleZo.ReversiD;
using BraleZo.ReversiD.Alerts;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Prefs;
using ReversiD.Tests.Screens.Start;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Screens.Dev
{
    // The developer start screen (Dev/SelectAppMode), the first scene of a development build: its choices
    // set the application's settings, and its login button leads on to the start (ApplicationMain).
    public class SelectAppModeTests
    {
        [Fact]
        public void TheDeveloperStartScreenSetsTheServerAndModeAndLeadsOnToTheStart()
        {
            using (var start = new StartRun("Start", ApplicationScene.SelectAppMode.ToString()))
            {
                ApplicationSettings.ServerType = ServerType.QA5;
                UserPrefs.DebugUserId = "496628";
                FrameLoop.Run(3);
                Assert.Equal(ServerType.QA1, ApplicationSettings.ServerType);
                Assert.Equal(AssetServerType.LOCAL, ApplicationSettings.AssetServerType);
                Assert.True(ApplicationMain.Instance == null);

                // The local asset server switched off, then on again.
                GUI.Press("OFF");
                FrameLoop.Run(1);
                Assert.Equal(AssetServerType.MAIN, ApplicationSettings.AssetServerType);
                GUI.Press("ON");
                FrameLoop.Run(1);
                Assert.Equal(AssetServerType.LOCAL, ApplicationSettings.AssetServerType);

                // No UUID saved on this device: the login button creates a new account.
                GUI.Press("API連携 (通常) > 新規作成");
                Assert.True(start.RunToTheSecurityCheck(), start.Describe());
                Assert.Equal(AppMode.PRODUCT, ApplicationSettings.AppMode);
                Assert.Equal("api", ApplicationSettings.ApiSubDomain);
                Assert.Equal(string.Empty, UserPrefs.DebugUserId);
                Assert.True(Alert.IsActive);
            }
        }

        // The log switch (a toggle) and the FPS switch (the second OFF/ON pair, after the local asset server's).
        [Fact]
        public void TheDeveloperStartScreensLogAndFpsSwitchesTurnTheirSettingsOnAndOff()
        {
            using (var start = new StartRun("Start", ApplicationScene.SelectAppMode.ToString()))
            {
                FrameLoop.Run(3);
                Assert.False(DebugLogSupresser.LogEnabled);
                Assert.False(ApplicationSettings.FPSViewEnabled);
                GUI.Press("");
                FrameLoop.Run(1);
                GUI.Press("ON", 1);
                FrameLoop.Run(1);
                Assert.True(DebugLogSupresser.LogEnabled);
                Assert.True(ApplicationSettings.FPSViewEnabled);
                Assert.Equal(AssetServerType.LOCAL, ApplicationSettings.AssetServerType);

                GUI.Press("");
                FrameLoop.Run(1);
                GUI.Press("OFF", 1);
                FrameLoop.Run(1);
                Assert.False(DebugLogSupresser.LogEnabled);
                Assert.False(ApplicationSettings.FPSViewEnabled);
                Assert.Equal(AssetServerType.LOCAL, ApplicationSettings.AssetServerType);
            }
        }
    }
}
