using BraleZo.ReversiD.Common;
using BraleZo.ReversiD.Models;
using Xunit;

namespace ReversiD.Tests.Server
{
    // The static data (GetStaticDataAPI) is registered in StaticData, which derives the asset version
    // list's address and the matching timeouts from it.
    public class StaticDataTests
    {
        [Fact]
        public void StaticDataFromTheServerGivesTheAssetVersionAddress()
        {
            using (var run = new GameServerRun("StaticData"))
            {
                bool registered = false;
                var api = new GetStaticDataAPI();
                api.RegisterCallback((sender, data) => { StaticData.Instance.RegisterStaticData(data); registered = true; }, (sender, error) => { });
                api.Send();

                Assert.True(run.RunUntil(() => registered));
                var staticData = StaticData.Instance;
                Assert.Equal("https://assets.example/assets.json?12", staticData.AssetBundleVersionURL);
                Assert.Equal("https://assets.example/data/", staticData.AssetBundlePath);
                Assert.Equal("qa1-api", staticData.ApiSubDomain);
                Assert.Equal(30, staticData.ClassMatchingTimeoutSeconds);
                // No quick match timeout: it falls back to the class match one.
                Assert.Equal(30, staticData.QuickBattleMatchingTimeoutSeconds);

                // The local asset server, which the setting points at the stand-in, serves both.
                ApplicationSettings.AssetServerType = AssetServerType.LOCAL;
                try
                {
                    staticData.RegisterStaticData(api.Data);
                    Assert.Equal(run.Server.Url + "/assets/assets.json", staticData.AssetBundleVersionURL);
                    Assert.Equal(run.Server.Url + "/", staticData.AssetBundlePath);
                }
                finally
                {
                    ApplicationSettings.AssetServerType = AssetServerType.MAIN;
                }
            }
        }
    }
}
