// Stands in for Unity's ParticleSystem: the engine can't be had here. No particle is simulated or
// drawn; the system keeps its settings, and its modules (structs, as in Unity) write through to it.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }

    public sealed class ParticleSystem : Component
    {
        private bool mPlaying;
        private float mTime;
        private float mPlayedAt;
        internal bool mEmissionEnabled = true;
        internal float mEmissionRate = 10f;
        internal bool mShapeEnabled = true;
        internal ParticleSystemShapeType mShapeType = ParticleSystemShapeType.Cone;
        internal Vector3 mShapeBox = Vector3.one;
        internal bool mSheetEnabled;
        internal MinMaxCurve mFrameOverTime;

        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startDelay { get; set; }
        public float startRotation { get; set; }
        public Color startColor { get; set; } = Color.white;
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public int maxParticles { get; set; } = 1000;

        public float emissionRate
        {
            get { return mEmissionRate; }
            set { mEmissionRate = value; }
        }

        public bool isPlaying
        {
            get { return mPlaying; }
        }

        // The playback position runs with the game's time while playing: it wraps at the duration
        // when looping, and stops there when not.
        public float time
        {
            get
            {
                if (!mPlaying)
                {
                    return mTime;
                }
                float t = mTime + (Time.time - mPlayedAt);
                return loop ? (duration > 0f ? t % duration : 0f) : Math.Min(t, duration);
            }
            set { mTime = value; mPlayedAt = Time.time; }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public TextureSheetAnimationModule textureSheetAnimation
        {
            get { return new TextureSheetAnimationModule(this); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        private ParticleSystem[] WithChildren(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play(bool withChildren = true)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                if (!ps.mPlaying)
                {
                    ps.mPlayedAt = Time.time;
                }
                ps.mPlaying = true;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps.mPlaying = false;
                ps.mTime = 0f;
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps.mTime = ps.time;
                ps.mPlaying = false;
            }
        }

        /// <summary>
        /// Does nothing, since no particles ever exist here. Unity removes all live particles.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
        }

        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            foreach (var ps in WithChildren(withChildren))
            {
                ps.mTime = restart ? t : ps.mTime + t;
                ps.mPlaying = false;
            }
        }

        /// <summary>
        /// withChildren is ignored, and the answer is only whether this system is playing. Unity
        /// answers true while the system, or with withChildren any child, still emits or has live
        /// particles, so there it can stay true for a while after Stop.
        /// </summary>
        public bool IsAlive(bool withChildren = true)
        {
            return mPlaying;
        }

        /// <summary>
        /// Emits nothing, whereas Unity adds count particles at once. So GetParticles always
        /// returns 0 here, and SetParticles is ignored.
        /// </summary>
        public void Emit(int count)
        {
        }

        public int GetParticles(Particle[] particles)
        {
            return 0;
        }

        public void SetParticles(Particle[] particles, int size)
        {
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public float rotation { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant;
                constantMin = 0f;
                constantMax = constant;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.mEmissionEnabled; }
                set { m_System.mEmissionEnabled = value; }
            }

        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_System;

            internal ShapeModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.mShapeEnabled; }
                set { m_System.mShapeEnabled = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return m_System.mShapeType; }
                set { m_System.mShapeType = value; }
            }

            public Vector3 box
            {
                get { return m_System.mShapeBox; }
                set { m_System.mShapeBox = value; }
            }
        }

        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem m_System;

            internal TextureSheetAnimationModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled
            {
                get { return m_System.mSheetEnabled; }
                set { m_System.mSheetEnabled = value; }
            }

            public MinMaxCurve frameOverTime
            {
                get { return m_System.mFrameOverTime; }
                set { m_System.mFrameOverTime = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.duration; }
                set { m_System.duration = value; }
            }

            public bool loop
            {
                get { return m_System.loop; }
                set { m_System.loop = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return m_System.startLifetime; }
                // Only the constant is kept, so a curve or two-constant mode set here is lost and
                // reads back as a plain constant. Unity keeps the whole MinMaxCurve.
                set { m_System.startLifetime = value.constant; }
            }

            public MinMaxCurve startSize
            {
                get { return m_System.startSize; }
                set { m_System.startSize = value.constant; }
            }

            public MinMaxCurve startDelay
            {
                get { return m_System.startDelay; }
                set { m_System.startDelay = value.constant; }
            }

            public bool playOnAwake
            {
                get { return m_System.playOnAwake; }
                set { m_System.playOnAwake = value; }
            }

            public int maxParticles
            {
                get { return m_System.maxParticles; }
                set { m_System.maxParticles = value; }
            }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize { get; set; } = 0.5f;
    }
}
