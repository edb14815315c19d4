// Stand-in for Unity's Transform and RectTransform (UnityEngine): a parent/child hierarchy with
// local position, rotation and scale; UI rects are centred on their position.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentTransform != null)
                parentTransform.children.Remove(this);
            else
                Host.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            else if (gameObject.inScene)
                Host.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (!Host.building)
                Host.Refresh(gameObject);
        }

        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Transform root => parentTransform == null ? this : parentTransform.root;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>
        /// This stub is always centred on the position because it has no pivot. Unity computes the
        /// rect from its pivot, so the two agree only for the default pivot of (0.5, 0.5).
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);

        // The rect in world (screen) space, centred on the position.
        internal Rect worldRect
        {
            get
            {
                Vector3 s = lossyScale;
                float w = sizeDelta.x * Mathf.Abs(s.x), h = sizeDelta.y * Mathf.Abs(s.y);
                Vector3 p = position;
                return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
            }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// This stub ignores rotation and pivot and treats world space as screen space. Unity
        /// instead maps the point into the rect's own plane, so a rotated or off-centre rect gives
        /// a different answer there.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => rect.worldRect.Contains(screenPoint);
    }
}
