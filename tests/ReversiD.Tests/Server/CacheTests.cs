using BraleZo.ReversiD.Caches;
using BraleZo.ReversiD.Models;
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
    }
}
