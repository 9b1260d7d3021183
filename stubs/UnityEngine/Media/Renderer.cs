// Stand-in for the Unity engine: the renderers (they hold their materials and flags; nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of every renderer. sharedMaterial(s) are the materials as assigned; material(s) give
	/// this renderer its own copies the first time they are read ("name (Instance)"), as the engine
	/// does, so changing them leaves the other users of the shared material alone. With no material
	/// at all, material gives a new blank one.
	/// </summary>
	public abstract class Renderer : Component
	{
		Material[] materialSlots = new Material[0];
		readonly HashSet<Material> ownCopies = new HashSet<Material>();

		public bool enabled { get; set; } = true;

		/// <summary>Nothing is culled: an enabled renderer on an active object counts as seen.</summary>
		public bool isVisible
		{
			get { return enabled && gameObject.activeInHierarchy; }
		}

		/// <summary>There is no mesh to measure: an empty box at the object's position.</summary>
		public Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Material sharedMaterial
		{
			get { return materialSlots.Length > 0 ? materialSlots[0] : null; }
			set
			{
				if (materialSlots.Length == 0)
				{
					materialSlots = new Material[1];
				}
				materialSlots[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])materialSlots.Clone(); }
			set { materialSlots = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		public Material material
		{
			get
			{
				if (materialSlots.Length == 0)
				{
					materialSlots = new Material[1];
				}
				materialSlots[0] = OwnCopy(materialSlots[0]);
				return materialSlots[0];
			}
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < materialSlots.Length; i++)
				{
					materialSlots[i] = OwnCopy(materialSlots[i]);
				}
				return (Material[])materialSlots.Clone();
			}
		}

		Material OwnCopy(Material shared)
		{
			if (shared != null && ownCopies.Contains(shared))
			{
				return shared;
			}
			Material copy;
			if (shared != null)
			{
				copy = new Material(shared);
				copy.name = shared.name + " (Instance)";
			}
			else
			{
				copy = new Material((Shader)null);
			}
			ownCopies.Add(copy);
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public bool updateWhenOffscreen { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		/// <summary>Seconds a trail point lasts.</summary>
		public float time { get; set; } = 5f;
	}
}
