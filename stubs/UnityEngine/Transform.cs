// Stand-in for the Unity engine (UnityEngine): Transform (hierarchy in order, local and world position, rotation, scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentField;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentField))
			{
				return;
			}
			Vector3 wp = position;
			Vector3 ws = lossyScale;
			Quaternion wr = rotation;
			parentField?.children.Remove(this);
			parentField = p;
			p?.children.Add(this);
			if (worldPositionStays)
			{
				rotation = wr;
				position = wp;
				var ps = p is null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (p is not null && p.go.isAsset)
			{
				foreach (var t in GetComponentsInChildren<Transform>(true))
				{
					t.go.isAsset = true;
				}
			}
			Engine.Wake(new[] { go });
		}
		static float Div(float a, float b)
		{
			return b == 0 ? 0 : a / b;
		}

		public Transform root
		{
			get
			{
				var t = this;
				while (t.parentField is not null)
				{
					t = t.parentField;
				}
				return t;
			}
		}
		public int childCount
		{
			get { return children.Count; }
		}
		public Transform GetChild(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException from the list in this stub,
			// while Unity throws a UnityException for a child out of bounds.
			return children[index];
		}
		// By index, as the engine enumerates: a child removed on the way shifts the next one past the index.
		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
			{
				yield return children[i];
			}
		}
		public int GetSiblingIndex()
		{
			return parentField is null ? Engine.SceneRoots().IndexOf(go) : parentField.children.IndexOf(this);
		}
		public bool IsChildOf(Transform p)
		{
			for (var t = this; t is not null; t = t.parentField)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		// Finds a descendant by a path of names separated by '/'.
		public Transform Find(string path)
		{
			var t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children)
				{
					if (c.go.name == part)
					{
						next = c;
						break;
					}
				}
				if (next is null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}
		public Transform FindChild(string path)
		{
			return Find(path);
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentField is null ? v : parentField.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = Quaternion.Inverse(localRotation) * ((parentField is null ? p : parentField.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}

		public Vector3 position
		{
			get { return parentField is null ? localPosition : parentField.TransformPoint(localPosition); }
			set { localPosition = parentField is null ? value : parentField.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentField is null ? localRotation : parentField.rotation * localRotation; }
			set { localRotation = parentField is null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}
		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}
		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}
		public Vector3 lossyScale
		{
			get { return parentField is null ? localScale : Vector3.Scale(parentField.lossyScale, localScale); }
		}
		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}
	}
}
