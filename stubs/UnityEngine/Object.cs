// Stand-in for the Unity engine (UnityEngine): Object (null semantics of destroyed objects, Instantiate, Destroy) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objName = "";
		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}
		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
		public override bool Equals(object o)
		{
			return o is Object ob ? this == ob : o == null && destroyed;
		}
		public override int GetHashCode()
		{
			return id;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a);
			bool bn = IsNull(b);
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}
		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Clone(original);
		}

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0);
		}
		public static void Destroy(Object obj, float t)
		{
			if (obj)
			{
				Engine.ScheduleDestroy(obj, t);
			}
		}
		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				Engine.DestroyNow(obj);
			}
		}
		public static void DontDestroyOnLoad(Object obj)
		{
			var go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go)
			{
				// Here a child object marks its root as kept; Unity accepts only root GameObjects
				// and logs a warning for any other object.
				go.transform.root.gameObject.keepOnLoad = true;
			}
		}
	}

	// Deep copy of objects and hierarchies (Object.Instantiate).
	static class Cloner
	{
		internal static Object Clone(Object original)
		{
			if (!original)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			var srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo is null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				var m = new Dictionary<object, object>();
				CopyFields(original, copy, m);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.suspend++;
			try
			{
				root = CopyTree(srcGo, map);
				foreach (var kv in new List<KeyValuePair<object, object>>(map))
				{
					if (kv.Key is Component c && !(c is Transform))
					{
						CopyFields(c, kv.Value, map);
					}
				}
				root.name = srcGo.name + "(Clone)";
			}
			finally
			{
				Engine.suspend--;
			}
			Engine.Wake(new[] { root });
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name) { tag = src.tag };
			go.activeSelfField = src.activeSelf;
			map[src] = go;
			map[src.transform] = go.transform;
			var st = src.transform;
			var dt = go.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform)
				{
					continue;
				}
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				if (c is Behaviour b)
				{
					((Behaviour)nc).enabledField = b.enabledField;
				}
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in st)
			{
				CopyTree(child.gameObject, map).transform.SetParent(dt, false);
			}
			return go;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// The serialized fields: public or [SerializeField], not static, readonly or [NonSerialized]; all fields of engine types.
		static FieldInfo[] Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var fs))
			{
				return fs;
			}
			var list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine";
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsLiteral))
					{
						list.Add(f);
					}
				}
			}
			return fieldCache[type] = list.ToArray();
		}

		internal static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (var f in Fields(src.GetType()))
			{
				if (Convert(f.GetValue(src), f.FieldType, map, out var v))
				{
					f.SetValue(dst, v);
				}
			}
		}

		static bool Skipped(Type t)
		{
			return typeof(Delegate).IsAssignableFrom(t) || (t.Namespace != null && t.Namespace.StartsWith("System")
				&& !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && typeof(IEnumerable).IsAssignableFrom(t) && t != typeof(string));
		}

		// Converts one serialized value for the copy; false: leave the new object's own value.
		static bool Convert(object v, Type declared, Dictionary<object, object> map, out object result)
		{
			result = v;
			if (v == null)
			{
				return !Skipped(declared);
			}
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType)
			{
				return true;
			}
			if (v is Object o)
			{
				if (map.TryGetValue(o, out var m))
				{
					result = m;
				}
				return true;
			}
			if (Skipped(t))
			{
				return false;
			}
			if (map.TryGetValue(v, out var done))
			{
				result = done;
				return true;
			}
			if (v is Array a)
			{
				var et = t.GetElementType();
				var na = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					Convert(a.GetValue(i), et, map, out var e);
					na.SetValue(e, i);
				}
				result = na;
				return true;
			}
			if (v is IList list && t.IsGenericType)
			{
				var et = t.GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var x in list)
				{
					Convert(x, et, map, out var e);
					nl.Add(e);
				}
				result = nl;
				return true;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true)
			{
				var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is null
					? System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
				// Because each copy is recorded in map, two fields that share one [Serializable]
				// instance still share a single copy; Unity serializes such classes by value, so
				// its clone gets separate copies.
				map[v] = copy;
				CopyFields(v, copy, map);
				result = copy;
				return true;
			}
			// Any other class instance stays shared between the original and the copy; Unity does
			// not serialize fields of such types, so its clone keeps the value the new object
			// starts with.
			return true;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(params Type[] types)
		{
			this.types = types;
		}
		public Type[] types;
	}
	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute
	{
	}
	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menu)
		{
		}
	}
}
