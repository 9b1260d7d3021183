// Stand-in for the Unity engine: Material and Shader (shader properties are stored by name and read back).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

		/// <summary>The shader of that name; the same object for the same name.</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!shaders.TryGetValue(name, out shader))
			{
				shader = new Shader { name = name };
				shaders[name] = shader;
			}
			return shader;
		}
	}

	/// <summary>
	/// A material has a property once a value was given to it (Set*, color, mainTexture, or a copy
	/// of a material that had it); HasProperty tells which. Reading a property it lacks gives the
	/// type's zero value.
	/// </summary>
	public class Material : Object
	{
		const string ColorProperty = "_Color";
		const string MainTextureProperty = "_MainTex";

		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		Material()
		{
			name = string.Empty;
		}

		public Material(Shader shader) : this()
		{
			this.shader = shader;
		}

		public Material(Material source) : this()
		{
			CopyFrom(source);
		}

		public Shader shader { get; set; }

		public Color color
		{
			get { return GetColor(ColorProperty); }
			set { SetColor(ColorProperty, value); }
		}

		public Texture mainTexture
		{
			get
			{
				object value;
				return properties.TryGetValue(MainTextureProperty, out value) ? value as Texture : null;
			}
			set { properties[MainTextureProperty] = value; }
		}

		public bool HasProperty(string propertyName)
		{
			return properties.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color)
		{
			properties[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			object value;
			properties.TryGetValue(propertyName, out value);
			if (value is Color)
			{
				return (Color)value;
			}
			if (value is Vector4)
			{
				Vector4 v = (Vector4)value;
				return new Color(v.x, v.y, v.z, v.w);
			}
			return Color.clear;
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			properties[propertyName] = vector;
		}

		public Vector4 GetVector(string propertyName)
		{
			object value;
			properties.TryGetValue(propertyName, out value);
			if (value is Vector4)
			{
				return (Vector4)value;
			}
			if (value is Color)
			{
				Color c = (Color)value;
				return new Vector4(c.r, c.g, c.b, c.a);
			}
			return Vector4.zero;
		}

		public void SetFloat(string propertyName, float value)
		{
			properties[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			object value;
			properties.TryGetValue(propertyName, out value);
			return value is float ? (float)value : 0f;
		}

		protected internal override void OnCloned(Object source)
		{
			properties.Clear();
			foreach (KeyValuePair<string, object> property in ((Material)source).properties)
			{
				properties[property.Key] = property.Value;
			}
		}

		void CopyFrom(Material source)
		{
			shader = source.shader;
			name = source.name;
			OnCloned(source);
		}
	}
}
