// Stand-in for UnityEngine's Transform and RectTransform: hierarchy and sibling order, local position
// (anchoredPosition relative to the parent rect's anchor point), scale, rotation, anchors, offsets and rect.
// Every GameObject's transform is a RectTransform; world position is the sum of local positions.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform p;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector2 ap, size = new Vector2(100, 100), amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
        internal float z;
        Quaternion rot = Quaternion.identity;
        Vector3 scale = Vector3.one;

        internal Transform() { }

        public Transform parent { get => p; set => SetParent(value); }
        public Transform root => p == null ? this : p.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == p) return;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var world = position;
            Detach();
            if (parent != null) Attach(parent);
            // Only position is restored here; Unity's SetParent with worldPositionStays also keeps
            // world rotation and scale by changing the local ones.
            if (worldPositionStays) position = world;
            if (!was && go.activeInHierarchy) EngineHost.Activate(go);
            else if (was && !go.activeInHierarchy) EngineHost.Deactivate(go);
        }

        internal void Attach(Transform parent) { p = parent; parent.children.Add(this); }
        internal void Detach() { p?.children.Remove(this); p = null; }

        /// <summary>
        /// A root always reports 0 here and SetSiblingIndex leaves it in place, while Unity orders
        /// root objects within their scene.
        /// </summary>
        public int GetSiblingIndex() => p == null ? 0 : p.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (p == null) return;
            p.children.Remove(this);
            p.children.Insert(Mathf.Clamp(index, 0, p.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        internal Vector2 Size => p == null ? size : new Vector2(p.Size.x * (amax.x - amin.x), p.Size.y * (amax.y - amin.y)) + size;

        Vector2 AnchorPoint()
        {
            if (p == null) return Vector2.zero;
            var r = p.R;
            return new Vector2(r.x + r.width * (amin.x + (amax.x - amin.x) * piv.x), r.y + r.height * (amin.y + (amax.y - amin.y) * piv.y));
        }

        public Vector3 localPosition
        {
            get { var a = AnchorPoint() + ap; return new Vector3(a.x, a.y, z); }
            set { ap = (Vector2)value - AnchorPoint(); z = value.z; }
        }

        public Vector3 position
        {
            get => p == null ? localPosition : p.position + localPosition;
            set => localPosition = p == null ? value : value - p.position;
        }

        public Vector3 localScale { get => scale; set => scale = value; }
        public Quaternion localRotation { get => rot; set => rot = value; }
        public Vector3 localEulerAngles { get => rot.eulerAngles; set => rot = Quaternion.Euler(value); }

        internal Rect R { get { var s = Size; return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y); } }

        internal void CopyFrom(Transform t)
        {
            ap = t.ap; size = t.size; amin = t.amin; amax = t.amax; piv = t.piv; z = t.z; rot = t.rot; scale = t.scale;
        }
    }

    public sealed class RectTransform : Transform
    {
        internal RectTransform() { }

        public Rect rect => R;
        public Vector2 anchorMin { get => amin; set => amin = value; }
        public Vector2 anchorMax { get => amax; set => amax = value; }
        public Vector2 anchoredPosition { get => ap; set => ap = value; }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => piv; set => piv = value; }

        public Vector2 offsetMin
        {
            get => ap - new Vector2(size.x * piv.x, size.y * piv.y);
            set { var o = value - offsetMin; size -= o; ap += new Vector2(o.x * (1 - piv.x), o.y * (1 - piv.y)); }
        }

        public Vector2 offsetMax
        {
            get => ap + new Vector2(size.x * (1 - piv.x), size.y * (1 - piv.y));
            set { var o = value - offsetMax; size += o; ap += new Vector2(o.x * piv.x, o.y * piv.y); }
        }
    }
}
