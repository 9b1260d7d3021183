/*
 * Deactivates every chest in Awake, then reactivates one chosen at random.
 */
using UnityEngine;

public class TreasureChestActivator : MonoBehaviour {
	
	public GameObject[] chests;
	
	void Awake() {
		foreach(GameObject go in chests) {
			go.SetActive(false);
		}
		
		// Integer Random.Range excludes its maximum, so any index from 0 to Length−1 can be
		// picked.
		chests[Random.Range(0, chests.Length)].SetActive(true);
	}
}
