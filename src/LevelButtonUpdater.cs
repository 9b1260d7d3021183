/*
 * Numbers the buttons in order from 1 and passes each number, plus the shared click sound, to that
 * button's ChooseLevel and LevelButtonController.
 */
using UnityEngine;

public class LevelButtonUpdater : MonoBehaviour
{
	public GameObject[] buttons;
	public AudioSource soundOnClick;
	
	// Use this for initialization
	void Start ()
	{	
		int len = buttons.Length;
		for(int i = 0; i < len; i++)
		{
			buttons[i].GetComponentInChildren<UIButton>().Text = "" + (i + 1);
			buttons[i].GetComponentInChildren<ChooseLevel>().SetLevel(i + 1);
			buttons[i].GetComponentInChildren<LevelButtonController>().SetLevel(i + 1, soundOnClick);
		}
	}
}
