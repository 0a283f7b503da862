/*
 * Decorates an existing container with a glowing NewHighlight and three rising star particles.
 * Every child is added to the container passed in, not to this object, so Destroy removes them
 * from that container. The container's size is read once at construction and sets both the
 * highlight size and the area where particles spawn. Each particle loops by restarting its own
 * tweens until RemoveParticles stops them.
 */
using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Views;
using pumpkin.display;
using pumpkin.tweener;
using UnityEngine;

namespace BraleZo.ReversiD.Main.Views
{
    public class HighlightParticle : AppDisplayObjectContainer
    {
        private const int NUM_OF_PARTICLES = 3;

        private Rect mRect;
        private MovieClip[] mParticles;
        private DisplayObjectContainer mContainer_mc;
        private NewHighlight mHighlight_mc;

        public HighlightParticle(DisplayObjectContainer container_mc)
        {
            mContainer_mc = container_mc;
            // Later changes to the container's size are not followed.
            mRect = new Rect(0, 0, container_mc.width, container_mc.height);
            AddChildren();
        }

        public override void Destroy()
        {
            RemoveHighlight();
            RemoveParticles();
            mContainer_mc = null;
            base.Destroy();
        }

        private void AddChildren()
        {
            AddAsset(null);
            AddParticles();
            AddHighlight();
        }

        private void AddHighlight()
        {
            mHighlight_mc = new NewHighlight();
            mHighlight_mc.width = mRect.width;
            mHighlight_mc.height = mRect.height;
            // Particles are added before the highlight, which is then inserted at index 1.
            mContainer_mc.addChildAt(mHighlight_mc, 1);
            mHighlight_mc.x = mRect.width * 0.5f;
            mHighlight_mc.y = mRect.height * 0.5f;
            mHighlight_mc.blendMode = BlendMode.ADD;
        }

        private void AddParticles()
        {
            mParticles = new MovieClip[NUM_OF_PARTICLES];
            for (int i = 0; i < NUM_OF_PARTICLES; i++)
            {
                MovieClip mc = LinkageSWF.CreateMovieClip(LinkageSWF.COMMON_PARTICLES, "Star_1");
                mParticles[i] = mc;
                mContainer_mc.addChildAt(mc, 10);
                ShinyParticleAnimation(mc);
            }
        }

        private void ShinyParticleAnimation(MovieClip particle_mc)
        {
            // Each cycle starts at scale 0 at a random point in the middle band. E.g. a 200 by 100
            // container gives x in 20..180 and y in 30..60. The particle drifts up 40, grows to a
            // random scale between 0.1 and 0.4, shrinks back to 0, and then restarts at a new
            // point.
            Scale(particle_mc, 0);
            particle_mc.x = Random.Range(mRect.width * 0.1f, mRect.width * 0.9f);
            particle_mc.y = Random.Range(mRect.height * 0.3f, mRect.height * 0.6f);
            MoveTo(particle_mc, particle_mc.x, particle_mc.y - 40, 1.6f, 0f, false, "easeInSine");
            ScaleTo(particle_mc, Random.Range(0.1f, 0.4f), Random.Range(0.1f, 0.5f), 0f, false, "easeInQuint")
                .OnComplete(delegate ()
                {
                    ScaleTo(particle_mc, 0, 0.4f, 0f, false, "easeInQuint").OnComplete(() =>
                    {
                        ShinyParticleAnimation(particle_mc);
                    });
                });
        }

        private void RemoveHighlight()
        {
            if (mHighlight_mc != null)
            {
                mHighlight_mc.Destroy();
                mContainer_mc.removeChild(mHighlight_mc);
                mHighlight_mc = null;
            }
        }

        private void RemoveParticles()
        {
            if (mParticles == null)
            {
                return;
            }
            for (int j = mParticles.Length, i = 0; i < j; i++)
            {
                // Stops the self-restarting tweens before the clip is removed.
                RemoveTweens(mParticles[i]);
                mContainer_mc.removeChild(mParticles[i]);
            }
            mParticles = null;
        }
    }
}
