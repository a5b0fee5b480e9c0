/*
 * Stand-in for UnityEngine.Transform: local and world position, rotation and scale through the
 * parent chain; setting parent keeps the world pose, as Unity does.
 */
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                Vector3 p = position, s = lossyScale;
                Quaternion r = rotation;
                SetParentRaw(value);
                position = p;
                rotation = r;
                localScale = Vector3.Divide(s, mParent == null ? Vector3.one : mParent.lossyScale);
            }
        }

        internal void SetParentRaw(Transform value)
        {
            if (mParent != null) mParent.children.Remove(this);
            else Engine.roots.Remove(gameObject);
            mParent = value;
            if (value != null) value.children.Add(this);
            else if (gameObject.inScene && !gameObject.destroyed) Engine.roots.Add(gameObject);
        }

        public Vector3 position
        {
            get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
            set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
            set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        internal Vector3 lossyScale { get { return mParent == null ? localScale : Vector3.Scale(mParent.lossyScale, localScale); } }

        Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return mParent == null ? local : mParent.TransformPoint(local);
        }

        Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = mParent == null ? p : mParent.InverseTransformPoint(p);
            return Vector3.Divide(Quaternion.Inverse(localRotation) * (inParent - localPosition), localScale);
        }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        /// <summary>
        /// Only direct children with exactly this name are matched, unlike Unity, which also reads
        /// a name containing '/' as a path down the hierarchy.
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            if (relativeTo == Space.Self) localRotation = localRotation * Quaternion.Euler(eulers);
            else rotation = Quaternion.Euler(eulers) * rotation;
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            position = position + (relativeTo == Space.World ? translation : rotation * translation);
        }
    }
}
