using UnityEngine;
using Xunit;

namespace ReversiD.Tests.UnityStandIn
{
    // Move (002_BraleZo/src/Move.cs) flies a particle effect from begin to end: Awake places it, Start
    // hides it, a coroutine waits Delay seconds, shows it and eases it over Duration seconds.
    public class MoveTests
    {
        [Fact]
        public void MoveWaitsItsDelayThenEasesFromBeginToEnd()
        {
            FrameLoop.Reset();
            var prefab = new GameObject("Fx", typeof(ParticleSystem), typeof(MeshRenderer));
            prefab.SetActive(false);
            var proto = prefab.AddComponent<Move>();
            proto.begin = new Vector3(1f, 2f, 3f);
            proto.end = new Vector3(11f, -8f, 3f);
            proto.Delay = 0.5f;
            proto.Duration = 1f;

            var fx = (GameObject)UnityEngine.Object.Instantiate(prefab);
            fx.SetActive(true);
            var renderer = fx.GetComponent<Renderer>();
            var particle = fx.GetComponent<ParticleSystem>();
            Assert.Equal(new Vector3(1f, 2f, 3f), fx.transform.localPosition);

            FrameLoop.Run(25);
            Assert.False(renderer.enabled);
            Assert.False(particle.isPlaying);
            Assert.Equal(new Vector3(1f, 2f, 3f), fx.transform.localPosition);

            Assert.True(FrameLoop.Run(() => renderer.enabled, 20));
            Assert.True(particle.isPlaying);
            Assert.InRange(Time.time, 0.5f, 0.55f);

            FrameLoop.Run(30);
            var halfway = fx.transform.localPosition;
            Assert.InRange(halfway.x, 4f, 8f);
            Assert.InRange(halfway.y, -5f, -1f);

            // The last step lands within the ease's tail of the end (Move stops once Duration has passed).
            FrameLoop.Run(40);
            Assert.True(Vector3.Distance(new Vector3(11f, -8f, 3f), fx.transform.localPosition) < 0.01f);
            Assert.Equal(Vector3.zero, proto.transform.localPosition);
        }
    }
}
