using System.Collections;
using System.IO;
using System.Linq;
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Cache;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // The SWF art's asset bundles, as the start sets them up (ApplicationMain.SetupEmbedAssetBundles and
    // SetupAssetBundles): the version list (the platform bundle's manifest) comes from the asset server,
    // the bundles it names are downloaded at its versions into the asset bundle cache, and a clip is made
    // from one (a blank one: the bundle files of Data/Server/Bundles hold no art).
    public class AssetBundleTests
    {
        [Fact]
        public void BundlesOfTheVersionListAreDownloadedIntoTheCacheAndGiveClips()
        {
            using (var run = new GameServerRun("Bundles"))
            {
                ApplicationSettings.AssetServerType = AssetServerType.LOCAL;
                try
                {
                    new GameObject("AssetManagers").AddComponent<AssetOperationManager>();
                    bool registered = false;
                    var api = new GetStaticDataAPI();
                    api.RegisterCallback((sender, data) => { StaticData.Instance.RegisterStaticData(data); registered = true; }, (sender, error) => { });
                    api.Send();
                    Assert.True(run.RunUntil(() => registered));

                    Assert.True(Run(run, AssetBundleManager.InitializeForEmbedAssets()));
                    CacheErrorType cacheError = CacheErrorType.NORMAL;
                    Assert.True(Run(run, AssetBundleCacheManager.Initialize(result => cacheError = result)));
                    Assert.Equal(CacheErrorType.NONE, cacheError);
                    // The cache is set up once a process, as in the game; an earlier run's folders are gone.
                    Directory.CreateDirectory(AssetBundleCacheManager.CacheFileBasePath);
                    Directory.CreateDirectory(AssetBundleCacheManager.TempFileBasePath);
                    Assert.Equal(CacheErrorType.NONE, AssetBundleCacheManager.CleanCache());
                    LinkageSWF.ForceUnloadSwfs(LinkageSWF.DECK, LinkageSWF.MENU);

                    AssetBundleManager.SetAssetBundleBaseDownloadingURL(StaticData.Instance.AssetBundlePath);
                    var manifest = AssetBundleManager.Initialize(null);
                    Assert.True(Run(run, Wait(manifest)));
                    Assert.Null(manifest.error);
                    Assert.Equal(new[] { "swf/main/deck_1_13_0", "swf/main/menu" }, AssetBundleManager.GetAllAssetBundleNames().OrderBy(n => n));

                    Assert.True(Run(run, Wait(LinkageSWF.LoadSwfs(LinkageSWF.DECK, LinkageSWF.MENU))));
                    Assert.Contains(run.Server.Requests, r => r.Path == "/Android/swf/main/deck_1_13_0");
                    Assert.True(AssetBundleCacheManager.IsVersionCached("swf/main/deck_1_13_0", "5d3e0c1a9b2f4e6d8c7b6a5948372615"));
                    Assert.True(AssetBundleCacheManager.IsVersionCached("swf/main/menu", "0f1e2d3c4b5a69788796a5b4c3d2e1f0"));
                    Assert.NotNull(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));

                    // Loaded again at the same version, the bundle comes from the cache, not the server.
                    LinkageSWF.ForceUnloadSwfs(LinkageSWF.DECK);
                    Assert.Null(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));
                    int sent = run.Server.Requests.Count;
                    Assert.True(Run(run, Wait(LinkageSWF.LoadSwf(LinkageSWF.DECK))));
                    Assert.Equal(sent, run.Server.Requests.Count);
                    Assert.NotNull(LinkageSWF.CreateMovieClip(LinkageSWF.DECK, "DeckView"));
                }
                finally
                {
                    ApplicationSettings.AssetServerType = AssetServerType.MAIN;
                }
            }
        }

        private static IEnumerator Wait(CustomYieldInstruction operation)
        {
            yield return operation;
        }

        // Runs a coroutine of the game on the engine's frames until it ends.
        private static bool Run(GameServerRun run, IEnumerator routine)
        {
            bool done = false;
            UnityUtils.StartCoroutine(BraleZo.ReversiD.Utils.Routine2.Serial(routine, BraleZo.ReversiD.Utils.Routine2.Func(() => done = true)));
            return run.RunUntil(() => done);
        }
    }
}
