// Stand-in for the publisher's ad bridge AriesGame: showShipin shows an ad video. No ad plays here: it records
// that it was asked and logs a line.
using UnityEngine;

public class AriesGame : PersistentManager<AriesGame>
{
	public bool shown;

	public void showShipin()
	{
		shown = true;
		Debug.Log("AriesGame: video ad asked; no ad plays");
	}
}
