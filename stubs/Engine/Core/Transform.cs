// Stand-in for the Unity engine: Transform (hierarchy, local and world position, rotation and scale) and
// RectTransform (anchors, pivot, size; its local position follows the anchored position).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self,
	}

	public class Transform : Component, IEnumerable
	{
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		internal virtual Vector3 GetLocalPosition() { return lp; }
		internal virtual void SetLocalPosition(Vector3 v) { lp = v; }

		public Vector3 localPosition { get { return GetLocalPosition(); } set { SetLocalPosition(value); } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 localEulerAngles { get { return lr.eulerAngles; } set { lr = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT is null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT is null ? value : parentT.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentT is null ? lr : parentT.rotation * lr; }
			set { lr = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentT is null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }

		// worldPositionStays keeps the world position, rotation and scale; else the local values stay.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (ReferenceEquals(parent, parentT)) return;
			for (Transform p = parent; !(p is null); p = p.parentT)
				if (ReferenceEquals(p, this)) { Debug.LogError("Can't parent a Transform under itself."); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			bool wasActive = go.activeInHierarchy;
			if (!(parentT is null)) parentT.children.Remove(this);
			parentT = parent;
			if (!(parent is null)) parent.children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = parent is null ? Vector3.one : parent.lossyScale;
				ls = new Vector3(ps.x == 0f ? 0f : ws.x / ps.x, ps.y == 0f ? 0f : ws.y / ps.y, ps.z == 0f ? 0f : ws.z / ps.z);
			}
			if (wasActive != go.activeInHierarchy) Engine.RefreshTree(go);
		}

		/// <summary>
		/// A root Transform always reports index 0 in this stub, unlike Unity, which gives its
		/// place among the scene's root objects.
		/// </summary>
		public int GetSiblingIndex() { return parentT is null ? 0 : parentT.children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			// A root Transform is left where it is in this stub, unlike Unity, which reorders it
			// among the scene's root objects.
			if (parentT is null) return;
			List<Transform> list = parentT.children;
			list.Remove(this);
			list.Insert(Mathf.Clamp(index, 0, list.Count), this);
		}


		// A direct child by name, or a path of names ("a/b"); inactive children count.
		public Transform Find(string name)
		{
			Transform cur = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in cur.children) if (c.go.objName == part) { next = c; break; }
				if (next is null) return null;
				cur = next;
			}
			return cur;
		}

		public Transform FindChild(string name) { return Find(name); }

		public void Translate(Vector3 translation, Space relativeTo = Space.Self)
		{
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 p = localPosition + lr * Vector3.Scale(ls, point);
			return parentT is null ? p : parentT.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 p = (parentT is null ? point : parentT.InverseTransformPoint(point)) - localPosition;
			p = Quaternion.Inverse(lr) * p;
			return new Vector3(ls.x == 0f ? 0f : p.x / ls.x, ls.y == 0f ? 0f : p.y / ls.y, ls.z == 0f ? 0f : p.z / ls.z);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp = default(Vector3))
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, worldUp == Vector3.zero ? Vector3.up : worldUp);
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 ap;
		Vector2 amin = new Vector2(0.5f, 0.5f), amax = new Vector2(0.5f, 0.5f), piv = new Vector2(0.5f, 0.5f);
		Vector2 size = new Vector2(100f, 100f);

		public Vector2 anchoredPosition { get { return ap; } set { ap = value; } }
		public Vector2 anchorMin { get { return amin; } set { amin = value; } }
		public Vector2 anchorMax { get { return amax; } set { amax = value; } }
		public Vector2 pivot { get { return piv; } set { piv = value; } }
		public Vector2 sizeDelta { get { return size; } set { size = value; } }

		public Vector2 offsetMin
		{
			get { return ap - Vector2.Scale(size, piv); }
			set { Vector2 d = value - offsetMin; size -= d; ap += Vector2.Scale(d, Vector2.one - piv); }
		}

		public Vector2 offsetMax
		{
			get { return ap + Vector2.Scale(size, Vector2.one - piv); }
			set { Vector2 d = value - offsetMax; size += d; ap += Vector2.Scale(d, piv); }
		}

		// In local space around the pivot; stretched anchors take their share of the parent's rect.
		public Rect rect
		{
			get
			{
				RectTransform p = parentT as RectTransform;
				Vector2 ps = p is null ? Vector2.zero : p.rect.size;
				Vector2 s = Vector2.Scale(ps, amax - amin) + size;
				return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
			}
		}

		// Where the anchors put the pivot in the parent's local space.
		Vector2 AnchorPoint()
		{
			RectTransform p = parentT as RectTransform;
			if (p is null) return Vector2.zero;
			Rect r = p.rect;
			return new Vector2(r.x + r.width * Mathf.Lerp(amin.x, amax.x, piv.x), r.y + r.height * Mathf.Lerp(amin.y, amax.y, piv.y));
		}

		internal override Vector3 GetLocalPosition() { Vector2 a = AnchorPoint() + ap; return new Vector3(a.x, a.y, lp.z); }
		internal override void SetLocalPosition(Vector3 v) { ap = new Vector2(v.x, v.y) - AnchorPoint(); lp.z = v.z; }
	}
}
