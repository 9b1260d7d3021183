// Stand-in for the Unity engine: GameObject (components, activation, tags, layers, Find, messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		static readonly List<GameObject> all = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal bool persistent;
		internal bool isAsset;
		bool activeSelfValue = true;

		/// <summary>The live (scene) objects, in creation order.</summary>
		internal static IEnumerable<GameObject> All { get { return all.ToArray(); } }
		internal IEnumerable<Component> AllComponents { get { return components.ToArray(); } }

		public Transform transform { get; private set; }
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is kept as the layer here. Unity accepts only 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			if (!asset)
				all.Add(this);
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		internal static void Forget(GameObject go) { all.Remove(go); }
		internal static void ForgetAll() { all.Clear(); }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue)
					return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
				return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			if (was != activeInHierarchy)
				Engine.ActivationChanged(this, !was);
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform child in transform.Children)
				child.gameObject.SetActiveRecursively(state);
			SetActive(state);
		}

		/// <summary>
		/// This is a plain string comparison, so a tag that is not defined simply gives false.
		/// Unity also logs an error for a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type); }

		public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }

		IEnumerable<GameObject> Tree(bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				yield break;
			yield return this;
			foreach (Transform child in transform.Children)
				foreach (GameObject g in child.gameObject.Tree(includeInactive))
					yield return g;
		}

		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

		public Component GetComponentInChildren(Type type)
		{
			return Tree(false).Select(g => g.GetComponent(type)).FirstOrDefault(c => c != null);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.activeInHierarchy ? t.gameObject.GetComponent(type) : null;
				if (c != null)
					return c;
			}
			return null;
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0], rest = path.Substring(first.Length).TrimStart('/');
				foreach (GameObject root in all.Where(g => g.transform.parent == null && g.name == first && g.activeInHierarchy))
				{
					Transform t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		/// <summary>
		/// A tag that is not defined gives null in this stub. Unity throws for a tag that is not
		/// defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in Tree(false).ToArray())
				received |= Engine.Send(g, methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			for (Transform t = transform; t != null; t = t.parent)
				received |= Engine.Send(t.gameObject, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
