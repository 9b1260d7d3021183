using System.Collections;
using UnityEngine;
using FenvaVel.Unity;
using Squid.Nis;

/// <summary>
/// Dashi's touch controller. SquidMove owns the squid's modes and animation; this turns the player's
/// finger into motion. A held finger turns the squid toward it and swims it there, faster the further
/// away the finger is; a quick swipe dashes (once dash is learned); a hold on the squid itself starts
/// hypno (once hypno is learned); letting go glides the squid to a stop. The swim velocity plus the
/// current force is written to the squid's rigidbody every frame unless the controller is frozen.
/// Runs in LateUpdate, after SquidMove's Update has frozen, ignored or pointed it for the frame.
/// Screen fractions are fractions of the screen height, measured from the squid's point on screen.
/// </summary>
public class DashiSquid : MonoBehaviour, INeedsImmobilization
{
	/// <summary>
	/// PlayerPrefs flags (1 once learned), written by WorldInfo and TutorialTrigger.
	/// </summary>
	public static string CAN_DASH_KEY = "HasLearnedDash";
	public static string CAN_HYPNO_KEY = "HasLearnedHypno";

	// Swim speeds in units per second, by SquidStats.Size.
	public float TOP_SIZE1_SPEED = 6.0f;
	public float TOP_SIZE2_SPEED = 7.0f;
	public float TOP_SIZE3_SPEED = 8.0f;
	public float DEGREES_PER_SECOND = 360.0f;
	public float NORMAL_ACCEL = 15.0f;
	public float NORMAL_DECEL = 10.0f;
	/// <summary>
	/// While the finger lies more than CORNER_SLOW_DEGREE_THRESHOLD degrees off the squid's facing,
	/// the squid slows by CORNER_SLOW per second instead of speeding up, and turns.
	/// </summary>
	public float CORNER_SLOW = 10.0f;
	public float CORNER_SLOW_DEGREE_THRESHOLD = 60.0f;

	// Dash speeds in units per second, by SquidStats.Size.
	public float TOP_SIZE1_DASH_SPEED = 15.0f;
	public float TOP_SIZE2_DASH_SPEED = 17.0f;
	public float TOP_SIZE3_DASH_SPEED = 19.0f;
	public float DASH_ACCEL = 80.0f;
	public float DASH_DEGREES_PER_SECOND = 1080.0f;
	/// <summary>
	/// Slowing after a dash, for as long as the squid is above its swim speed.
	/// </summary>
	public float POST_DASH_DECELERATE = 12.0f;
	/// <summary>
	/// A dash lasts at least this long, and on while the swiping finger stays down.
	/// </summary>
	public float MIN_DASH_DURATION = 0.4f;
	/// <summary>
	/// A new touch ends a dash only once it has run this long.
	/// </summary>
	public float MIN_DASH_NOSTOP_DURATION = 0.2f;
	/// <summary>
	/// Slowing while steering faster than the finger asks for (near the squid).
	/// </summary>
	public float OVERSPEED_DECELERATE = 15.0f;

	/// <summary>
	/// A swipe is judged no sooner than this after the finger lands and no later than
	/// SWIPE_CANCEL_TIME; it must cover STOP_SWIPE_SCREEN_FRAC of the screen at SWIPE_SPEED screens
	/// per second or more.
	/// </summary>
	public float MIN_SWIPE_DETECT_TIME = 0.03f;
	public float SWIPE_CANCEL_TIME = 0.25f;
	public float STOP_SWIPE_SCREEN_FRAC = 0.08f;
	/// <summary>
	/// Above this speed a swipe within MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST degrees of the squid's
	/// heading is a drag that leads the squid, not a dash.
	/// </summary>
	public float MAX_SPEED_TO_CAUSE_SWIPE_LIMIT = 5.0f;
	public float MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST = 30.0f;
	public float SWIPE_SPEED = 1.5f;

	/// <summary>
	/// A touch that lands on the squid (within HYPNO_ZONE_SCREEN_FRAC) and stays there for
	/// HYPNO_TRIGGER_TIME starts hypno, which lasts while it is held, at most HYPNO_DURATION, and
	/// fades for HYPNO_FADE_TIME once the finger lifts. A finger off the squid for longer than
	/// HYPNO_CANCEL_TIME counts as lifted.
	/// </summary>
	public float HYPNO_TRIGGER_TIME = 0.75f;
	public float HYPNO_CANCEL_TIME = 0.25f;
	public float HYPNO_DURATION = 8.0f;
	public float HYPNO_FADE_TIME = 1.5f;
	public float HYPNO_ZONE_SCREEN_FRAC = 0.08f;

	/// <summary>
	/// A finger within STOP_ZONE_SCREEN_FRAC of the squid does not move it; from there the target
	/// speed grows to full at MAX_SPEED_SCREEN_FRAC.
	/// </summary>
	public float STOP_ZONE_SCREEN_FRAC = 0.1f;
	public float MAX_SPEED_SCREEN_FRAC = 0.35f;

	/// <summary>
	/// Set by EndOfGameSlowdown: input stays ignored without freezing the squid, so SquidMove keeps
	/// running its idle while the squid glides to a stop.
	/// </summary>
	public bool endOfGameIgnoreInput;

	public float Speed { get { return m_speed; } }

	/// <summary>
	/// The swim velocity along the squid's facing, without the current.
	/// </summary>
	public Vector3 Velocity { get { return (transform.rotation * Vector3.up) * m_speed; } }

	public bool IsDashing { get { return m_dashStart.HasValue; } }

	public bool IsHypnoing { get { return m_hypnoTimer.HasValue; } }

	/// <summary>
	/// Seconds of hypno left, null when not hypnoing.
	/// </summary>
	public float? HypnoTimer { get { return m_hypnoTimer; } }

	/// <summary>
	/// The finger that started hypno has lifted (or left the squid); hypno is fading out.
	/// </summary>
	public bool IsHypnoTouchComplete { get { return m_hypnoTouchComplete; } }

	/// <summary>
	/// The player is driving the squid: steering toward a finger outside the stop zone, or dashing.
	/// </summary>
	public bool IsSwim()
	{
		return IsDashing || (m_steerDirection.HasValue && !IsHypnoing);
	}

	/// <summary>
	/// Stops the squid and drops input until UnFreeze. The rigidbody is left alone, so a knock-back
	/// set on it carries on.
	/// </summary>
	public void Freeze()
	{
		m_frozen = true;
		m_speed = 0;
		m_dashStart = null;
		m_postDash = false;
	}

	/// <summary>
	/// Input and motion start again from rest.
	/// </summary>
	public void UnFreeze()
	{
		m_frozen = false;
	}

	public void SetIgnore(bool ignore)
	{
		m_ignore = ignore;
	}

	public void DisableUser()
	{
		m_userDisabled = true;
	}

	public void EnableUser()
	{
		m_userDisabled = false;
		endOfGameIgnoreInput = false;
	}

	/// <summary>
	/// Back to rest: no motion, dash, hypno, touch, current or forced facing.
	/// </summary>
	public void Clear()
	{
		_EndTouch();
		ClearHypno();
		m_speed = 0;
		m_dashStart = null;
		m_postDash = false;
		m_currentForce = Vector3.zero;
		m_forcedFacing = null;
	}

	/// <summary>
	/// Stops the squid. The caller sets the rigidbody's velocity next (a knock-back), so this frame's
	/// write is skipped; SquidMove freezes the controller before the next one.
	/// </summary>
	public void ClearVelocity()
	{
		m_speed = 0;
		m_postDash = false;
		rigidbody.velocity = Vector3.zero;
		m_velocityClearedFrame = Time.frameCount;
	}

	public void ClearHypno()
	{
		m_hypnoTimer = null;
		m_hypnoTouchComplete = false;
		m_hypnoCandidate = false;
		m_hypnoTouch = false;
	}

	public void ClearForceToFacing()
	{
		m_forcedFacing = null;
	}

	/// <summary>
	/// The current's push (units per second), added to the swim velocity.
	/// </summary>
	public void UpdateCurrentForce(Vector3 currentForce)
	{
		m_currentForce = currentForce;
	}

	/// <summary>
	/// A facing the squid turns to whenever the player is not steering it (upright, or along a
	/// current).
	/// </summary>
	public void SetForcedFacing(Quaternion facing)
	{
		m_forcedFacing = facing;
	}

	/// <summary>
	/// Ignores input from now on and slows the squid to a stop over duration seconds, then tells
	/// squidMove to idle.
	/// </summary>
	public void EndOfGameSlowdown(SquidMove squidMove, float duration)
	{
		endOfGameIgnoreInput = true;
		m_dashStart = null;
		m_postDash = false;
		StartCoroutine(_EndOfGameSlowdown(squidMove, duration));
	}

	private IEnumerator _EndOfGameSlowdown(SquidMove squidMove, float duration)
	{
		m_slowingDown = true;
		float startSpeed = m_speed;
		float endTime = Time.time + duration;
		while (Time.time < endTime)
		{
			m_speed = startSpeed * (endTime - Time.time) / duration;
			yield return null;
		}
		m_speed = 0;
		m_slowingDown = false;
		squidMove.EndOfGameIdle();
	}

	private void Awake()
	{
		squidStats = GameObjUtil.GetComponent<SquidStats>(this);
	}

	private void LateUpdate()
	{
		float deltaTime = Time.deltaTime;

		if (m_hypnoTimer.HasValue)
		{
			m_hypnoTimer = m_hypnoTimer.Value - deltaTime;
			if (m_hypnoTimer.Value <= 0)
			{
				m_hypnoTimer = null;
			}
		}

		_UpdateTouch(deltaTime);
		_UpdateDash();

		if (m_frozen)
		{
			return;
		}

		_UpdateMotion(deltaTime);

		if (Time.frameCount != m_velocityClearedFrame)
		{
			// Hypno holds the squid still, current or not.
			rigidbody.velocity = IsHypnoing ? Vector3.zero : Velocity + m_currentForce;
		}
	}

	/// <summary>
	/// Reads the finger and works out this frame's steering, swipe and hypno hold.
	/// </summary>
	private void _UpdateTouch(float deltaTime)
	{
		m_steerDirection = null;

		Camera camera = Camera.main;
		Vector3 pointer;
		bool began;
		bool held;
		bool inputMasked = m_frozen || m_ignore || m_userDisabled || endOfGameIgnoreInput;
		if (inputMasked || camera == null || !_ReadPointer(out pointer, out began, out held))
		{
			if (m_touching)
			{
				_EndTouch();
			}
			return;
		}

		Vector3 squidScreen = camera.WorldToScreenPoint(transform.position);
		float screenFrac = (pointer - new Vector3(squidScreen.x, squidScreen.y, 0)).magnitude / Screen.height;

		// A finger already down when input comes back is only a hold: it neither swipes nor
		// hypnotises.
		if (began || !m_touching)
		{
			_BeginTouch(pointer, began, screenFrac);
		}

		if (m_swipeCandidate)
		{
			_CheckSwipe(camera, pointer, squidScreen.z);
		}
		_UpdateHypnoHold(screenFrac <= HYPNO_ZONE_SCREEN_FRAC, deltaTime);

		if (!held)
		{
			_EndTouch();
			return;
		}

		if (screenFrac > STOP_ZONE_SCREEN_FRAC)
		{
			Vector3 direction = _ScreenToWorld(camera, pointer, squidScreen.z) - transform.position;
			direction.z = 0;
			m_steerDirection = direction;
			m_steerFactor = Mathf.Clamp01((screenFrac - STOP_ZONE_SCREEN_FRAC) / (MAX_SPEED_SCREEN_FRAC - STOP_ZONE_SCREEN_FRAC));
		}
	}

	/// <summary>
	/// The first finger, or the mouse when there is none: its screen position, whether it landed this
	/// frame, and whether it is still down (false on the frame it lifts).
	/// </summary>
	private bool _ReadPointer(out Vector3 pointer, out bool began, out bool held)
	{
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			pointer = new Vector3(touch.position.x, touch.position.y, 0);
			began = touch.phase == TouchPhase.Began;
			held = touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled;
			return true;
		}
		if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
		{
			pointer = new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0);
			began = Input.GetMouseButtonDown(0);
			held = Input.GetMouseButton(0);
			return true;
		}
		pointer = Vector3.zero;
		began = false;
		held = false;
		return false;
	}

	private void _BeginTouch(Vector3 pointer, bool began, float screenFrac)
	{
		m_touching = true;
		m_touchStartTime = Time.time;
		m_touchStartPointer = pointer;
		m_swipeCandidate = began && !IsHypnoing && _HasLearnedDash();
		m_hypnoCandidate = began && !IsHypnoing && screenFrac <= HYPNO_ZONE_SCREEN_FRAC && _HasLearnedHypno();
		m_hypnoHoldTime = 0;
		m_hypnoOffTime = 0;
		m_hypnoTouch = false;
		m_dashTouch = false;
	}

	private void _EndTouch()
	{
		if (m_hypnoTouch)
		{
			_CompleteHypnoTouch();
		}
		m_touching = false;
		m_swipeCandidate = false;
		m_hypnoCandidate = false;
		m_hypnoTouch = false;
		m_dashTouch = false;
		m_steerDirection = null;
	}

	/// <summary>
	/// Starts a dash along the finger's path once it has moved far and fast enough, early enough in
	/// the touch.
	/// </summary>
	private void _CheckSwipe(Camera camera, Vector3 pointer, float depth)
	{
		float elapsed = Time.time - m_touchStartTime;
		if (elapsed > SWIPE_CANCEL_TIME)
		{
			m_swipeCandidate = false;
			return;
		}
		if (elapsed < MIN_SWIPE_DETECT_TIME)
		{
			return;
		}

		float travel = (pointer - m_touchStartPointer).magnitude / Screen.height;
		if (travel < STOP_SWIPE_SCREEN_FRAC || travel / elapsed < SWIPE_SPEED)
		{
			return;
		}

		m_swipeCandidate = false;
		Vector3 direction = _ScreenToWorld(camera, pointer, depth) - _ScreenToWorld(camera, m_touchStartPointer, depth);
		direction.z = 0;
		if (m_speed > MAX_SPEED_TO_CAUSE_SWIPE_LIMIT && Vector3.Angle(Velocity, direction) < MAX_ANGLE_TO_CANCEL_SWIPE_IF_FAST)
		{
			return;
		}

		m_hypnoCandidate = false;
		m_dashTouch = true;
		m_dashStart = Time.time;
		m_dashDirection = direction;
		m_postDash = false;
	}

	private void _UpdateHypnoHold(bool onSquid, float deltaTime)
	{
		if (!m_hypnoCandidate && !m_hypnoTouch)
		{
			return;
		}

		m_hypnoOffTime = onSquid ? 0 : m_hypnoOffTime + deltaTime;
		if (m_hypnoOffTime > HYPNO_CANCEL_TIME)
		{
			if (m_hypnoTouch)
			{
				_CompleteHypnoTouch();
			}
			m_hypnoCandidate = false;
			m_hypnoTouch = false;
			return;
		}

		if (m_hypnoCandidate)
		{
			if (onSquid)
			{
				m_hypnoHoldTime += deltaTime;
			}
			if (m_hypnoHoldTime >= HYPNO_TRIGGER_TIME)
			{
				m_hypnoCandidate = false;
				m_swipeCandidate = false;
				m_hypnoTouch = true;
				m_hypnoTimer = HYPNO_DURATION;
				m_hypnoTouchComplete = false;
			}
		}
	}

	/// <summary>
	/// The hypno finger is gone: hypno fades out over HYPNO_FADE_TIME at most.
	/// </summary>
	private void _CompleteHypnoTouch()
	{
		if (IsHypnoing && !m_hypnoTouchComplete)
		{
			m_hypnoTouchComplete = true;
			m_hypnoTimer = Mathf.Min(m_hypnoTimer.Value, HYPNO_FADE_TIME);
		}
	}

	/// <summary>
	/// A dash ends once it has run its minimum and the swiping finger is up, or early when a new
	/// touch lands after the no-stop time.
	/// </summary>
	private void _UpdateDash()
	{
		if (!m_dashStart.HasValue)
		{
			return;
		}

		float dashTime = Time.time - m_dashStart.Value;
		bool swipeHeld = m_touching && m_dashTouch;
		bool newTouch = m_touching && !m_dashTouch;
		if ((dashTime >= MIN_DASH_DURATION && !swipeHeld) || (newTouch && dashTime >= MIN_DASH_NOSTOP_DURATION))
		{
			m_dashStart = null;
			m_postDash = true;
		}
	}

	/// <summary>
	/// Speeds up, slows down and turns the squid; it always swims along its facing.
	/// </summary>
	private void _UpdateMotion(float deltaTime)
	{
		float topSpeed = _TopSpeed();
		float facingAngle = transform.eulerAngles.z;
		float? targetAngle = m_forcedFacing.HasValue ? m_forcedFacing.Value.eulerAngles.z : (float?)null;
		float degreesPerSecond = DEGREES_PER_SECOND;

		if (IsHypnoing)
		{
			m_speed = 0;
		}
		else if (IsDashing)
		{
			targetAngle = _FacingAngle(m_dashDirection);
			degreesPerSecond = DASH_DEGREES_PER_SECOND;
			m_speed = Mathf.MoveTowards(m_speed, _DashSpeed(), DASH_ACCEL * deltaTime);
		}
		else if (m_steerDirection.HasValue)
		{
			targetAngle = _FacingAngle(m_steerDirection.Value);
			float targetSpeed = topSpeed * m_steerFactor;
			if (Mathf.Abs(Mathf.DeltaAngle(facingAngle, targetAngle.Value)) > CORNER_SLOW_DEGREE_THRESHOLD)
			{
				m_speed = Mathf.MoveTowards(m_speed, 0, CORNER_SLOW * deltaTime);
			}
			else if (m_speed < targetSpeed)
			{
				m_speed = Mathf.MoveTowards(m_speed, targetSpeed, NORMAL_ACCEL * deltaTime);
			}
			else
			{
				m_speed = Mathf.MoveTowards(m_speed, targetSpeed, (m_postDash ? POST_DASH_DECELERATE : OVERSPEED_DECELERATE) * deltaTime);
			}
		}
		else if (!m_slowingDown)
		{
			m_speed = Mathf.MoveTowards(m_speed, 0, (m_postDash ? POST_DASH_DECELERATE : NORMAL_DECEL) * deltaTime);
		}

		if (m_speed <= topSpeed)
		{
			m_postDash = false;
		}

		if (targetAngle.HasValue)
		{
			float turn = Mathf.DeltaAngle(facingAngle, targetAngle.Value);
			if (turn != 0)
			{
				float maxTurn = degreesPerSecond * deltaTime;
				transform.rotation = Quaternion.Euler(0, 0, Mathf.Abs(turn) <= maxTurn ? targetAngle.Value : facingAngle + Mathf.Clamp(turn, -maxTurn, maxTurn));
			}
		}
	}

	private float _TopSpeed()
	{
		switch (_SizeIndex())
		{
		case 3:
			return TOP_SIZE3_SPEED;
		case 2:
			return TOP_SIZE2_SPEED;
		default:
			return TOP_SIZE1_SPEED;
		}
	}

	private float _DashSpeed()
	{
		switch (_SizeIndex())
		{
		case 3:
			return TOP_SIZE3_DASH_SPEED;
		case 2:
			return TOP_SIZE2_DASH_SPEED;
		default:
			return TOP_SIZE1_DASH_SPEED;
		}
	}

	private int _SizeIndex()
	{
		return squidStats != null ? Mathf.Clamp((int)squidStats.Size, 1, 3) : 1;
	}

	/// <summary>
	/// The z angle that points the squid's up along direction (0 is up, -90 is right), as SquidMove
	/// reckons facings.
	/// </summary>
	private static float _FacingAngle(Vector3 direction)
	{
		return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90.0f;
	}

	/// <summary>
	/// The world point under a screen point, at the squid's depth in front of the camera.
	/// </summary>
	private static Vector3 _ScreenToWorld(Camera camera, Vector3 pointer, float depth)
	{
		return camera.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, depth));
	}

	private bool _HasLearnedDash()
	{
		// Only a positive answer is kept, so a flag written during the level is picked up.
		if (!m_hasLearnedDash)
		{
			m_hasLearnedDash = PlayerPrefs.GetInt(CAN_DASH_KEY, 0) == 1;
		}
		return m_hasLearnedDash;
	}

	private bool _HasLearnedHypno()
	{
		if (!m_hasLearnedHypno)
		{
			m_hasLearnedHypno = PlayerPrefs.GetInt(CAN_HYPNO_KEY, 0) == 1;
		}
		return m_hasLearnedHypno;
	}

	private SquidStats squidStats;

	private float m_speed;
	private Vector3 m_currentForce;
	private Quaternion? m_forcedFacing;

	private bool m_frozen;
	private bool m_ignore;
	private bool m_userDisabled;
	private bool m_slowingDown;
	private int m_velocityClearedFrame = -1;

	// The touch being followed.
	private bool m_touching;
	private float m_touchStartTime;
	private Vector3 m_touchStartPointer;
	private Vector3? m_steerDirection;
	private float m_steerFactor;
	private bool m_swipeCandidate;
	private bool m_dashTouch;

	private float? m_dashStart;
	private Vector3 m_dashDirection;
	private bool m_postDash;

	private bool m_hypnoCandidate;
	private bool m_hypnoTouch;
	private float m_hypnoHoldTime;
	private float m_hypnoOffTime;
	private float? m_hypnoTimer;
	private bool m_hypnoTouchComplete;

	private bool m_hasLearnedDash;
	private bool m_hasLearnedHypno;
}
