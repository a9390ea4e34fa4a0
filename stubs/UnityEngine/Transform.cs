// Stand-in for Unity's Transform and RectTransform: a parent/children tree where the world position is the
// parent's position plus the local one (no rotation or scale of the parent is applied to positions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Transform _parent;
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
        internal IEnumerable<Transform> Hierarchy() { yield return this; foreach (var c in children.ToArray()) foreach (var d in c.Hierarchy()) yield return d; }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent) return;
            var world = position;
            var before = Engine.ActiveSnapshot(gameObject);
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
            // Only the position is kept when reparenting in this stub; Unity with
            // worldPositionStays also keeps the world rotation and scale.
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(before);
        }
        internal void SetParentRaw(Transform p) { _parent = p; if (p != null) p.children.Add(this); }
        public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }
        public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
        public void SetSiblingIndex(int index) { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(Math.Min(index, _parent.children.Count), this); } }
        /// <summary>
        /// A root gives 0 here; Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() { return _parent == null ? 0 : _parent.children.IndexOf(this); }
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (t == p) return true; return false; }
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string path) { return Find(path); }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 position
        {
            get { return _parent == null ? m_LocalPosition : _parent.position + m_LocalPosition; }
            set { m_LocalPosition = _parent == null ? value : value - _parent.position; }
        }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Quaternion rotation
        {
            get { return _parent == null ? m_LocalRotation : _parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale { get { return _parent == null ? m_LocalScale : Vector3.Scale(_parent.lossyScale, m_LocalScale); } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Translate(Vector3 translation) { position += translation; }
        public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }
        public void Rotate(Vector3 eulers) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }
        /// <summary>
        /// Does nothing in this stub; Unity turns the transform to face the point.
        /// </summary>
        public void LookAt(Vector3 worldPosition) { }
        /// <summary>
        /// This and InverseTransformPoint ignore rotation in this stub; Unity also applies the
        /// world rotation.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p) { var s = lossyScale; var d = p - position; return new Vector3(d.x / s.x, d.y / s.y, d.z / s.z); }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] Rect m_Rect = new Rect(-50, -50, 100, 100);
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
        public Vector2 sizeDelta { get { return m_Rect.size; } set { m_Rect = new Rect(-value.x * pivot.x, -value.y * pivot.y, value.x, value.y); } }
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
        public void GetWorldCorners(Vector3[] corners)
        {
            var p = position; var s = lossyScale;
            corners[0] = p + new Vector3(m_Rect.xMin * s.x, m_Rect.yMin * s.y);
            corners[1] = p + new Vector3(m_Rect.xMin * s.x, m_Rect.yMax * s.y);
            corners[2] = p + new Vector3(m_Rect.xMax * s.x, m_Rect.yMax * s.y);
            corners[3] = p + new Vector3(m_Rect.xMax * s.x, m_Rect.yMin * s.y);
        }
    }
}
