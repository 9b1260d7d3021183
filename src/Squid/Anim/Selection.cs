namespace Squid.Anim
{
	/// <summary>
	/// A node of a Blender chosen with a given weight.
	/// </summary>
	public class Selection
	{
		private readonly string name;
		private readonly float weight;

		public Selection(string name, float weight)
		{
			this.name = name;
			this.weight = weight;
		}

		public string Name
		{
			get { return this.name; }
		}

		public float Weight
		{
			get { return this.weight; }
		}
	}
}
