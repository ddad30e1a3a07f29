// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects and components, with the engine's
// rules for destroyed objects, copies (Instantiate) and the serialized fields that a scene would fill.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		[SerializeField] string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o) { Engine.DestroyLater(o); }
		public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (go != null) go.transform.root.gameObject.persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type t)
		{
			foreach (Object o in Engine.Find(t)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.Find(typeof(T)).ConvertAll(o => (T)o).ToArray(); }

		/// <summary>
		/// Copies the whole game object of original with its children and components; the copy's references to the
		/// original's own parts point at the copied parts, as the engine's Instantiate does.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject src = original is Component ? ((Component)(Object)original).gameObject : (GameObject)(Object)original;
			var map = new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			Engine.suspended++;
			GameObject copy = Clone(src, map, pairs);
			copy.name = src.name + "(Clone)";
			foreach (var p in pairs) Serialization.Copy(p.Key, p.Value, map);
			Engine.suspended--;
			Engine.Refresh(copy);
			return (T)map[original];
		}

		static GameObject Clone(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name);
			go.active = src.active;
			map[src] = go;
			for (int i = 0; i < src.components.Count; i++)
			{
				Component c = i == 0 ? go.components[0] : (Component)Activator.CreateInstance(src.components[i].GetType(), true);
				if (i > 0) go.Attach(c);
				map[src.components[i]] = c;
				pairs.Add(new KeyValuePair<Component, Component>(src.components[i], c));
			}
			foreach (Transform child in src.transform.children.ToArray())
			{
				Clone(child.gameObject, map, pairs).transform.SetParent(go.transform);
			}
			return go;
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		internal bool persistent;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			// Every new game object gets a RectTransform here, where Unity gives a plain Transform
			// to an object made with new GameObject.
			Attach(new RectTransform());
			Engine.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			Serialization.Fill(c, 0);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type t)
		{
			foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
			}
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			Engine.Refresh(this);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.FindAll(c => c is T && c).ConvertAll(c => (T)(object)c).ToArray(); }

		public Component GetComponent(Type t)
		{
			foreach (Component c in components)
			{
				if (t.IsInstanceOfType(c) && c) return c;
			}
			return null;
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				// Scripts of an inactive game object get the message here too, while Unity sends
				// no message to inactive objects.
				received |= c is MonoBehaviour && Engine.Call((MonoBehaviour)c, methodName);
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		public T GetComponentInParent<T>()
		{
			// A component on an inactive object in the chain is returned here, while Unity by
			// default returns only components on active game objects.
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (go != null) Engine.Refresh(go);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && go.activeInHierarchy; } }
	}

	/// <summary>
	/// The serialized fields of a component: public or [SerializeField], not [NonSerialized]. Fill gives null ones the
	/// values a scene would hold (a new [Serializable] object, an empty array or list, an empty string); Copy copies them
	/// from one component to another.
	/// </summary>
	static class Serialization
	{
		static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (; t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
				}
			}
		}

		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(o.GetType()))
			{
				object v = f.GetValue(o);
				Type t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) v = string.Empty;
					else if (t.IsArray && t.GetArrayRank() == 1) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
					{
						v = Activator.CreateInstance(t);
						Fill(v, depth + 1);
					}
					if (v != null) f.SetValue(o, v);
				}
			}
		}

		internal static void Copy(Component src, Component dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType()))
			{
				f.SetValue(dst, Remap(f.GetValue(src), map));
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
			Array a = v as Array;
			if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList l = v as IList;
			if (l != null && v.GetType().IsGenericType && typeof(Object).IsAssignableFrom(v.GetType().GetGenericArguments()[0]))
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in l) copy.Add(Remap(e, map));
				return copy;
			}
			// An array or list of values that are not Objects, and a nested [Serializable] object,
			// go to the copy as the same instance, so the original and the copy share it; Unity's
			// Instantiate gives the copy its own data and remaps the Object references inside it.
			return v;
		}
	}
}
