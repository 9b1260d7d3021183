// Stand-in for the Unity engine: Resources (assets the host registered under a path).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			return assets.TryGetValue(path, out List<Object> list) ? list.Select(o => As(o, systemTypeInstance)).FirstOrDefault(o => o != null) : null;
		}

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string prefix = path.TrimEnd('/') + "/";
			return assets.Where(kv => kv.Key == path || kv.Key.StartsWith(prefix))
				.SelectMany(kv => kv.Value).Select(o => As(o, systemTypeInstance)).Where(o => o != null).ToArray();
		}

		/// <summary>A prefab asked for by one of its components' types gives that component.</summary>
		static Object As(Object o, Type type)
		{
			if (type.IsInstanceOfType(o))
				return o;
			return o is GameObject g && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
		}

		/// <summary>
		/// Unity unloads unreferenced assets asynchronously; this stub frees nothing and returns an
		/// operation that is already done.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}
}
