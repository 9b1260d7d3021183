using UnityEngine;

namespace GameHost
{
	/// <summary>
	/// What the menu scene wires into a button with no script of the game behind it: a tap brings in the
	/// named panel of "ScreenMan".
	/// </summary>
	public class PanelLink : MonoBehaviour
	{
		public string panel;

		void Go()
		{
			GameObject.Find("ScreenMan").GetComponent<UIPanelManager>().BringIn(panel);
		}
	}
}
