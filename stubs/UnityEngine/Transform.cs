// Stand-in for Unity's Transform and RectTransform: hierarchy, sibling order, path lookup, local/world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal static new Transform Create(Type type, GameObject go) => (Transform)Component.Create(type, go);
        // AddComponent<RectTransform> on a plain object swaps its Transform for a RectTransform, as Unity does
        internal void ReplaceWith(Transform n)
        {
            n.m_Parent = m_Parent; n.m_Children = m_Children; n.m_LocalPosition = m_LocalPosition; n.m_LocalRotation = m_LocalRotation; n.m_LocalScale = m_LocalScale;
            foreach (var c in m_Children) c.m_Parent = n;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = n;
            m_GameObject.m_Components[0] = n; m_Destroyed = true;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);
        public Vector3 right { get => rotation * Vector3.right; }
        public Vector3 up { get => rotation * Vector3.up; }
        public Vector3 forward { get => rotation * Vector3.forward; }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        public Vector3 TransformPoint(Vector3 p)
        {
            var q = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
        }
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent && (object)p == m_Parent) return;
            // as Unity: a transform can't become a child of itself or of its own child (an error, nothing changes)
            for (var t = p; (object)t != null; t = t.m_Parent) if ((object)t == this) { Debug.LogError("Cannot make " + m_GameObject.name + " a child of itself"); return; }
            bool was = m_GameObject.activeInHierarchy;
            Attach(p, worldPositionStays);
            if (!m_GameObject.m_IsAsset) PlayerLoopRunner.HierarchyActiveChanged(m_GameObject, was);
        }
        internal void Attach(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; m_LocalScale = p == null ? scale : Div(scale, p.lossyScale); }
        }
        List<Transform> Siblings => m_Parent != null ? m_Parent.m_Children : null;
        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? 0;
        /// <summary>
        /// A transform with no parent keeps index 0 and can't be moved in this stub, unlike Unity,
        /// where root objects have an order among the scene's roots.
        /// </summary>
        public void SetSiblingIndex(int i) { var s = Siblings; if (s == null) return; s.Remove(this); s.Insert(Math.Max(0, Math.Min(i, s.Count)), this); }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // a path of child names separated by '/'; on a blank placeholder a missing child is made and kept
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = part == ".." ? t.m_Parent : t.m_Children.FirstOrDefault(c => c.name == part);
                if (next == null && t.m_GameObject.m_Placeholder && part != "..")
                {
                    var go = GameObject.CreatePlaceholder(part, t.m_GameObject.m_IsAsset);
                    go.transform.Attach(t, false); next = go.transform;
                }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100f, 100f);
        /// <summary>
        /// anchoredPosition here is simply localPosition and ignores the anchors, unlike Unity,
        /// where it is measured from the point the anchors set within the parent's rect.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        /// <summary>
        /// Only sizeDelta gives the size here; in Unity, anchors that stretch also add the parent's
        /// size between them.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta = new Vector2(size, sizeDelta.y); else sizeDelta = new Vector2(sizeDelta.x, size); }
    }
}
