namespace Squid.Anim
{
	/// <summary>
	/// A leaf of a blend tree: the animation name, the layer it asks for (null for the caller's
	/// default) and its weight, which is the product of the weights on its path from the root.
	/// </summary>
	public class Influence
	{
		private readonly string name;
		private readonly int? layer;
		private readonly float weight;

		public Influence(string name, int? layer, float weight)
		{
			this.name = name;
			this.layer = layer;
			this.weight = weight;
		}

		public string Name
		{
			get { return this.name; }
		}

		public int? Layer
		{
			get { return this.layer; }
		}

		public float Weight
		{
			get { return this.weight; }
		}
	}
}
