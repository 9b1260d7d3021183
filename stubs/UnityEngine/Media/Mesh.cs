// Stand-in for the Unity engine: Mesh and BoneWeight (the mesh arrays are kept; nothing is drawn).
namespace UnityEngine
{
	/// <summary>
	/// Keeps a mesh's arrays and reads them back as copies, as Unity does. Unlike Unity, no array
	/// is checked against the vertex count, so triangles that point past the vertices are kept
	/// without an error.
	/// </summary>
	public struct BoneWeight
	{
		public int boneIndex0 { get; set; }
		public int boneIndex1 { get; set; }
		public int boneIndex2 { get; set; }
		public int boneIndex3 { get; set; }
		public float weight0 { get; set; }
		public float weight1 { get; set; }
		public float weight2 { get; set; }
		public float weight3 { get; set; }
	}

	/// <summary>Each array reads back as a copy of what was set (empty until then).</summary>
	public class Mesh : Object
	{
		Vector3[] vertexArray = new Vector3[0];
		Vector3[] normalArray = new Vector3[0];
		Vector2[] uvArray = new Vector2[0];
		int[] triangleArray = new int[0];
		BoneWeight[] boneWeightArray = new BoneWeight[0];
		Matrix4x4[] bindposeArray = new Matrix4x4[0];

		public Mesh()
		{
			name = string.Empty;
		}

		public Vector3[] vertices
		{
			get { return (Vector3[])vertexArray.Clone(); }
			set { vertexArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])normalArray.Clone(); }
			set { normalArray = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv
		{
			get { return (Vector2[])uvArray.Clone(); }
			set { uvArray = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}

		public int[] triangles
		{
			get { return (int[])triangleArray.Clone(); }
			set { triangleArray = value != null ? (int[])value.Clone() : new int[0]; }
		}

		public BoneWeight[] boneWeights
		{
			get { return (BoneWeight[])boneWeightArray.Clone(); }
			set { boneWeightArray = value != null ? (BoneWeight[])value.Clone() : new BoneWeight[0]; }
		}

		public Matrix4x4[] bindposes
		{
			get { return (Matrix4x4[])bindposeArray.Clone(); }
			set { bindposeArray = value != null ? (Matrix4x4[])value.Clone() : new Matrix4x4[0]; }
		}
	}
}
