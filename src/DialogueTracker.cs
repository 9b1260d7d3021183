using UnityEngine;

public class DialogueTracker : MonoBehaviour {
	public delegate void YesCallback();
	private YesCallback m_yesCallback;
	private bool m_isUp;

	/// <summary>
	/// The flag is set before activating because OnEnable and Update hide the object whenever it is
	/// false.
	/// </summary>
	public void SetActive(){
		m_isUp = true;
		gameObject.SetActive(true);
	}

	public void SetYesCallback(YesCallback callback){
		m_yesCallback = callback;
	}
	
	public void Yes(){
		m_yesCallback();
	}

	void Awake(){
		GameObject go = GameObject.Find("GameFlow");
		if(go!=null){
			go.GetComponent<GameFlow>().RegisterDialogue(this);
		}
	}
	void OnEnable(){
		if(!m_isUp){
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Any deactivation clears the flag, so the dialog stays hidden until SetActive is called
	/// again.
	/// </summary>
	void OnDisable(){
		m_isUp = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!m_isUp)//I don't want the thing to be showed up automatically by using gameflow
						gameObject.SetActive(false);
				else
						gameObject.SetActive(true);
	}
}
