/*
 * Makes a display object bob up and down by pairing it with a Floating2D MonoBehaviour on its own
 * GameObject. FloatingObject2D forwards wave height, speed and base location to that component,
 * and starts or stops the motion by enabling it; it begins stopped. On each Update the component
 * places the owner at its base location plus cos(t) * WaveHeight in y, then adds Speed to t. If a
 * Range is set, it also builds an offset that pushes the owner's stage bounds back inside that
 * range. Destroying the wrapper destroys the component, whose OnDestroy destroys its GameObject.
 */
using pumpkin.display;
using System;
using UnityEngine;

namespace BraleZo.ReversiD.Views
{
    public class FloatingObject2D : Display, IFloating2D
    {
        #region public properties
        public float WaveHeight
        {
            get { return _behaviour.WaveHeight; }
            set { _behaviour.WaveHeight = value; }
        }

        public float Speed
        {
            get { return _behaviour.Speed; }
            set { _behaviour.Speed = value; }
        }

        public virtual Vector2 Location
        {
            // The cast throws if Location has no value; the constructor sets it to zero, so it has
            // one from then on.
            get { return (Vector2)_behaviour.Location; }
            set
            {
                if (_behaviour != null)
                {
                    _behaviour.Location = value;
                }
            }
        }
        #endregion

        #region ctor
        public FloatingObject2D(Rect? range = null) : base(null)
        {
            _behaviour = new GameObject("_floating2D_").AddComponent<Floating2D>();
            _behaviour.owner = this;
            Initialize(range);
            // Without a location, _Float returns early and the object never moves.
            this.Location = Vector2.zero;

            // Keeps the object still until StartFloating is called.
            StopFloating();
        }

        public void Initialize(Rect? range = null)
        {
            if (_behaviour != null)
            {
                _behaviour.Range = range;
            }
        }
        #endregion

        #region Destroy
        protected virtual void DisposeBehaviour()
        {
            if (_behaviour == null)
            {
                return;
            }
            // Destroying the component runs its OnDestroy, which also destroys its GameObject.
            UnityEngine.Object.Destroy(_behaviour);
            _behaviour = null;
        }

        public override void Destroy()
        {
            this.DisposeBehaviour();

            base.Destroy();
        }

        #endregion


        #region Start / End
        public void StartFloating()
        {
            if (_behaviour == null)
            {
                return;
            }
            _behaviour.enabled = true;
        }

        public void StopFloating()
        {
            if (_behaviour == null)
            {
                return;
            }
            _behaviour.enabled = false;
        }
        #endregion


        protected Floating2D _behaviour;
    }


    #region Floating2D
    public class Floating2D : MonoBehaviour
    {
        #region public
        public float WaveHeight { get; set; }
        public float Speed { get; set; }
        public Rect? Range { get; set; }
        #endregion

        #region package constructor
        public Floating2D() : base()
        {
            // Speed is added to the phase once per frame, not scaled by time. At 0.07, one full
            // bob takes about 2π / 0.07 ≈ 90 frames.
            WaveHeight = 15.0f;
            Speed = 0.07f;
            this.internalOffset = new Vector2();
        }
        #endregion

        #region private methods
        private void Awake()
        {
            // Update stays off until StartFloating enables the component.
            enabled = false;
        }

        private void Update()
        {
            this._Float();
        }

        private void OnDestroy()
        {
            owner = null;
            Destroy(this.gameObject);
        }

        private void _Float()
        {
            if (owner == null)
            {
                return;
            }
            Vector2 pos;
            if (!Location.HasValue)
            {
                return;
            }
            pos = Location.Value;
            // E.g. with Location (100, 200) and WaveHeight 15, y is 215 at t = 0 and 185 at t = π.
            pos.y = pos.y + Mathf.Cos(this.t) * this.WaveHeight;

            this.owner.x = pos.x;
            this.owner.y = pos.y;

            this.t += this.Speed;

            // Bounds are measured at the unshifted position, then moved by the stored offset. Any
            // edge outside the range grows the offset by its overshoot, e.g. a range yMin of 0
            // with a shifted top at -10 adds 10 to offset.y. The offset persists across frames and
            // changes only when the shifted bounds leave the range.
            if (Range.HasValue)
            {
                var b = this.owner.getBounds(owner.stage);
                // Skipped while the owner has no size yet.
                if (b.width <= 0 || b.height <= 0)
                {
                    return;
                }
                var rect = Range.Value;
                bounds.x = b.x;
                bounds.y = b.y;
                bounds.width = b.width;
                bounds.height = b.height;
                bounds.position = bounds.position + this.internalOffset;
                if (bounds.yMin < rect.yMin)
                {
                    this.internalOffset.y = this.internalOffset.y + (rect.yMin - bounds.yMin);
                }
                if (bounds.xMin < rect.xMin)
                {
                    this.internalOffset.x = this.internalOffset.x + (rect.xMin - bounds.xMin);
                }
                if (bounds.xMax > rect.xMax)
                {
                    this.internalOffset.x = this.internalOffset.x + (rect.xMax - bounds.xMax);
                }
                if (bounds.yMax > rect.yMax)
                {
                    this.internalOffset.y = this.internalOffset.y + (rect.yMax - bounds.yMax);
                }
                this.owner.x += this.internalOffset.x;
                this.owner.y += this.internalOffset.y;
            }
        }
        #endregion

        #region private properties / methods
        /// <summary>
        /// Wave phase in radians; it only grows.
        /// </summary>
        private float t;
        internal DisplayObject owner;

        #endregion

        #region persistent properties
        /// <summary>
        /// Null means there is no base position, and _Float then does nothing.
        /// </summary>
        internal Vector2? Location;
        #endregion

        #region transient properties
        private Vector2 internalOffset;
        private Rect bounds;
        #endregion
    }
    #endregion
}
