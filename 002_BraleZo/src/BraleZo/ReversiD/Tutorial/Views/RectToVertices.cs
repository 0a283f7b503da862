/*
 * Converts one or two screen rectangles, given in pixels with y measured down from the top, into
 * 0..1 screen coordinates with y measured up from the bottom, plus a set of inset "round" corner
 * points. The constructor computes every point once, using the screen size at that moment, and
 * packs each rectangle's eight points into a Verticle added to the VerticalObject returned by
 * GetVO. The second-rectangle getters return -Vector3.one when no second rectangle was given. The
 * third-set getters always return -Vector3.one.
 */
using BraleZo.ReversiD.Tutorial.Views;
using UnityEngine;

namespace BraleZo.ReversiD.Tutorial.Views
{
    class RectToVertices : ISquareVertices
    {
        /// <summary>
        /// Holds one Verticle per rectangle, built in the constructor.
        /// </summary>
        private VerticalObject vo;
        private Rect _rect;
        /// <summary>
        /// Optional second rectangle; null means only one Verticle is produced.
        /// </summary>
        private Rect? _rect2;
        private float _round;
        /// <summary>
        /// Inset offsets for the round corners: _roundRight moves along x, and _roundTop along y
        /// with the aspect correction applied.
        /// </summary>
        private Vector3 _roundRight, _roundTop;
        /// <summary>
        /// Screen width divided by height, read once when the object is built; a later resize does
        /// not update it.
        /// </summary>
        private float aspectRate;
        public RectToVertices(Rect rect, Rect? rect2 = null, float round = 0.02f)
        {
            _rect = rect;
            _rect2 = rect2;
            _round = round;

            // Scaling the vertical inset by width/height gives the same pixel length on both axes:
            // on 1920x1080 with round 0.02, x inset is 0.02*1920 = 38.4 px and y inset is
            // 0.02*1.778*1080 = 38.4 px.
            aspectRate = (float)Screen.width / Screen.height;
            _roundRight = new Vector3(round, 0);
            _roundTop = new Vector3(0, round * aspectRate);

            vo = new VerticalObject(round);
            // Argument order is the four outer corners TL, TR, BL, BR followed by their four round
            // counterparts.
            vo.Add(new Verticle(GetTL(), GetTR(), GetBL(), GetBR(), GetRoundTL(), GetRoundTR(), GetRoundBL(), GetRoundBR()));
            if (rect2.HasValue)
            {
                vo.Add(new Verticle(GetTL2(), GetTR2(), GetBL2(), GetBR2(), GetRoundTL2(), GetRoundTR2(), GetRoundBL2(), GetRoundBR2()));
            }
        }

        public float Round { get { return _round; } }
        public VerticalObject GetVO() { return vo; }

        public Vector3 GetTL()
        {
            // Flips y so the origin is bottom-left; e.g. x=100, y=200 on a 1000x800 screen gives
            // (0.1, 0.75).
            return new Vector3(_rect.x / Screen.width, (Screen.height - _rect.y) / Screen.height);
        }
        public Vector3 GetTR()
        {
            return new Vector3((_rect.x + _rect.width) / Screen.width, (Screen.height - _rect.y) / Screen.height);
        }
        public Vector3 GetBL()
        {
            // Bottom edge subtracts the height too: with the same rect and height 100, y =
            // (800-200-100)/800 = 0.625.
            return new Vector3((float)_rect.x / Screen.width, (float)(Screen.height - _rect.y - _rect.height) / Screen.height);
        }
        public Vector3 GetBR()
        {
            return new Vector3((_rect.x + _rect.width) / Screen.width, (Screen.height - _rect.y - _rect.height) / Screen.height);
        }

        public Vector3 GetTL2()
        {
            // -Vector3.one marks an absent point when no second rectangle exists.
            if (_rect2 == null) { return -Vector3.one; }
            return new Vector3(_rect2.Value.x / Screen.width, (Screen.height - _rect2.Value.y) / Screen.height);
        }
        public Vector3 GetTR2()
        {
            if (_rect2 == null) { return -Vector3.one; }
            return new Vector3((_rect2.Value.x + _rect2.Value.width) / Screen.width, (Screen.height - _rect2.Value.y) / Screen.height);
        }
        public Vector3 GetBL2()
        {
            if (_rect2 == null) { return -Vector3.one; }
            return new Vector3(_rect2.Value.x / Screen.width, (float)(Screen.height - _rect2.Value.y - _rect2.Value.height) / Screen.height);
        }
        public Vector3 GetBR2()
        {
            if (_rect2 == null) { return -Vector3.one; }
            return new Vector3((_rect2.Value.x + _rect2.Value.width) / Screen.width, (Screen.height - _rect2.Value.y - _rect2.Value.height) / Screen.height);
        }

        public Vector3 GetRoundTL()
        {
            // Moves the corner right and down so the round point lies inside the rectangle; the
            // other three round getters move inward from their own corners in the same way.
            return (_roundRight - _roundTop) + GetTL();
        }
        public Vector3 GetRoundTR()
        {
            return (-_roundRight - _roundTop) + GetTR();
        }
        public Vector3 GetRoundBL()
        {
            return (_roundRight + _roundTop) + GetBL();
        }
        public Vector3 GetRoundBR()
        {
            return (-_roundRight + _roundTop) + GetBR();
        }

        public Vector3 GetRoundTL2()
        {
            // Same inward offsets as the first set, but returns the -Vector3.one marker when there
            // is no second rectangle.
            return (_rect2 != null) ? ((_roundRight - _roundTop) + GetTL2()) : -Vector3.one;
        }
        public Vector3 GetRoundTR2()
        {
            return (_rect2 != null) ? ((-_roundRight - _roundTop) + GetTR2()) : -Vector3.one;
        }
        public Vector3 GetRoundBL2()
        {
            return (_rect2 != null) ? ((_roundRight + _roundTop) + GetBL2()) : -Vector3.one;
        }
        public Vector3 GetRoundBR2()
        {
            return (_rect2 != null) ? ((-_roundRight + _roundTop) + GetBR2()) : -Vector3.one;
        }

        /// <summary>
        /// This class supports at most two rectangles, so every third-set getter returns the absent
        /// marker.
        /// </summary>
        public Vector3 GetTL3()
        {
            return -Vector3.one;
        }
        public Vector3 GetTR3()
        {
            return -Vector3.one;
        }
        public Vector3 GetBL3()
        {
            return -Vector3.one;
        }
        public Vector3 GetBR3()
        {
            return -Vector3.one;
        }
        public Vector3 GetRoundTL3()
        {
            return -Vector3.one;
        }
        public Vector3 GetRoundTR3()
        {
            return -Vector3.one;
        }
        public Vector3 GetRoundBL3()
        {
            return -Vector3.one;
        }
        public Vector3 GetRoundBR3()
        {
            return -Vector3.one;
        }
    }
}
