/*
 * Runs the chase between a predator and the player as a mode state machine that Update drives.
 * EnterChase moves from NONE to ZOOMING_IN, which becomes CHASE after CAMERA_MOVE_TIME. Inking,
 * trapping, aborting or the player's death lead to ZOOM_OUT, which returns to NONE after the same
 * time and clears the chaser. When a second predator joins, the baiting Nis found under this
 * object at Awake is played, or, if there is none, a timed cut-scene runs in PREDATOR_VS_PREDATOR
 * mode. Both routes finish in _EndBaiting, which detains both predators and returns to NONE.
 */
using UnityEngine;
using Squid;
using static FenvaVel.Unity.Types;
using Debug = FenvaVel.Debug;

public class ChaseMan : MonoBehaviour
{
	private const float CHASE_CAM_DIST = -19f;
	private const float PREDATOR_INTRO_DIST = -8f;
	/// <summary>
	/// This is the number of seconds spent in each zoom mode before the next mode starts.
	/// </summary>
	private const float CAMERA_MOVE_TIME = 0.5f;
	/// <summary>
	/// This is the distance passed to the camera's feature mode during the cut-scene.
	/// </summary>
	private const float CUT_SCENE_DIST = -8f;

	public enum Mode
	{
		NONE,
		ZOOMING_IN,
		CHASE,
		ZOOM_OUT,
		PLAYER_CAUGHT,
		PREDATOR_VS_PREDATOR,
	}

	public int Damage = 3;
	public bool DamageWhenInked;
	public float BaitedDetentionTime = 5f;
	public bool OverrideImmunity;
	public bool DisableKill;
	/// <summary>
	/// Set when ink hits the chaser, and cleared when a zoom timer runs out, in Start and in Reset.
	/// </summary>
	public bool predatorCurrentlyInked;

	// (PREDATOR_VS_PREDATOR cutscene steps)
	private enum CutScenePart
	{
		START,
		ALPHA_ROAR,
		BETA_ROAR,
		EXIT,
	}

	private Mode m_mode = Mode.NONE;
	/// <summary>
	/// Countdown used by ZOOMING_IN and ZOOM_OUT.
	/// </summary>
	private float m_timeLeft = 0f;
	/// <summary>
	/// Cleared whenever the mode enters NONE.
	/// </summary>
	private GameObject m_chaser = null;

	private NisManager m_nisManager = null;
	private GameObject m_playerRenderObject = null;
	/// <summary>
	/// This stays null when there is no child named BaitingNis, and that selects the cut-scene
	/// branch in SecondPredatorJoinedChase.
	/// </summary>
	private Nis m_baitingNis = null;

	private GameObject m_alphaPredator = null;
	private GameObject m_betaPredator = null;
	private bool m_predatorVsPredatorCutscene = false;
	private CutScenePart m_cutScenePart;
	/// <summary>
	/// Seconds left before _AdvanceCutScene runs the next step.
	/// </summary>
	private float m_cutSceneTime = 0f;

	public bool IsPredatorChasing {
		// ZOOM_OUT counts as not chasing, so the chase reads as over as soon as the camera starts
		// pulling back.
		get { return m_mode != Mode.NONE && m_mode != Mode.ZOOM_OUT; }
	}

	public GameObject Chaser {
		get { return m_chaser; }
	}
	public bool IsPredatorCurrentlyInked {
		get { return predatorCurrentlyInked; }
	}

	public void EnterChase(GameObject chaser)
	{
		// The chaser is replaced even when a chase is already running, although the mode is left
		// as it is.
		m_chaser = chaser;

		if (m_mode == Mode.NONE)
		{
			_StartChase();
		}
		else
		{
			Debug.Warning("Entering chase when chase already active!");
		}
	}

	public void SecondPredatorJoinedChase(GameObject second)
	{
		if (m_chaser != null && second != null)
		{
			if (m_baitingNis != null)
			{
				Nis.Portrayal leftRole = m_baitingNis.GetRole("Left");
				Nis.Portrayal rightRole = m_baitingNis.GetRole("Right");
				Nis.Portrayal squidRole = m_baitingNis.GetRole("Squid");

				if (leftRole != null && rightRole != null)
				{
					// The predator with the lower x takes the Left role. For example, a chaser at
					// x=2 and a second predator at x=5 give the chaser Left and the second Right.
					if (m_chaser.transform.position.x < second.transform.position.x)
					{
						leftRole.Animator = m_chaser.GetComponent<AnimHelper>();
						rightRole.Animator = second.GetComponent<AnimHelper>();
					}
					else
					{
						leftRole.Animator = second.GetComponent<AnimHelper>();
						rightRole.Animator = m_chaser.GetComponent<AnimHelper>();
					}
				}
				if (squidRole != null)
				{
					squidRole.Animator = FunGame.player.GetComponent<AnimHelper>();
				}

				// The handler keeps the chaser of this call and removes itself when the NIS
				// completes, so a later play runs only its own.
				GameObject chaser = m_chaser;
				System.Action<Nis> onComplete = null;
				onComplete = nis =>
					{
						m_baitingNis.OnComplete -= onComplete;
						_EndBaiting(chaser, second);
					};
				m_baitingNis.OnComplete += onComplete;
				m_baitingNis.Play();
			}
			else
			{
				_Enter(Mode.PREDATOR_VS_PREDATOR);

				m_nisManager.NisActive = true;

				// turn to face opponent
				second.transform.LookAt(m_chaser.transform);
				// After LookAt, each predator is turned a further 90 degrees about up, so the pair
				// stand side-on to each other.
				second.transform.rotation *= Quaternion.AngleAxis(-90f, Vector3.up);
				m_chaser.transform.LookAt(second.transform);
				m_chaser.transform.rotation *= Quaternion.AngleAxis(-90f, Vector3.up);

				// set positions
				Vector3 midPoint = Vector3.Lerp(second.transform.position, m_chaser.transform.position, 0.5f);
				// Each predator is placed 4 units from the midpoint along the line between them,
				// so they end up 8 apart. For example, predators at x=0 and x=2 have midpoint 1
				// and move to x=-3 and x=5.
				m_chaser.transform.position = midPoint + (m_chaser.transform.position - midPoint).normalized * 4f;
				second.transform.position = midPoint + (second.transform.position - midPoint).normalized * 4f;

				// work out who's who
				float chaserSize = m_chaser.GetComponentInChildren<FishStats>().Size;
				float secondSize = second.GetComponentInChildren<FishStats>().Size;
				// On equal sizes, the second predator becomes the alpha.
				if (chaserSize > secondSize)
				{
					m_alphaPredator = m_chaser;
					m_betaPredator = second;
				}
				else
				{
					m_alphaPredator = second;
					m_betaPredator = m_chaser;
				}

				// set camera mode
				LookAtTarget lookat = Camera.main.GetComponent<LookAtTarget>();
				lookat.SetFeatureMode(1f, CUT_SCENE_DIST, midPoint);

				// hide squid to prevent confusing player
				m_playerRenderObject = FunGame.player.GetComponentInChildren<SkinnedMeshRenderer>().gameObject;
				// This object stays hidden until _ExitCutscene turns it back on, when the cut-scene
				// reaches EXIT or the squid dies.
				m_playerRenderObject.SetActive(false);

				m_cutScenePart = CutScenePart.START;
				// START runs at once and leaves a zero delay, so ALPHA_ROAR follows on the next
				// Update.
				_AdvanceCutScene();
			}
		}
	}

	/// <summary>
	/// Returns whether damage was sent. The message uses DontRequireReceiver, so nothing fails if
	/// no player component handles "Damage".
	/// </summary>
	public bool PlayerCaught()
	{
		if (!DisableKill)
		{
			Debug.Log(Channel.Chase, "PlayerCaught");
			HealthManager.DamageInfo damageInfo = new HealthManager.DamageInfo(m_chaser, Damage, OverrideImmunity);
			FunGame.player.BroadcastMessage("Damage", damageInfo, SendMessageOptions.DontRequireReceiver);

			return true;
		}
		return false;
	}

	public void InkHitChaser()
	{
		// Ink only counts in CHASE, so a hit during zoom-in or zoom-out is ignored with a warning.
		if (m_mode != Mode.CHASE)
		{
			Debug.Warning("InkHitChaser but mode is '" + m_mode + "'!");
			return;
		}

		// tell the predator he's been inked and record this fact
		if (m_chaser != null)
		{
			m_chaser.GetComponent<FishStats>().GotInked();

			predatorCurrentlyInked = true;
		}

		Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();
		_StopChase();
	}

	/// <summary>
	/// There is no mode check here, so a call in NONE still starts a ZOOM_OUT, which returns to
	/// NONE after CAMERA_MOVE_TIME.
	/// </summary>
	public void ChaserTrapped()
	{
		if (m_chaser != null)
		{
			m_chaser.GetComponent<FishStats>().StopChasing();
		}
		_StopChase();
	}
	
	public void ChaserAborts()
	{
		if (m_mode != Mode.NONE)
		{
			_StopChase();
		}
	}
	
	/// <summary>
	/// Unity calls this to restore inspector defaults when the component is reset in the editor.
	/// </summary>
	private void Reset()
	{
		Damage = 3;
		DamageWhenInked = false;
		BaitedDetentionTime = 5f;
		OverrideImmunity = false;
		DisableKill = false;
		predatorCurrentlyInked = false;
	}
	
	private void Awake()
	{
		// Registering in Awake means FunGame.chase is set before Start runs on this object.
		FunGame.chase = this;

		m_nisManager = FenvaVel.Unity.GameObjUtil.GetComponent<NisManager>("Nis Manager");

		Transform baitingNisTransform = transform.Find("BaitingNis");
		if (baitingNisTransform != null)
		{
			m_baitingNis = FenvaVel.Unity.GameObjUtil.GetComponent<Nis>(baitingNisTransform);
		}
	}

	private void Start()
	{
		_Enter(Mode.NONE);
		m_timeLeft = 0f;
		predatorCurrentlyInked = false;

		HealthManager h = FenvaVel.Unity.GameObjUtil.GetComponent<HealthManager>(FunGame.player);
		// The death handlers are hooked up only if the player has a HealthManager.
		if (h != null)
		{
			h.OnDeathStart += new HealthManager.OnDeathDelegate(DeathStart);
			h.OnDeathReset += new HealthManager.OnDeathDelegate(DeathReset);
		}
		
	}

	private void Update()
	{
		switch (m_mode)
		{
		case Mode.ZOOMING_IN:
			_UpdateCameraMove();
			break;
		case Mode.CHASE:
			_UpdateChase();
			break;
		case Mode.ZOOM_OUT:
			_UpdateCameraMove();
			break;
		case Mode.PREDATOR_VS_PREDATOR:
			_UpdateCutScene();
			break;
		}
	}

	/// <summary>
	/// Every mode change goes through here, and entering NONE clears m_chaser, so Chaser reads null
	/// afterwards.
	/// </summary>
	private void _Enter(Mode mode)
	{
		Mode oldMode = m_mode;
		m_mode = mode;
		Debug.Log(Channel.Chase, "Changing mode from '" + oldMode + "' to '" + m_mode + "'.");

		switch (m_mode)
		{
		case Mode.NONE:
			m_chaser = null;
			break;
		}
	}

	private void DeathStart(HealthManager hm)
	{
		// A death in any active mode starts a zoom-out. DeathReset later forces NONE whatever
		// state remains.
		if (m_mode != Mode.NONE)
		{
			// A cut-scene cut short by the death shows the squid again and ends the NIS.
			if (m_mode == Mode.PREDATOR_VS_PREDATOR) _ExitCutscene();
			Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();	// just in case
			_StopChase();
		}
	}
	
	private void DeathReset(HealthManager hm)
	{
		_Enter(Mode.NONE);
	}

	private void _StartChase()
	{
		_Enter(Mode.ZOOMING_IN);
		m_timeLeft = CAMERA_MOVE_TIME;

		m_chaser.GetComponent<FishStats>().StartChasing();
	}
	private void _UpdateCameraMove()
	{
		m_timeLeft -= Time.deltaTime;

		// The zoom modes differ only in where they lead: ZOOMING_IN becomes CHASE, and ZOOM_OUT
		// becomes NONE, which clears the chaser.
		if (m_timeLeft < 0f)
		{
			predatorCurrentlyInked = false;
			_Enter(m_mode == Mode.ZOOMING_IN ? Mode.CHASE : Mode.NONE);
		}
	}
	private void _UpdateChase()
	{
	}
	private void _StopChase()
	{
		_Enter(Mode.ZOOM_OUT);
		m_timeLeft = CAMERA_MOVE_TIME;
	}

	private void _UpdateCutScene()
	{
		// The timer can go slightly below zero before a step runs, and each step sets a fresh
		// value.
		m_cutSceneTime -= Time.deltaTime;

		if (m_cutSceneTime < 0f)
		{
			_AdvanceCutScene();
		}
	}

	private void _AdvanceCutScene()
	{
		switch (m_cutScenePart)
		{
		case CutScenePart.START:
			{
				// set idle for when Nis turns off
				m_alphaPredator.GetComponentInChildren<AnimHelper>().SetAnim("idle", FenvaVel.Unity.AnimUtil.WrapMode.Once);
				m_betaPredator.GetComponentInChildren<AnimHelper>().SetAnim("idle", FenvaVel.Unity.AnimUtil.WrapMode.Once);

				// A zero delay makes ALPHA_ROAR run on the next frame.
				m_cutSceneTime = 0f;

				m_cutScenePart = CutScenePart.ALPHA_ROAR;
			}
			break;
		case CutScenePart.ALPHA_ROAR:
			{
				m_alphaPredator.GetComponentInChildren<AnimHelper>().SetAnim("intro", FenvaVel.Unity.AnimUtil.WrapMode.Once);
				// Each roar holds for 2 seconds, so EXIT comes about four seconds after
				// ALPHA_ROAR.
				m_cutSceneTime = 2.0f;

				m_cutScenePart = CutScenePart.BETA_ROAR;
			}
			break;
		case CutScenePart.BETA_ROAR:
			{
				m_betaPredator.GetComponentInChildren<AnimHelper>().SetAnim("intro", FenvaVel.Unity.AnimUtil.WrapMode.Once);
				m_cutSceneTime = 2.0f;

				m_cutScenePart = CutScenePart.EXIT;
			}
			break;
		case CutScenePart.EXIT:
			{
				// _EndBaiting enters NONE, and the predator fields are cleared afterwards.
				_EndBaiting(m_alphaPredator, m_betaPredator);

				m_alphaPredator = null;
				m_betaPredator = null;

				_ExitCutscene();
			}
			break;
		}
	}

	/// <summary>
	/// Both the Nis route and the cut-scene route end here. The player is told that baiting is
	/// complete, each predator that has a FishStats is detained for BaitedDetentionTime, and the
	/// mode returns to NONE.
	/// </summary>
	private void _EndBaiting(GameObject alphaPredator, GameObject betaPredator)
	{
		FunGame.player.BroadcastMessage("Event", "PredatorBaitingComplete");

		FishStats alphaFishStats = FenvaVel.Unity.GameObjUtil.GetUniqueComponentInChildren<FishStats>(alphaPredator);
		if (alphaFishStats != null)
		{
			alphaFishStats.Baited(BaitedDetentionTime);
		}

		FishStats betaFishStats = FenvaVel.Unity.GameObjUtil.GetUniqueComponentInChildren<FishStats>(betaPredator);
		if (betaFishStats != null)
		{
			betaFishStats.Baited(BaitedDetentionTime);
		}

		_Enter(Mode.NONE);
	}

	/// <summary>
	/// Needs m_playerRenderObject, which is only set once a cut-scene has started. This undoes the
	/// hidden player, NisActive and the camera feature mode that were set at the start.
	/// </summary>
	private void _ExitCutscene()
	{
		m_playerRenderObject.SetActive(true);
		m_nisManager.NisActive = false;
		Camera.main.GetComponent<LookAtTarget>().ExitFeatureMode();
	}
}
