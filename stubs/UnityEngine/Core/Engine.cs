// Stand-in for the Unity engine: the engine's inner workings (component life cycle, messages, the frame
// loop, coroutines, invokes, cloning and destruction). Not a Unity API: internal to this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string methodName;
			internal float time;
			internal float repeat;
		}

		internal class LifeState
		{
			internal bool awoken, started, enabledCalled;
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static readonly ConditionalWeakTable<Component, LifeState> life = new ConditionalWeakTable<Component, LifeState>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
		internal static int loading;
		static readonly List<Component> pendingAwake = new List<Component>();
		static bool endOfFrame;

		static LifeState Life(Component c) { return life.GetOrCreateValue(c); }

		internal static void Reset()
		{
			coroutines.Clear();
			invokes.Clear();
			destroys.Clear();
			pendingAwake.Clear();
			loading = 0;
			foreach (GameObject go in GameObject.All)
				MarkDestroyed(go);
			GameObject.ForgetAll();
		}

		/// <summary>Marks an object and its components destroyed without any message (engine reset).</summary>
		internal static void MarkDestroyed(GameObject go)
		{
			foreach (Component c in go.AllComponents)
				c.destroyed = true;
			go.destroyed = true;
		}

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null)
					break;
			}
			methods[(type, name)] = found;
			return found;
		}

		static object Call(Component c, string name, object arg = null, bool withArg = false)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { withArg ? arg : (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			if (ps.Length == 1 && args[0] != null && !ps[0].ParameterType.IsInstanceOfType(args[0]))
				args = null;
			if (ps.Length == 1 && args == null)
				return null;
			try
			{
				object result = m.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb)
					StartCoroutine(mb, routine, null);
				return result;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
				return null;
			}
		}

		/// <summary>SendMessage to every script on the object; true when one had the method.</summary>
		internal static bool Send(GameObject go, string name, object value)
		{
			if (!go.activeInHierarchy)
				return false;
			bool received = false;
			foreach (Component c in go.AllComponents.OfType<MonoBehaviour>())
			{
				if (c.destroyed || FindMethod(c.GetType(), name) == null)
					continue;
				received = true;
				Call(c, name, value, true);
			}
			return received;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in RequiredTypes(req))
					if (t != null && !t.IsAbstract && go.GetComponent(t) == null)
						AddComponent(go, t);
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = go;
			go.components.Add(c);
			c.EngineAwake();
			// Reset runs on every script added at run time here. Unity calls Reset only in the
			// editor, when a component is first added or reset from the Inspector.
			if (c is MonoBehaviour)
				Call(c, "Reset");
			if (go.isAsset)
				return c;
			if (loading > 0)
				pendingAwake.Add(c);
			else if (go.activeInHierarchy)
				Activate(c);
			return c;
		}

		static IEnumerable<Type> RequiredTypes(RequireComponent req)
		{
			foreach (FieldInfo f in req.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.FieldType == typeof(Type))
					yield return (Type)f.GetValue(req);
		}

		/// <summary>Awake (once) and OnEnable for a component on an active object.</summary>
		static void Activate(Component c)
		{
			if (c.destroyed || c.gameObject.isAsset || !(c is MonoBehaviour mb))
				return;
			LifeState s = Life(c);
			if (!s.awoken)
			{
				s.awoken = true;
				Call(c, "Awake");
			}
			if (mb.enabled && !s.enabledCalled && c.gameObject.activeInHierarchy && !c.destroyed)
			{
				s.enabledCalled = true;
				Call(c, "OnEnable");
			}
		}

		static void Deactivate(Component c)
		{
			if (!(c is MonoBehaviour))
				return;
			LifeState s = Life(c);
			if (s.enabledCalled)
			{
				s.enabledCalled = false;
				Call(c, "OnDisable");
			}
		}

		internal static void FlushPendingAwake()
		{
			while (pendingAwake.Count > 0)
			{
				Component[] batch = pendingAwake.ToArray();
				pendingAwake.Clear();
				foreach (Component c in batch)
					if (!c.destroyed && c.gameObject.activeInHierarchy)
						Activate(c);
			}
		}

		static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.Children)
				foreach (GameObject g in Tree(t.gameObject))
					yield return g;
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset)
				return;
			foreach (GameObject g in Tree(go).ToArray())
			{
				if (g.activeInHierarchy != nowActive)
					continue;
				foreach (Component c in g.AllComponents)
				{
					if (nowActive)
					{
						if (loading > 0)
							pendingAwake.Add(c);
						else
							Activate(c);
					}
					else
					{
						Deactivate(c);
						StopCoroutines(c as MonoBehaviour, r => true);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (b.gameObject == null || b.gameObject.isAsset || !b.gameObject.activeInHierarchy || !(b is MonoBehaviour))
				return;
			if (b.enabled)
			{
				if (loading > 0)
					pendingAwake.Add(b);
				else
					Activate(b);
			}
			else
				Deactivate(b);
		}

		// ---- coroutines and invokes

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			co.stepFrame = Time.frameCount;
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			if (owner == null)
				return;
			foreach (Coroutine co in coroutines.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					more = false;
					co.stack.Clear();
				}
				if (!more)
				{
					if (co.stack.Count > 0)
						co.stack.Pop();
					if (co.stack.Count == 0)
					{
						co.done = true;
						coroutines.Remove(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				co.waitFor = null;
				if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds w)
					co.resumeTime = Time.time + w.seconds;
				else
					co.waitFor = y;
				return;
			}
		}

		static bool Ready(Coroutine co, bool atEndOfFrame)
		{
			if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
				return false;
			object w = co.waitFor;
			if (w is WaitForEndOfFrame)
				return atEndOfFrame && co.endFrame != Time.frameCount;
			if (atEndOfFrame || co.stepFrame == Time.frameCount)
				return false;
			if (w is Coroutine other)
				return other.done;
			if (w is AsyncOperation op)
				return op.isDone;
			return Time.time >= co.resumeTime;
		}

		static void RunCoroutines(bool atEndOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
				if (!co.done && Ready(co, atEndOfFrame))
				{
					co.stepFrame = Time.frameCount;
					if (atEndOfFrame)
						co.endFrame = Time.frameCount;
					Advance(co);
				}
		}

		internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
		{
			invokes.Add(new Invocation { owner = owner, methodName = name, time = Time.time + time, repeat = repeat });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string name)
		{
			invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.methodName == name));
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.owner == null)
				{
					invokes.Remove(i);
					continue;
				}
				if (Time.time < i.time || !invokes.Contains(i))
					continue;
				if (i.repeat > 0f)
					i.time += i.repeat;
				else
					invokes.Remove(i);
				Call(i.owner, i.methodName);
			}
		}

		// ---- the frame

		static IEnumerable<MonoBehaviour> LiveScripts()
		{
			foreach (GameObject g in GameObject.All)
				if (g.activeInHierarchy)
					foreach (Component c in g.AllComponents)
						if (c is MonoBehaviour mb && mb.enabled && !mb.destroyed && Life(c).awoken)
							yield return mb;
		}

		static void Broadcast(string message)
		{
			foreach (MonoBehaviour mb in LiveScripts())
				if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed && FindMethod(mb.GetType(), message) != null)
					Call(mb, message);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveScripts())
			{
				LifeState s = Life(mb);
				if (!s.started && mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed && !DestroyPending(mb))
				{
					s.started = true;
					Call(mb, "Start");
				}
			}
		}

		internal static void Frame(float dt)
		{
			Time.BeginFrame(dt);
			RunStarts();
			// Physics steps once a frame over the frame's own delta time, and FixedUpdate then
			// runs exactly once. Unity runs FixedUpdate zero or more times a frame, each time over
			// a fixed timestep.
			Physics.EngineStep(Time.deltaTime);
			Broadcast("FixedUpdate");
			RunStarts();
			Broadcast("Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (GameObject g in GameObject.All)
				if (g.activeInHierarchy)
					foreach (Component c in g.AllComponents)
						if (!c.destroyed)
							c.EngineTick(Time.deltaTime);
			Broadcast("LateUpdate");
			// OnWillRenderObject goes once a frame to every active object that has a renderer,
			// whether or not it is visible. Unity sends it once for each camera that renders the
			// object, and only when the object is visible.
			foreach (GameObject g in GameObject.All)
				if (g.activeInHierarchy && g.GetComponent<Renderer>() != null)
					Send(g, "OnWillRenderObject", null);
			RunCoroutines(true);
			// Due destructions are carried out only here, after LateUpdate and the end-of-frame
			// coroutines, so those coroutines still find objects destroyed this frame. Unity
			// completes delayed destruction after the update loop and before rendering, which
			// comes ahead of end of frame.
			RunDestroys();
			Input.EngineEndFrame();
			PlayerPrefs.Flush();
		}

		// ---- destruction

		internal static void ScheduleDestroy(Object obj, float t) { destroys.Add((obj, Time.time + t)); }

		/// <summary>A script destroyed this frame, itself or its object, never starts.</summary>
		static bool DestroyPending(Component c)
		{
			return destroys.Any(d => d.time <= Time.time && (d.obj == c || d.obj == c.gameObject));
		}

		static void RunDestroys()
		{
			foreach (var d in destroys.ToArray())
				if (d.time <= Time.time)
				{
					destroys.Remove(d);
					if (d.obj)
						DestroyNow(d.obj);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
			{
				foreach (GameObject g in Tree(go).Reverse().ToArray())
				{
					foreach (Component c in g.AllComponents)
						DestroyComponent(c);
					g.destroyed = true;
					GameObject.Forget(g);
				}
				go.transform.Detach();
			}
			else if (obj is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Deactivate(c);
			StopCoroutines(c as MonoBehaviour, r => true);
			CancelInvokes(c as MonoBehaviour, null);
			if (c is MonoBehaviour && Life(c).awoken)
				Call(c, "OnDestroy");
			c.destroyed = true;
		}

		// ---- cloning

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original is GameObject go)
				return CloneTree(go, position, rotation);
			if (original is Component comp)
			{
				GameObject copy = CloneTree(comp.gameObject, position, rotation);
				int index = comp.gameObject.components.IndexOf(comp);
				return copy.components[index];
			}
			var clone = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, clone, new Dictionary<Object, Object>(), true);
			clone.name = original.name + "(Clone)";
			clone.OnCloned(original);
			return clone;
		}

		static GameObject CloneTree(GameObject source, Vector3? position, Quaternion? rotation)
		{
			var map = new Dictionary<Object, Object>();
			loading++;
			GameObject copy;
			try
			{
				copy = CopyObject(source, null, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c && !(c is Transform))
					{
						CopyFields(c, pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
						((Component)pair.Value).OnCloned(c);
					}
				copy.name = source.name + "(Clone)";
				if (position.HasValue)
					copy.transform.position = position.Value;
				if (rotation.HasValue)
					copy.transform.rotation = rotation.Value;
			}
			finally
			{
				loading--;
			}
			if (loading == 0)
				FlushPendingAwake();
			return copy;
		}

		static GameObject CopyObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentKeepLocal(parent);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.AllComponents)
			{
				if (c is Transform)
					continue;
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
				cc.EngineAwake();
				pendingAwake.Add(cc);
			}
			foreach (Transform child in source.transform.Children)
				CopyObject(child.gameObject, copy.transform, map);
			return copy;
		}

		static bool Serialized(FieldInfo f, bool all)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized)
				return false;
			// A backing field is never copied unless every field is copied. Unity does serialize
			// an auto-property's backing field that is marked with field: SerializeField.
			return all || (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.Name.EndsWith("k__BackingField");
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!Serialized(f, all))
						continue;
					object v = CopyValue(f.GetValue(from), map, all);
					if (v != Skip)
						f.SetValue(to, v);
				}
		}

		static readonly object Skip = new object();

		static object Real(object v) { return v == Skip ? null : v; }

		static object CopyValue(object v, Dictionary<Object, Object> map, bool all)
		{
			// A null field stays null in the copy. For a plain serialized field of a custom
			// serializable class, Unity keeps no null and gives the clone a new instance.
			if (v == null)
				return null;
			if (v is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = v.GetType();
			// Delegates are handed to the copy as they are, so the copy shares their targets.
			// Unity does not serialize delegate fields, so a clone there does not receive them.
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate)
				return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Real(CopyValue(a.GetValue(i), map, all)), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
					list.Add(Real(CopyValue(e, map, all)));
				return list;
			}
			if (t.IsValueType)
			{
				if (t.Assembly == typeof(Object).Assembly || t.IsPrimitive)
					return v;
				object boxed = Activator.CreateInstance(t);
				CopyFields(v, boxed, map, all);
				return boxed;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(t, true);
				CopyFields(v, copy, map, all);
				return copy;
			}
			return all ? v : Skip;
		}
	}
}
