/*
 * Layer that also tracks the first ParticleSystem found under each added child. After every scroll
 * repositioning, it re-simulates each tracked system for 0.01 s and plays it, so the effects keep
 * running at their shifted positions.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BraleZo.ReversiD.AreaMap
{
    public class AreaMapParticleLayer : AreaMapLayer
    {
        List<ParticleSystem> m_Particles = new List<ParticleSystem>();

        public override void AddChild(Transform child, Vector2 resourcePos)
        {
            base.AddChild(child, resourcePos);

            // Only the first ParticleSystem under the child is tracked; children without one add
            // nothing.
            var particle = child.GetComponentInChildren<ParticleSystem>();
            if (particle != null)
            {
                m_Particles.Add(particle);
            }
        }

        protected override void UpdateChildPositions()
        {
            base.UpdateChildPositions();

            ResetParticles();
        }

        public void ResetParticles()
        {
            foreach (var particle in m_Particles)
            {
                    particle.Simulate(0.01f);
                    particle.Play();
            }
        }
    }
}
