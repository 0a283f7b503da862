using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using ReversiD.Tests.Screens.Start;
using Xunit;

namespace ReversiD.Tests.Server
{
    // The SWF art's asset bundles, as the start sets them up (StartRun, up to the login screen): the version
    // list (the platform bundle's manifest, Data/Server/Bundles/Android/Android) comes from the asset server,
    // the bundles it names are downloaded at its versions into the asset bundle cache, and a clip is made
    // from one (a blank one: the bundle files hold no art).
    public class AssetBundleTests
    {
        [Fact]
        public void BundlesOfTheVersionListAreDownloadedIntoTheCacheAndGiveClips()
        {
            using (var start = new StartRun(Path.Combine(AppContext.BaseDirectory, "Data", "Server", "Bundles")))
            {
                var run = start.Run;
                RunToTheLoginScreen(start);
                Assert.Equal(new[] { "swf/main/deck_1_13_0", "swf/main/menu" }, AssetBundleManager.GetAllAssetBundleNames().OrderBy(n => n));

                run.RunRoutine(Wait(LinkageSWF.LoadSwfs(LinkageSWF.DECK, LinkageSWF.MENU)));
                Assert.Contains(run.Server.Requests, r => r.Path == "/Android/swf/main/deck_1_13_0");
                Assert.True(AssetBundleCacheManager.IsVersionCached("swf/main/deck_1_13_0", "5d3e0c1a9b2f4e6d8c7b6a5948372615"));
                Assert.True(AssetBundleCacheManager.IsVersionCached("swf/main/menu", "0f1e2d3c4b5a69788796a5b4c3d2e1f0"));
                Assert.NotNull(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));

                // Loaded again at the same version, the bundle comes from the cache, not the server.
                LinkageSWF.ForceUnloadSwfs(LinkageSWF.DECK);
                Assert.Null(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));
                int sent = run.Server.Requests.Count;
                run.RunRoutine(Wait(LinkageSWF.LoadSwf(LinkageSWF.DECK)));
                Assert.Equal(sent, run.Server.Requests.Count);
                Assert.NotNull(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));
            }
        }

        // The player clears the unused cache, the bundles come in, and the player clears it again: each time a file
        // that no bundle names goes, and the cache index, as the second clearing leaves it on the device, holds the
        // versions downloaded between the two.
        [Fact]
        public void ClearingTheUnusedCacheKeepsTheVersionsDownloadedSinceTheLastClearingInTheIndex()
        {
            using (var start = new StartRun(Path.Combine(AppContext.BaseDirectory, "Data", "Server", "Bundles")))
            {
                var run = start.Run;
                RunToTheLoginScreen(start);

                var unused = Path.Combine(AssetBundleCacheManager.CacheFileBasePath, "unused.dat");
                File.WriteAllText(unused, "");
                run.RunRoutine(AssetBundleCacheManager.CleanUnusedCache(progress => { }));
                run.RunRoutine(Wait(LinkageSWF.LoadSwfs(LinkageSWF.DECK, LinkageSWF.MENU)));
                File.WriteAllText(unused, "");
                run.RunRoutine(AssetBundleCacheManager.CleanUnusedCache(progress => { }));
                Assert.False(File.Exists(unused));
                var index = File.ReadAllText(Path.Combine(AssetBundleCacheManager.CacheFileBasePath, "..", "versions"));
                Assert.Contains("5d3e0c1a9b2f4e6d8c7b6a5948372615", index);
            }
        }

        // The start as a player meets it, with no SWF loaded, to the login screen (behind the security check).
        private static void RunToTheLoginScreen(StartRun start)
        {
            LinkageSWF.ForceUnloadSwfs(LinkageSWF.DECK, LinkageSWF.MENU);
            Assert.True(start.RunToTheSecurityCheck());
            start.StartBehindTheCheck();
            var login = typeof(BraleZo.ReversiD.ApplicationMain).GetField("mLoginViewController", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(start.Run.RunUntil(() => start.Failure != null || login.GetValue(BraleZo.ReversiD.ApplicationMain.Instance) != null), start.Describe());
            Assert.Null(start.Failure);
        }

        private static System.Collections.IEnumerator Wait(UnityEngine.CustomYieldInstruction operation)
        {
            yield return operation;
        }
    }
}
