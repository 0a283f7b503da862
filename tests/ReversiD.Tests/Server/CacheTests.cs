using System.IO;
using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Main;
using BraleZo.ReversiD.Models;
using BraleZo.ReversiD.Services;
using UnityEngine;
using Xunit;

namespace ReversiD.Tests.Server
{
    // An API cache keeps the reply in APICacheTable: the next Retrieve within its interval is answered
    // from the table without a request, and Clear makes the next one ask the server again.
    public class CacheTests
    {
        [Fact]
        public void ACachedReplyIsReadBackUntilTheCacheIsCleared()
        {
            using (var run = new GameServerRun("Cache"))
            {
                new CardBoxBonusAPICache().Clear();

                MutableCardBoxBonusModel first = null;
                new CardBoxBonusAPICache().Retrieve(bonus => first = bonus, error => { });
                Assert.True(run.RunUntil(() => first != null));

                MutableCardBoxBonusModel second = null;
                new CardBoxBonusAPICache().Retrieve(bonus => second = bonus, error => { });
                Assert.Same(first, second);
                Assert.Single(run.Server.Requests);

                var cache = new CardBoxBonusAPICache();
                cache.Clear();
                MutableCardBoxBonusModel third = null;
                cache.Retrieve(bonus => third = bonus, error => { });
                Assert.True(run.RunUntil(() => third != null));
                Assert.NotSame(first, third);
                Assert.Equal(2, run.Server.Requests.Count);
            }
        }

        // ImageStore keeps the images it loaded until the view caches are reset; a second store (the first
        // scene loaded again) destroys itself at once and leaves the first one clearing them.
        [Fact]
        public void LoadedImagesAreClearedAfterASecondImageStoreDestroyedItself()
        {
            using (var run = new GameServerRun("Cache"))
            {
                new GameObject("Services").AddComponent<ImageStore>();
                var second = new GameObject("Services").AddComponent<ImageStore>();
                Assert.True(run.RunUntil(() => second == null));

                File.WriteAllBytes(Path.Combine(run.Replies, "banner.png"), new byte[] { 1, 2, 3 });
                string url = run.Server.Url + "/banner.png";
                Material loaded = null;
                ImageStore.Instance.ImageStoreEvent += (sender, args) => loaded = args.Mat;
                ImageStore.Instance.GetImage(url);
                Assert.True(run.RunUntil(() => loaded != null));
                Assert.Same(loaded, ImageStore.Instance.GetImage(url));

                MainCaches.ResetViewCache();
                Assert.Null(ImageStore.Instance.GetImage(url));
            }
        }
    }
}
