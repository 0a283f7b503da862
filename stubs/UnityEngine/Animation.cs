// Stands in for Unity's animation (AnimationCurve, Animator, Animation): the engine can't be had here.
// A curve is evaluated for real (Hermite between keys, held at the ends, as Unity does); animators and animations keep
// their parameters and states and move nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        // Fields, so that a curve in a data asset (JsonUtility) reads its keys.
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys.AddRange(keys);
            m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys = new List<Keyframe>(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public int length
        {
            get { return m_Keys.Count; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (n == 1)
            {
                return m_Keys[0].value;
            }
            float start = m_Keys[0].time, end = m_Keys[n - 1].time;
            if (time <= start)
            {
                return m_Keys[0].value;
            }
            if (time >= end)
            {
                return m_Keys[n - 1].value;
            }
            int i = 1;
            while (m_Keys[i].time < time)
            {
                i++;
            }
            var k0 = m_Keys[i - 1];
            var k1 = m_Keys[i];
            float dt = k1.time - k0.time;
            float t = (time - k0.time) / dt;
            float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
            {
                return k0.value;
            }
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal float m_NormalizedTime;
        internal float m_Length;

        public int fullPathHash
        {
            get { return m_FullPath; }
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public float length
        {
            get { return m_Length; }
        }

    }

    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> mParameters = new Dictionary<int, object>();
        private int mState;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public AnimatorUpdateMode updateMode { get; set; }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "")
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }

        public void SetTrigger(string name) { mParameters[StringToHash(name)] = true; }
        public bool GetBool(string name) { return mParameters.TryGetValue(StringToHash(name), out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { mParameters[StringToHash(name)] = value; }
        public float GetFloat(string name) { return mParameters.TryGetValue(StringToHash(name), out var v) && v is float f ? f : 0f; }

        /// <summary>
        /// The layer and normalizedTime arguments are ignored here, unlike Unity, which starts the
        /// state on that layer at that time; only the hashed state name is kept.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            mState = StringToHash(stateName);
        }

        /// <summary>
        /// The layerIndex is ignored, and fullPathHash is the hash of the bare name last given to
        /// Play, whereas Unity hashes the layer-qualified path.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Without the art the state holds no clip: it has played through at once.
            return new AnimatorStateInfo { m_FullPath = mState, m_NormalizedTime = 1f, m_Length = 0f };
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

    }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// Settable in this stub, unlike Unity, where a clip's length is read-only.
        /// </summary>
        public float length { get; set; }
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    // The legacy Animation component: plays nothing; a clip it plays is over at once.
    public sealed class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying
        {
            get { return false; }
        }

        /// <summary>
        /// An unknown name makes and stores a new state with an empty clip, unlike Unity, which
        /// gives null.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!mStates.TryGetValue(name, out var state))
                {
                    state = new AnimationState { name = name, clip = new AnimationClip { name = name } };
                    mStates[name] = state;
                }
                return state;
            }
        }

        public bool Play()
        {
            return clip != null;
        }

        /// <summary>
        /// Because the indexer always yields a state, this always returns true, unlike Unity, which
        /// returns false when there is no clip of that name.
        /// </summary>
        public bool Play(string animation)
        {
            return this[animation] != null;
        }

        /// <summary>
        /// The play mode is ignored in this stub.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        public void Stop()
        {
        }

        public void Stop(string name)
        {
        }

        public bool IsPlaying(string name)
        {
            return false;
        }
    }
}
