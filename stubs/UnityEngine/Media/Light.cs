// Stand-in for the Unity engine: Light (its colour is kept; nothing is lit).
namespace UnityEngine
{
	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
