// Stand-in for the Unity engine: TextAsset (a text file loaded as a resource).
namespace UnityEngine
{
	public class TextAsset : Object
	{
		TextAsset()
		{
		}

		/// <summary>Made by the host for each text resource it registers.</summary>
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}
}
