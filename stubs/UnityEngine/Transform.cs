// Stands in for Unity (Transform, RectTransform): the engine can't be had here. Keeps the hierarchy
// (parent, children, sibling order) and local position/rotation/scale; world values are computed
// through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        private Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();

        protected Transform()
        {
        }

        public bool hasChanged { get; set; }

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.mParent != null)
                {
                    t = t.mParent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; hasChanged = true; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; hasChanged = true; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; hasChanged = true; }
        }

        public Vector3 localEulerAngles
        {
            get { return mLocalRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            var p = mLocalRotation * Vector3.Scale(mLocalScale, point) + mLocalPosition;
            return mParent == null ? p : mParent.TransformPoint(p);
        }

        public Vector3 TransformPoint(float x, float y, float z)
        {
            return TransformPoint(new Vector3(x, y, z));
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = mParent == null ? point : mParent.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(mLocalRotation) * (p - mLocalPosition), mLocalScale);
        }

        public Vector3 InverseTransformPoint(float x, float y, float z)
        {
            return InverseTransformPoint(new Vector3(x, y, z));
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        private static Vector3 Divide(Vector3 v, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
        {
            Translate(new Vector3(x, y, z), relativeTo);
        }

        public void Translate(Vector3 translation, Transform relativeTo)
        {
            position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
        }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                localRotation = mLocalRotation * q;
            }
            else
            {
                rotation = q * rotation;
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            var q = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            LookAt(target.position, worldUp);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f)
            {
                rotation = Quaternion.LookRotation(dir, worldUp);
            }
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent)
            {
                return;
            }
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            AttachTo(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = mParent == null ? Vector3.one : mParent.lossyScale;
                localScale = Divide(scale, ps);
            }
            bool isActive = gameObject.activeInHierarchy;
            if (isActive && !wasActive)
            {
                gameObject.Activate(false);
            }
            else if (wasActive && !isActive)
            {
                gameObject.Deactivate();
            }
        }

        // Moves this transform under another (or to the root) without touching local values.
        internal void AttachTo(Transform p)
        {
            mParent?.mChildren.Remove(this);
            mParent = p;
            if (p != null)
            {
                p.mChildren.Add(this);
                gameObject.MoveToScene(p.gameObject.mScene);
            }
            hasChanged = true;
        }

        internal void Detach()
        {
            mParent?.mChildren.Remove(this);
            mParent = null;
        }

        // A RectTransform added to a GameObject takes the place of its Transform.
        internal void TakeOver(Transform old)
        {
            mLocalPosition = old.mLocalPosition;
            mLocalRotation = old.mLocalRotation;
            mLocalScale = old.mLocalScale;
            mParent = old.mParent;
            if (mParent != null)
            {
                mParent.mChildren[mParent.mChildren.IndexOf(old)] = this;
            }
            foreach (var child in old.mChildren)
            {
                child.mParent = this;
                mChildren.Add(child);
            }
            old.mChildren.Clear();
            old.mParent = null;
        }

        public Transform GetChild(int index)
        {
            // On a placeholder object the missing children up to the index are made as blank ones,
            // named "Child" plus their position, so the call succeeds. Unity throws for any index
            // at or past childCount.
            while (index >= mChildren.Count && gameObject.mPlaceholder)
            {
                gameObject.BlankChild("Child" + mChildren.Count);
            }
            if (index < 0 || index >= mChildren.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return mChildren[index];
        }

        // By name, or by path "a/b/c" below this transform.
        public Transform Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            var t = this;
            foreach (var part in name.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                if (part == "..")
                {
                    next = t.mParent;
                }
                else
                {
                    foreach (var child in t.mChildren)
                    {
                        if (child.name == part)
                        {
                            next = child;
                            break;
                        }
                    }
                }
                // A placeholder object makes a blank child for any name segment it cannot find, so
                // the path always resolves. Unity returns null when a segment is not found.
                if (next == null && part != ".." && t.gameObject.mPlaceholder)
                {
                    next = t.gameObject.BlankChild(part).transform;
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string name)
        {
            return Find(name);
        }

        public void SetSiblingIndex(int index)
        {
            // Without a parent the call returns and leaves everything as it was, whereas Unity
            // reorders the root objects of the scene.
            if (mParent == null)
            {
                return;
            }
            var list = mParent.mChildren;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 mRectAnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 mRectAnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 mRectSizeDelta = new Vector2(100f, 100f);
        internal Vector2 mRectPivot = new Vector2(0.5f, 0.5f);

        public enum Edge
        {
            Left = 0, Right = 1, Top = 2, Bottom = 3
        }

        public enum Axis
        {
            Horizontal = 0, Vertical = 1
        }

        private Rect ParentRect
        {
            get { return parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        // The point in the parent's rect that anchoredPosition is measured from.
        private Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var anchor = mRectAnchorMin + Vector2.Scale(mRectAnchorMax - mRectAnchorMin, mRectPivot);
                return new Vector2(pr.x + pr.width * anchor.x, pr.y + pr.height * anchor.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                var r = AnchorReference;
                localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get { var a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
            set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
        }

        private void KeepPosition(Action change)
        {
            var a = anchoredPosition;
            change();
            anchoredPosition = a;
        }

        public Vector2 anchorMin
        {
            get { return mRectAnchorMin; }
            set { KeepPosition(() => mRectAnchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return mRectAnchorMax; }
            set { KeepPosition(() => mRectAnchorMax = value); }
        }

        public Vector2 sizeDelta
        {
            get { return mRectSizeDelta; }
            set { mRectSizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return mRectPivot; }
            set { KeepPosition(() => mRectPivot = value); }
        }

        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                var size = mRectSizeDelta + Vector2.Scale(mRectAnchorMax - mRectAnchorMin, pr.size);
                return new Rect(-mRectPivot.x * size.x, -mRectPivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(mRectSizeDelta, mRectPivot); }
            set
            {
                var d = value - offsetMin;
                mRectSizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - mRectPivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(mRectSizeDelta, Vector2.one - mRectPivot); }
            set
            {
                var d = value - offsetMax;
                mRectSizeDelta += d;
                anchoredPosition += Vector2.Scale(d, mRectPivot);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }
    }

    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
