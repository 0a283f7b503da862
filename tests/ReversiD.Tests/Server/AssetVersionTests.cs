/*
 * Points the game at the local asset server, registers the static data, then initializes the asset
 * versions and checks what they give for several bundles, including a SWF the version file lacks.
 * The game board bundle is then fetched through Run, and its bytes, its request path and Unity's
 * cache at version 3 are checked. The server type is put back in finally, even when an assertion
 * throws.
 */
using System.Collections;
using BraleZo.ReversiD.AssetBundles;
using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // The asset versions (AssetsVersions) come from the card list of the static data and from the version
    // file on the asset server; a bundle is then downloaded from the asset server at its version into
    // Unity's cache and kept in the registry.
    public class AssetVersionTests
    {
        [Fact]
        public void VersionsFromTheServerDecideWhichBundleIsDownloadedAndCached()
        {
            using (var run = new GameServerRun("Assets"))
            {
                ApplicationSettings.AssetServerType = AssetServerType.LOCAL;
                try
                {
                    bool registered = false;
                    var api = new GetStaticDataAPI();
                    // The error callback does nothing, so a failed request shows only as RunUntil
                    // returning false below.
                    api.RegisterCallback((sender, data) => { StaticData.Instance.RegisterStaticData(data); registered = true; }, (sender, error) => { });
                    api.Send();
                    Assert.True(run.RunUntil(() => registered));

                    var versions = AssetsVersions.Instance;
                    // Initialize must follow the registration, as the versions are read from the
                    // registered card list.
                    Assert.True(Run(run, versions.Initialize()));
                    Assert.True(versions.IsReady);
                    Assert.Equal(4, versions.PIECE_BUNDLE("g101").Version);
                    Assert.Equal(7, versions.CHARA_BUNDLE("g101").Version);
                    Assert.Equal(9, versions.GetAssetVersion(AssetType.SWF, "main@deck.swf").Version);
                    // A name missing from the version file gives a version without a value rather
                    // than a throw.
                    Assert.False(versions.GetAssetVersion(AssetType.SWF, "main@gone.swf").HasValue);
                    Assert.Equal(5, versions.TITAN_AREA_BUNDLE("1").Version);
                    Assert.Equal(8, versions.TITAN_CHARA_BUNDLE("t01").Version);

                    var board = versions.BundleInfo_GameBoard;
                    Assert.Equal(3, board.Version);
                    AssetBundle bundle = null;
                    Assert.True(Run(run, AssetBundleUtils.GetGameBoardBundle(b => bundle = b)));
                    Assert.NotNull(bundle);
                    Assert.Equal("UnityFS board bundle for the tests", System.Text.Encoding.ASCII.GetString(bundle.bytes));
                    Assert.Contains(run.Server.Requests, r => r.Path == "/board/editor/board_editor.unity3d");
                    // Unity's cache is keyed by URL and version, so both must match the version
                    // list's 3.
                    Assert.True(Caching.IsVersionCached(AssetBundleLoader.GetBudleURLByFileName(board.Bundle, false, 3), 3));
                }
                finally
                {
                    ApplicationSettings.AssetServerType = AssetServerType.MAIN;
                }
            }
        }

        // Runs a coroutine of the game on the engine's frames until it ends.
        private static bool Run(GameServerRun run, IEnumerator routine)
        {
            bool done = false;
            // Serial runs the routine and then the Func, so done turns true only once the routine
            // has ended.
            UnityUtils.StartCoroutine(BraleZo.ReversiD.Utils.Routine2.Serial(routine, BraleZo.ReversiD.Utils.Routine2.Func(() => done = true)));
            return run.RunUntil(() => done);
        }
    }
}
