// Stand-in for the Unity engine: Object, the base of every engine object (identity, Unity's null
// semantics for destroyed objects, Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;

		string nameValue;

		public string name { get { return GetName(); } set { SetName(value); } }

		internal virtual string GetName() { return nameValue; }
		internal virtual void SetName(string value) { nameValue = value; }

		public int GetInstanceID() { return id; }

		/// <summary>
		/// Unity writes the type with its namespace, as in "Cube (UnityEngine.GameObject)"; this
		/// stub writes only the short type name, as in "Cube (GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		static bool IsNull(Object o) { return ((object)o) == null || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return id; }

		/// <summary>Called on a clone made by Instantiate, after its fields were copied from source.</summary>
		protected internal virtual void OnCloned(Object source) { }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
				return;
			Engine.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.persistent = true;
		}

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object[] FindObjectsOfType(Type type)
		{
			if (type == typeof(GameObject))
				return GameObject.All.Where(g => g.activeInHierarchy).ToArray();
			return GameObject.All.Where(g => g.activeInHierarchy)
				.SelectMany(g => g.AllComponents).Where(c => type.IsInstanceOfType(c)).ToArray<Object>();
		}

		public static Object[] FindSceneObjectsOfType(Type type) { return FindObjectsOfType(type); }

		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}
}
