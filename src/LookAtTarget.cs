using UnityEngine;

/// <summary>
/// Sits on the main camera, which looks along +z at the play plane (z = 0). The camera stays over
/// the squid (FunGame.player) at the squid distance (the camera's z), pulled toward the level focus
/// by the level lerp (CameraSwitch). A feature (predator emerging, trap, grow, cut-scene) eases the
/// camera to its own target and ExitFeatureMode eases it back. Freeze holds it where it is; Reset
/// puts back a checkpoint's state after a respawn.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
	// Time to ease into and out of a feature; the same as the chase's camera move time.
	private const float FEATURE_EASE_TIME = 0.5f;
	// Rate at which a jump in the camera's target (new distance, focus or feature) is closed; about
	// 95% of it in 0.75 s.
	private const float SETTLE_RATE = 4.0f;

	/// <summary>
	/// The camera settings kept at a checkpoint and restored by Reset.
	/// </summary>
	public class CameraCheckpointInfo
	{
		public float SquidDist;
		public float LevelLerp;
		public Vector3 LevelFocus;
	}

	float m_squidDist;
	bool m_squidDistSet;
	float m_levelLerp;
	Vector3 m_levelFocus;

	bool m_featureMode;
	float m_featureBlend;
	float m_featureCamZ;
	Vector3 m_featurePosition;
	float m_featureWeight;

	bool m_frozen;
	bool m_retarget;
	Vector3 m_offset;

	/// <summary>
	/// The camera's z while following the squid.
	/// </summary>
	public void SetSquidDist(float dist)
	{
		m_squidDist = dist;
		m_squidDistSet = true;
		m_retarget = true;
	}

	/// <summary>
	/// The level's own framing: the camera sits at lerp of the way from the squid to focus, at z
	/// dist.
	/// </summary>
	public void SetLevelCamera(float lerp, float dist, Vector3 focus)
	{
		m_levelLerp = lerp;
		m_levelFocus = focus;
		SetSquidDist(dist);
	}

	/// <summary>
	/// Eases the camera to blend of the way from the squid to position, at z camZ, until
	/// ExitFeatureMode. Calling it again while in the feature only moves the feature target.
	/// </summary>
	public void SetFeatureMode(float blend, float camZ, Vector3 position)
	{
		m_featureMode = true;
		m_featureBlend = blend;
		m_featureCamZ = camZ;
		m_featurePosition = position;
		m_retarget = true;
	}

	/// <summary>
	/// Eases the camera back to following the squid. Does nothing outside a feature.
	/// </summary>
	public void ExitFeatureMode()
	{
		m_featureMode = false;
	}

	/// <summary>
	/// Holds the camera where it is until Reset.
	/// </summary>
	public void Freeze()
	{
		m_frozen = true;
	}

	/// <summary>
	/// Half the visible width at the play plane (z = 0).
	/// </summary>
	public float GetFrustrumWidth()
	{
		return GetFrustrumWidth(0f);
	}

	/// <summary>
	/// Half the visible width at depth z, e.g. 60 degrees of view, aspect 1.5 and the camera 30
	/// units away give about 26.
	/// </summary>
	public float GetFrustrumWidth(float z)
	{
		Camera cam = camera;
		if (cam.orthographic)
		{
			return cam.orthographicSize * cam.aspect;
		}
		float distance = Mathf.Abs(z - transform.position.z);
		float halfHeight = distance * (float)System.Math.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
		return halfHeight * cam.aspect;
	}

	public CameraCheckpointInfo GetCheckpointInfo()
	{
		CameraCheckpointInfo info = new CameraCheckpointInfo();
		info.SquidDist = m_squidDist;
		info.LevelLerp = m_levelLerp;
		info.LevelFocus = m_levelFocus;
		return info;
	}

	/// <summary>
	/// After a respawn at position: the checkpoint's settings come back, any feature and freeze
	/// end, and the camera jumps straight to its place.
	/// </summary>
	public void Reset(Vector3 position, CameraCheckpointInfo info)
	{
		if (info != null)
		{
			m_squidDist = info.SquidDist;
			m_squidDistSet = true;
			m_levelLerp = info.LevelLerp;
			m_levelFocus = info.LevelFocus;
		}
		m_featureMode = false;
		m_featureWeight = 0f;
		m_frozen = false;
		m_retarget = false;
		m_offset = Vector3.zero;
		transform.position = _Target(position);
	}

	void Start()
	{
		// The distance the scene placed the camera at is the squid distance until told otherwise.
		if (!m_squidDistSet)
		{
			m_squidDist = transform.position.z;
			m_squidDistSet = true;
		}
	}

	// After the squid has moved this frame.
	void LateUpdate()
	{
		if (m_frozen || FunGame.player == null)
		{
			return;
		}

		float dt = Time.deltaTime;
		m_featureWeight = Mathf.MoveTowards(m_featureWeight, m_featureMode ? 1f : 0f, dt / FEATURE_EASE_TIME);

		Vector3 target = _Target(FunGame.player.transform.position);
		if (m_retarget)
		{
			// The jump the new settings make is kept as an offset that dies away, while the
			// camera goes on following the squid exactly.
			m_offset = transform.position - target;
			m_retarget = false;
		}
		m_offset *= (float)System.Math.Exp(-SETTLE_RATE * dt);

		transform.position = target + m_offset;
	}

	Vector3 _Target(Vector3 squidPosition)
	{
		Vector3 follow = Vector3.Lerp(squidPosition, m_levelFocus, m_levelLerp);
		follow.z = m_squidDist;

		if (m_featureWeight <= 0f)
		{
			return follow;
		}

		Vector3 feature = Vector3.Lerp(squidPosition, m_featurePosition, m_featureBlend);
		feature.z = m_featureCamZ;

		// Smooth start and stop: 3w^2 - 2w^3.
		float w = m_featureWeight;
		return Vector3.Lerp(follow, feature, w * w * (3f - 2f * w));
	}
}
