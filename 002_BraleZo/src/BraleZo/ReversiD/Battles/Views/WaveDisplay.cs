/*
 * Plays one pooled result or stage banner (win, lose, game over, stage clear, extra or final
 * battle) and then hands it back to its pool. The constructor takes an object from the pool that
 * matches the type, activates it so its Animator starts, attaches an optional marker callback and
 * records the Animator's starting state. IsPlaying reports playback from that state, WaitPlayback
 * polls it every frame, and PlayAndRemove waits on it before Destroy returns the object to the
 * pool.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using BraleZo.ReversiD.Assets;
using BraleZo.ReversiD.Battles.Presentations;
using BraleZo.ReversiD.Utils;
using BraleZo.ReversiD.Views;

namespace BraleZo.ReversiD.Battles.Views
{
    public class WaveDisplay
        : IDisplay
    {
        private GameObject _display;
        private Animator _animator;
        private AnimatorEventListener _listener;
        private int _lastStateHash;
        private ObjectPool<GameObject> _pool;

        public WaveDisplay(WaveDisplayType type, Action onMarkerHandler = null)
        {
            _display = BuildDisplay(type);
            // BuildDisplay throws for an unknown type, so this branch only catches a pool that
            // returns null, and the object is then left without a listener or animator.
            if (_display == null)
            {
                Debug.LogErrorFormat("invalid WaveDisplayType: {0}", type);
                return;
            }

            DirtyHack(_display);

            _display.SetActive(true);

            _listener = _display.GetComponent<AnimatorEventListener>();
            if (_listener == null)
            {
                _listener = _display.AddComponent<AnimatorEventListener>();
            }

            SetSound(onMarkerHandler);

            _animator = _display.GetComponent<Animator>();
            _lastStateHash = _animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
        }

        public bool IsPlaying
        {
            get
            {
                var state = _animator.GetCurrentAnimatorStateInfo(0);
                // Playback counts as running only while layer 0 is still in the starting state and
                // below 90 percent of it, so either a state change or reaching 0.9 ends it.
                return
                    state.fullPathHash == _lastStateHash &&
                    state.normalizedTime < 0.9;
            }
        }

        private void DirtyHack(GameObject display)
        {
            // For these three objects only, each child Image's material gets the shader that
            // Shader.Find returns for the same shader name.
            if (display.name == "FINALBATTLE1" ||
                display.name == "YOULOSE1" ||
                display.name == "GAMEOVER1")
            {
                display.GetComponentsInChildren<UnityEngine.UI.Image>().ToList().ForEach(image =>
                {
                    var shader = Shader.Find(image.material.shader.name);
                    image.material.shader =  shader;
                });
            }
        }

        public void Destroy()
        {
            // The object goes back to the pool once; clearing _pool means a second Destroy returns
            // nothing.
            if (_pool != null)
            {
                _pool.Return(_display);
            }
            _pool = null;
            _display = null;
            _animator = null;
        }

        private void SetSound(Action onMarkerHandler)
        {
            // The listener is reset before any handler is attached, and with no handler nothing is
            // attached.
            _listener.Reset();

            if (onMarkerHandler == null)
            {
                return;
            }

            _listener.Listen(onMarkerHandler);
        }

        private GameObject BuildDisplay(WaveDisplayType type)
        {
            switch (type)
            {
            case WaveDisplayType.YOU_WIN:
                _pool = BattleObjectPool.WaveDispWinPool;
                break;
            case WaveDisplayType.YOU_LOSE:
                _pool = BattleObjectPool.WaveDispLosePool;
                break;
            case WaveDisplayType.GAME_OVER:
                _pool = BattleObjectPool.WaveDispGameOverPool;
                break;
            case WaveDisplayType.STAGE_CLEAR:
                _pool = BattleObjectPool.WaveDispStageClearPool;
                break;
            case WaveDisplayType.EXTRA_BATTLE:
                _pool = BattleObjectPool.WaveDispExtraBattlePool;
                break;
            case WaveDisplayType.FINAL_BATTLE:
                _pool = BattleObjectPool.WaveDispFinalBattlePool;
                break;
            default:
                throw new Exception(string.Format("{0} is invalid wave display type.", type));
            }

            return _pool.New();
        }

        public IEnumerator Hide()
        {
            // Show and Hide are not supported. Playback starts when the object is activated, and
            // callers wait for it with WaitPlayback or PlayAndRemove.
            throw new NotSupportedException();
        }

        public IEnumerator Show()
        {
            throw new NotSupportedException();
        }

        public IEnumerator WaitPlayback()
        {
            while (IsPlaying)
            {
                yield return null;
            }
        }

        internal IEnumerator PlayAndRemove()
        {
            return Routine2.Serial(
                WaitPlayback(),
                Routine2.Then(
                    0.3f,
                    Routine2.Func(() =>
                    {
                        Destroy();
                    })
                )
            );
        }
    }
}
