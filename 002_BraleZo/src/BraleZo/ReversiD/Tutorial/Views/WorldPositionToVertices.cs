/*
 * Builds up to three rotated rectangles of corner points plus inset round corners and collects
 * them into a VerticalObject. The first rectangle spans from target1 to target2, pushed out by
 * size along the rotated axes. The second and third rectangles keep target1 as their left edge and
 * reach target3 or target4, rotated by rot2 or rot3. -Vector3.one marks an absent target, and the
 * shorter constructors pass it. Every offset's y is multiplied by screen width/height, which keeps
 * equal pixel lengths when the points are in 0..1 screen units.
 */
using BraleZo.ReversiD.Utils;
using UnityEngine;

namespace BraleZo.ReversiD.Tutorial.Views
{
    class WorldPositionToVertices : ISquareVertices
    {
        /// <summary>
        /// Offsets in local axes before rotation: _right/_top come from size and
        /// _roundRight/_roundTop from round.
        /// </summary>
        private Vector3 _right, _top, _roundRight, _roundTop;
        /// <summary>
        /// _target3 and _target4 hold -Vector3.one when absent. Vector3 == compares approximately,
        /// so a real target at (-1,-1,-1) would also count as absent.
        /// </summary>
        private Vector3 _target1, _target2, _target3, _target4;
        private float _round;
        private VerticalObject vo;
        private Quaternion _rot, _rot2, _rot3;
        private float aspectRate;

        public WorldPositionToVertices(Vector3 target1, Vector3 target2, float size, float round, Quaternion rot)
        {
            // With two targets, rot2 and rot3 are identity and never add a Verticle.
            Init(target1, target2, -Vector3.one, -Vector3.one, size, round, rot, Quaternion.identity, Quaternion.identity);
        }
        public WorldPositionToVertices(Vector3 target1, Vector3 target2, Vector3 target3, float size, float round, Quaternion rot, Quaternion rot2)
        {
            Init(target1, target2, target3, -Vector3.one, size, round, rot, rot2, Quaternion.identity);
        }
        public WorldPositionToVertices(Vector3 target1, Vector3 target2, Vector3 target3, Vector3 target4, float size, float round, Quaternion rot, Quaternion rot2, Quaternion rot3)
        {
            Init(target1, target2, target3, target4, size, round, rot, rot2, rot3);
        }

        public float Round { get { return _round; } }
        private void Init(Vector3 target1, Vector3 target2, Vector3 target3, Vector3 target4, float size, float round, Quaternion rot, Quaternion rot2, Quaternion rot3)
        {
            _right = new Vector3(size, 0);
            _top = new Vector3(0, size);
            _roundRight = new Vector3(round, 0);
            _roundTop = new Vector3(0, round);
            _round = round;
            _rot = rot;
            _rot2 = rot2;
            _rot3 = rot3;

            // Read once; all points are fixed at construction and later screen changes are not
            // reflected.
            aspectRate = (float)Screen.width / Screen.height;
            _target1 = target1;
            _target2 = target2;
            _target3 = target3;
            _target4 = target4;

            vo = new VerticalObject(round);
            vo.Add(new Verticle(GetTL(), GetTR(), GetBL(), GetBR(), GetRoundTL(), GetRoundTR(), GetRoundBL(), GetRoundBR()));
            // Second and third Verticles are added only for present targets, in that order.
            if (_target3 != -Vector3.one)
            {
                vo.Add(new Verticle(GetTL2(), GetTR2(), GetBL2(), GetBR2(), GetRoundTL2(), GetRoundTR2(), GetRoundBL2(), GetRoundBR2()));
            }
            if (_target4 != -Vector3.one)
            {
                vo.Add(new Verticle(GetTL3(), GetTR3(), GetBL3(), GetBR3(), GetRoundTL3(), GetRoundTR3(), GetRoundBL3(), GetRoundBR3()));
            }
        }

        public VerticalObject GetVO() { return vo; }

        public Vector3 GetTL()
        {
            // Example with identity rotation, size 0.05, aspect 1.5 and target1 (0.2,0.5): offset
            // (-0.05, 0.075) gives TL (0.15, 0.575); BL gives (0.15, 0.425).
            var vec = _rot * -_right + _rot * _top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetTR()
        {
            // Right-side corners anchor on target2, so the rectangle's width is the target
            // distance plus 2*size along the rotated x axis.
            var vec = _rot * _right + _rot * _top;
            vec.y *= aspectRate;
            return vec + _target2;
        }
        public Vector3 GetBL()
        {
            var vec = _rot * -_right - _rot * _top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetBR()
        {
            var vec = _rot * _right - _rot * _top;
            vec.y *= aspectRate;
            return vec + _target2;
        }

        public Vector3 GetTL2()
        {
            // Returns the absent marker unchanged when target3 was not given.
            if (_target3 == -Vector3.one) { return _target3; }
            // Unlike the first rectangle, the left corners get no -size push, so this edge sits on
            // target1 itself.
            var vec = _rot2 * _top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetTR2()
        {
            if (_target3 == -Vector3.one) { return _target3; }
            var vec = _rot2 * _right + _rot2 * _top;
            vec.y *= aspectRate;
            // Right corners anchor on target3 and extend by size past it.
            return vec + _target3;
        }
        public Vector3 GetBL2()
        {
            if (_target3 == -Vector3.one) { return _target3; }
            var vec = _rot2 * -_top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetBR2()
        {
            if (_target3 == -Vector3.one) { return _target3; }
            var vec = _rot2 * _right - _rot2 * _top;
            vec.y *= aspectRate;
            return vec + _target3;
        }

        public Vector3 GetRoundTL()
        {
            // Moves inward from TL by round on each axis; with identity rotation, round 0.01 and
            // aspect 1.5, (0.15,0.575) becomes (0.16,0.56).
            var vec = _rot * _roundRight - _rot * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTL();
        }
        public Vector3 GetRoundTR()
        {
            var vec = _rot * -_roundRight - _rot * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTR();
        }
        public Vector3 GetRoundBL()
        {
            var vec = _rot * _roundRight + _rot * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBL();
        }
        public Vector3 GetRoundBR()
        {
            var vec = _rot * -_roundRight + _rot * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBR();
        }

        public Vector3 GetRoundTL2()
        {
            // No absent check here; Init calls the second-set round getters only when target3 is
            // present.
            var vec = _rot2 * _roundRight - _rot2 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTL2();
        }
        public Vector3 GetRoundBL2()
        {
            var vec = _rot2 * _roundRight + _rot2 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBL2();
        }
        public Vector3 GetRoundTR2()
        {
            var vec = _rot2 * -_roundRight - _rot2 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTR2();
        }
        public Vector3 GetRoundBR2()
        {
            var vec = _rot2 * -_roundRight + _rot2 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBR2();
        }

        public Vector3 GetTL3()
        {
            if (_target4 == -Vector3.one) { return _target4; }
            // Same shape as the second rectangle, using rot3 and target4.
            var vec = _rot3 * _top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetTR3()
        {
            if (_target4 == -Vector3.one) { return _target4; }
            var vec = _rot3 * _right + _rot3 * _top;
            vec.y *= aspectRate;
            return vec + _target4;
        }
        public Vector3 GetBL3()
        {
            if (_target4 == -Vector3.one) { return _target4; }
            var vec = _rot3 * -_top;
            vec.y *= aspectRate;
            return vec + _target1;
        }
        public Vector3 GetBR3()
        {
            if (_target4 == -Vector3.one) { return _target4; }
            var vec = _rot3 * _right - _rot3 * _top;
            vec.y *= aspectRate;
            return vec + _target4;
        }

        public Vector3 GetRoundTL3()
        {
            // Like the second set, Init calls these only when target4 is present.
            var vec = _rot3 * _roundRight - _rot3 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTL3();
        }
        public Vector3 GetRoundBL3()
        {
            var vec = _rot3 * _roundRight + _rot3 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBL3();
        }
        public Vector3 GetRoundTR3()
        {
            var vec = _rot3 * -_roundRight - _rot3 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetTR3();
        }
        public Vector3 GetRoundBR3()
        {
            var vec = _rot3 * -_roundRight + _rot3 * _roundTop;
            vec.y *= aspectRate;
            return vec + GetBR3();
        }
    }
}
