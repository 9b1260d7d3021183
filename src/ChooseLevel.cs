/*
 * Stores a level number and copies it to MetaGame.currentLevel when clicked.
 */
using UnityEngine;

public class ChooseLevel : MonoBehaviour {
	private int m_level;

	public void SetLevel(int level) { m_level = level; }

	public void Click(){
		Debug.Log ("----------click--------");
		MetaGame.currentLevel = m_level;
	}
}
