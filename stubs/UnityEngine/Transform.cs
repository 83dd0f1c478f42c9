// Stand-in for UnityEngine (Unity 4/5 engine API): Transform hierarchy (no rotation of positions) and RectTransform as stored values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[System.NonSerialized] Transform m_Parent;
		[System.NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;
		[SerializeField] Vector3 m_Euler;

		internal virtual void CopyFrom(Transform t)
		{
			localPosition = t.localPosition; localScale = t.localScale; localRotation = t.localRotation; m_Euler = t.m_Euler;
			m_Parent = t.m_Parent; children = t.children;
			foreach (var c in children) c.m_Parent = this;
			if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(t)] = this;
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
		public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 lossyScale { get { return m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale); } }

		// World position = parent's world position + localPosition scaled by the parent's lossy scale.
		public Vector3 position
		{
			get { return m_Parent == null ? localPosition : m_Parent.position + Vector3.Scale(localPosition, m_Parent.lossyScale); }
			set
			{
				if (m_Parent == null) { localPosition = value; return; }
				Vector3 d = value - m_Parent.position, s = m_Parent.lossyScale;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}

		/// <summary>
		/// Gives the local rotation with no parent rotations combined, unlike Unity, where rotation
		/// is the world rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		/// <summary>
		/// Returns the last value set here, which assigning rotation or localRotation leaves
		/// unchanged, whereas Unity derives eulerAngles from the world rotation.
		/// </summary>
		public Vector3 eulerAngles { get { return m_Euler; } set { m_Euler = value; localRotation = Quaternion.Euler(value); } }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			SetParentRaw(p);
			if (worldPositionStays) position = world;
			foreach (var b in go.GetComponentsInChildren<MonoBehaviour>(true)) b.Sync();
		}

		internal void SetParentRaw(Transform p)
		{
			if (m_Parent != null) m_Parent.children.Remove(this);
			m_Parent = p;
			if (p != null) p.children.Add(this);
		}

		// Direct children by name; "a/b" walks down; inactive children are found too.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (var part in name.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			m_Parent.children.Remove(this);
			m_Parent.children.Insert(Math.Max(0, Math.Min(index, m_Parent.children.Count)), this);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition, sizeDelta, offsetMin, offsetMax;
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
	}
}
