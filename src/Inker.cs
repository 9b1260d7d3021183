/*
 * Runs the squid's ink ability. Ink() checks for a full reservoir and the learned flag stored in
 * PlayerPrefs, fires the first inkball and arms a burst. Update drains the reservoir during a
 * burst and refills it otherwise, firing the remaining squirts at INK_TIME_GAP intervals. One
 * watch-time after inking, it leaves the camera's feature mode unless the predator is currently
 * inked.
 */
using UnityEngine;

public class Inker : MonoBehaviour
{
	public GameObject inkType;

	private const float INK_WATCH_TIME = 1f;
	private const float INK_UNWATCH_TIME = 0f;
	private const float MAX_LOOK_COEFF = 0.5f;
	private const float MIN_RESERVOIR_TO_INK = 1f;
	private const float INK_LOSS_RATE = 2.0f;

	public float INK_TIME_GAP = 0.1f;
	public int INK_SQUIRTS = 5;
	public float SQUIRT_VELOCITY = -2.0f;
	public float INK_GAIN_RATE = 0.5f;

	private float m_inkReservoir = 1.0f;
	private float m_inkTime;
	private GameObject m_lastInkball;
	private float m_nextInkTime;
	private int m_squirtsLeft;
	private bool _hasLearnedInk = false;

	public static string CAN_INK_KEY = "HasLearnedInk";


	public void Ink() {
		// The reservoir is clamped to 0–1 and the minimum is 1, so only a full reservoir can ink.
		if (m_inkReservoir < MIN_RESERVOIR_TO_INK || !HasLearnedInk()) {
			GameGUI.InkFailure ();
			FunGame.player.BroadcastMessage ("Event", "InkFailure", SendMessageOptions.DontRequireReceiver);
			return;
		}

		// A burst already in progress ignores further requests.
		if(m_squirtsLeft > 0) {
			return;
		}

		m_inkTime = Time.time;
		m_lastInkball = Instantiate(inkType, transform.position, Quaternion.identity) as GameObject;
		// Local −Y scaled by SQUIRT_VELOCITY, then rotated into world space by the squid's
		// rotation.
		m_lastInkball.rigidbody.velocity = transform.rotation * new Vector3(0.0f, SQUIRT_VELOCITY, 0.0f);
		FunGame.player.BroadcastMessage ("Event", "InkCloud", SendMessageOptions.DontRequireReceiver);
		m_nextInkTime = Time.time + INK_TIME_GAP;
		m_squirtsLeft = INK_SQUIRTS;

	}

	// Use this for initialization
	void Start()
	{
		m_inkTime = -1;
		m_squirtsLeft = 0;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(m_squirtsLeft > 0) {
			// Drains at 2 per second, so a full reservoir lasts 0.5 s, about five squirts 0.1 s
			// apart. The check at the end of Update stops the burst once it reaches 0.
			m_inkReservoir -= Time.deltaTime * INK_LOSS_RATE;
			m_inkReservoir = Mathf.Clamp01(m_inkReservoir);
		}
		else if(m_inkReservoir < MIN_RESERVOIR_TO_INK) {
			
			// Refills at 0.5 per second by default, so empty to full takes 2 s, and the full event
			// fires once as it crosses 1.
			m_inkReservoir += Time.deltaTime * INK_GAIN_RATE;
			m_inkReservoir = Mathf.Clamp01(m_inkReservoir);

			if(m_inkReservoir >= MIN_RESERVOIR_TO_INK) {
				GameGUI.InkFull ();
				FunGame.player.BroadcastMessage ("Event", "InkFull", SendMessageOptions.DontRequireReceiver);
			}
		}
		GameGUI.SetInk(m_inkReservoir);

		if (m_inkTime < 0) {
            return;
        }

		if(! FunGame.chase.IsPredatorCurrentlyInked) {
			if(Time.time > m_inkTime + INK_WATCH_TIME  && Time.time >= m_inkTime + INK_WATCH_TIME) {
				Camera.main.GetComponent<LookAtTarget> ().ExitFeatureMode ();
				// A negative ink time keeps the camera exit from repeating until the next ink.
				m_inkTime = -1;
			}
		}

		if(m_squirtsLeft > 0 && m_inkReservoir > 0f && Time.time > m_nextInkTime) {
			m_squirtsLeft--;
			m_nextInkTime = Time.time + INK_TIME_GAP;
			GameObject inkball = Instantiate(inkType, transform.position, Quaternion.identity) as GameObject;
			inkball.rigidbody.velocity = transform.rotation * new Vector3(0.0f, SQUIRT_VELOCITY, 0.0f);
		}

		if(m_inkReservoir == 0f) {
			m_squirtsLeft = 0;
		}
	}

	private void DeathReset () {
        m_inkReservoir = 1;
	}

	private bool HasLearnedInk () {
		if (_hasLearnedInk) {
			return true;
		}
		// Only a true result is cached; false re-reads PlayerPrefs on every call, so learning ink
		// later takes effect.
		_hasLearnedInk = PlayerPrefs.GetInt (CAN_INK_KEY, 0) == 1;
		return _hasLearnedInk;
	}
}
