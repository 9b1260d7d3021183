// Stand-in for the Unity engine: Host, the one non-Unity entry. The host program (and the tests) use it to
// register scenes and resources, build objects as a scene would, step frames and reset the engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>Gives the builder of a scene by name (null when there is no such scene).</summary>
		public static Func<string, Action> SceneBuilder;
		public static float FrameTime = 1f / 30f;
		static readonly List<string> loaded = new List<string>();
		static readonly List<(string name, bool additive, AsyncOperation op)> pendingLoads = new List<(string, bool, AsyncOperation)>();

		public static IEnumerable<string> LoadedScenes { get { return loaded.ToArray(); } }

		/// <summary>Forgets every object, scene, resource and timer; PlayerPrefs are read from prefsFile (null: none kept).</summary>
		public static void Reset(string prefsFile)
		{
			Engine.Reset();
			Time.Reset();
			foreach (Object asset in Resources.assets.Values.SelectMany(l => l))
				if (asset is GameObject go)
					foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
						Engine.MarkDestroyed(t.gameObject);
				else
					asset.destroyed = true;
			Resources.assets.Clear();
			loaded.Clear();
			pendingLoads.Clear();
			SceneBuilder = null;
			Physics.EngineReset();
			Random.EngineReset();
			Input.EngineReset();
			Screen.EngineReset();
			RenderSettings.EngineReset();
			GUI.EngineReset();
			Gizmos.EngineReset();
			PlayerPrefs.Open(prefsFile);
			Application.EngineLoadLevel = RequestLoad;
		}

		/// <summary>Runs build as a scene load does: objects made inside are awoken together at its end.</summary>
		public static void Build(Action build)
		{
			Engine.loading++;
			try
			{
				build();
			}
			finally
			{
				Engine.loading--;
			}
			if (Engine.loading == 0)
				Engine.FlushPendingAwake();
		}

		/// <summary>Makes a prefab or asset loadable by Resources.Load(path); a GameObject leaves the scene.</summary>
		public static T RegisterResource<T>(string path, T asset) where T : Object
		{
			if (asset is GameObject go)
				MakeAsset(go);
			if (!Resources.assets.TryGetValue(path, out List<Object> list))
				Resources.assets[path] = list = new List<Object>();
			list.Add(asset);
			return asset;
		}

		/// <summary>Takes a GameObject tree out of the scene: it is a prefab, never awoken or updated.</summary>
		public static GameObject MakeAsset(GameObject go)
		{
			go.isAsset = true;
			GameObject.Forget(go);
			foreach (Transform child in go.transform.Children)
				MakeAsset(child.gameObject);
			return go;
		}

		/// <summary>Finds a scene object, active or not, by name or by the end of its path ("/" first: the whole path).</summary>
		public static GameObject Find(string path)
		{
			bool rooted = path.StartsWith("/");
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in GameObject.All.Where(g => g.name == parts[parts.Length - 1]))
			{
				Transform t = go.transform;
				int i = parts.Length - 1;
				while (i > 0 && t.parent != null && t.parent.gameObject.name == parts[i - 1])
				{
					t = t.parent;
					i--;
				}
				if (i == 0 && (!rooted || t.parent == null))
					return go;
			}
			return null;
		}

		static AsyncOperation RequestLoad(string name, bool additive)
		{
			var op = new AsyncOperation();
			if (SceneBuilder?.Invoke(name) == null)
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return op;
			}
			pendingLoads.Add((name, additive, op));
			return op;
		}

		/// <summary>Loads a scene now, as the engine does at the start of the frame after LoadLevel.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			Action build = SceneBuilder?.Invoke(name);
			if (build == null)
				throw new ArgumentException("no scene " + name);
			if (!additive)
			{
				foreach (GameObject go in GameObject.All.Where(g => g.transform.parent == null && !g.persistent).ToArray())
					Engine.DestroyNow(go);
				loaded.Clear();
				Time.LevelLoaded();
			}
			loaded.Add(name);
			Build(build);
			if (!additive)
				foreach (GameObject go in GameObject.All.ToArray())
					go.SendMessage("OnLevelWasLoaded", 0, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Advances the given number of frames of FrameTime seconds.</summary>
		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
			{
				foreach (var load in pendingLoads.ToArray())
				{
					pendingLoads.Remove(load);
					LoadScene(load.name, load.additive);
					load.op.progress = 1f;
					load.op.isDone = true;
				}
				Engine.Frame(FrameTime);
			}
		}
	}
}
