namespace Squid.Anim
{
	/// <summary>
	/// One choice in a Blender: an animation name, or a child Blender whose weights are multiplied
	/// by this node's weight. A layer given here is used by the leaves below that name none of
	/// their own, and a weight given here is the node's weight before any choice and after Reset
	/// (0 when none is given).
	/// </summary>
	public class BlendNode
	{
		private readonly string name;
		private readonly Blender child;
		private readonly int? layer;
		private readonly float? weight;

		public BlendNode(string name, Blender child = null, int? layer = null, float? weight = null)
		{
			this.name = name;
			this.child = child;
			this.layer = layer;
			this.weight = weight;
		}

		public string Name
		{
			get { return this.name; }
		}

		public Blender Child
		{
			get { return this.child; }
		}

		public int? Layer
		{
			get { return this.layer; }
		}

		public float? Weight
		{
			get { return this.weight; }
		}
	}
}
