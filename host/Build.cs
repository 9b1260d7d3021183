using System;
using UnityEngine;

namespace GameHost
{
	/// <summary>Small helpers to put scene objects together, as the scene files would hold them.</summary>
	public static class Build
	{
		public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
		{
			var go = new GameObject(name);
			if (parent != null)
				go.transform.parent = parent.transform;
			go.transform.localPosition = new Vector3(x, y, z);
			return go;
		}

		public static T Add<T>(this GameObject go, Action<T> set = null) where T : Component
		{
			T c = go.AddComponent<T>();
			set?.Invoke(c);
			return c;
		}

		/// <summary>A blank placeholder sprite or model: a renderer with a material of its own.</summary>
		public static MeshRenderer Sprite(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
		{
			return Obj(name, parent, x, y, z).Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name });
		}

		public static SpriteText Label(string name, GameObject parent, string text = "")
		{
			return Obj(name, parent).Add<SpriteText>(t => t.Text = text);
		}

		/// <summary>A button whose tap calls method on script.</summary>
		public static UIButton Button(string name, GameObject parent, MonoBehaviour script, string method)
		{
			GameObject go = Obj(name, parent);
			go.Add<MeshRenderer>(r => r.sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name });
			return go.Add<UIButton>(b =>
			{
				b.scriptWithMethodToInvoke = script;
				b.methodToInvoke = method;
			});
		}

		/// <summary>A placeholder clip: no sound, only a length.</summary>
		public static AudioClip Clip(string name, float length) { return new AudioClip { name = name, length = length }; }
	}
}
