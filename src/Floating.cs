using FenvaVel.Unity;
using static FenvaVel.Unity.Editor.Gizmos;
using FenvaVel.Unity.Math;
using UnityEngine;

/// <summary>
/// Floating creature moves around in random direction
/// </summary>
[AddComponentMenu("Creatures/Floating")]
public class Floating : Kinetic
{
    /// <summary>
    /// Frequency limit, measured in seconds
    /// </summary>
    public const float FrequencyMinLimit = 0f, FrequencyMaxLimit = 60f;

    /// <summary>
    /// Magnitude limit, measured in m/s
    /// </summary>
    public const float MagnitudeMinLimit = 0.001f, MagnitudeMaxLimit = 10f;

    /// <summary>
    /// Amount of reorientation to home position
    /// </summary>
    public const float HomingMinLimit = 0f, HomingMaxLimit = 100f;

    /// <summary>
    /// Visual scalar for home visualization sphere
    /// </summary>
    public const float GizmoRadiusMinLimit = 0f, GizmoRadiusMaxLimit = 5f;

    /// <summary>
    /// Frequency limits, measured in seconds
    /// </summary>
    public float FrequencyMin = 1f, FrequencyMax = 10f;

    /// <summary>
    /// Magnitude limits, measured in m/s
    /// </summary>
    public float MagnitudeMin = 0.1f, MagnitudeMax = 1f;

    /// <summary>
    /// Whether to reorient toward home position
    /// </summary>
    public bool Homing = true;

    /// <summary>
    /// Distance from home before forcing reorientation
    /// </summary>
    public float HomingDist = 1f;

    /// <summary>
    /// Radius of home position gizmo sphere
    /// </summary>
    public float GizmoSize = 0.1f;

    /// <summary>
    /// What color to draw gizmos when selected
    /// </summary>
    public Color GizmoColor = Color.cyan;

    /// <summary>
    /// Cached reference to spawnable
    /// </summary>
    private Spawnable spawnable;

    /// <summary>
    /// Home position for homing
    /// </summary>
    private Vector3? home;

    /// <summary>
    /// Time to next force
    /// </summary>
    private float nextForceTime;

    /// <summary>
    /// Ratio of time spent homing
    /// </summary>
    private const float HomingRatio = 0.5f;

    /// <summary>
    /// Get next force timer
    /// </summary>
    public float NextForceTimer { get { return nextForceTime - Time.time; } }

    /// <summary>
    /// Set home to current position
    /// </summary>
    public void SetHome()
    {
        home = transform.position;
    }

    protected override void Awake()
    {
        base.Awake();
        // Impulses are added over and over, and drag is the only thing here that slows the body,
        // so without drag the speed would keep building up.
        FenvaVel.Debug.Assert(rigidbody != null && rigidbody.drag > float.Epsilon,
            () => "Floating '" + name + "' has no drag!");
        spawnable = GetComponent<Spawnable>();
    }

    protected override void Start()
    {
        base.Start();
        SetHome();
        SetNewForceTime();

        // Start random; first Update will apply force
        nextForceTime -= Random.Range(0, FrequencyMax);
        // nextForceTime was pulled back by up to FrequencyMax, so it may already have passed,
        // which gives an immediate push. Otherwise the first push comes at a random moment,
        // spreading out floaters that start together.
        UpdateForce();
    }

    protected override void Update()
    {
        UpdateForce();
    }
    
    /// <summary>
    /// Random motion update method
    /// </summary>
    private void UpdateForce()
    {
        if (Time.time >= nextForceTime)
        {
            // Without a home, pushes are aimed around world up.
            Vector3 offsetToHome = home.HasValue ? home.Value - transform.position : Vector3.up;

            // For example, with HomingDist 1, the angle limit starts to narrow at 0.5 from home
            // and is fully narrowed at 1.0. Within 0.5 of home the factor is 0.
            float homingStartDist = HomingDist * HomingRatio;
            float homingEndDist = HomingDist - homingStartDist;

            // Without homing the push may take any direction, however far from home.
            float angleLimitFac = Homing ? Mathf.Clamp01((offsetToHome.magnitude - homingStartDist) / homingEndDist) : 0f;
            // The push angle is limited to ±180 degrees near home and narrows to ±90 degrees at
            // full homing, so a far-off floater is never pushed away from home.
            float angleLimitMax = 180 - angleLimitFac * 90;
            float angleHypotLimit = Random.Range(-angleLimitMax, angleLimitMax);

            float magnitude = Random.Range(MagnitudeMin, MagnitudeMax);
            // When the floater sits on its home, the offset is near zero and would give no
            // direction, so up is used.
            Vector3 forward = offsetToHome.sqrMagnitude > float.Epsilon ? offsetToHome : Vector3.up;
            // The spread is a rotation about world Z, so it acts in the X-Y plane and leaves the Z
            // part of the direction unchanged.
            Vector3 dir = Quaternion.AngleAxis(angleHypotLimit, Vector3.forward) * forward;
            Vector3 randomForce = Vector.Scale(dir, magnitude);

            AddImpulse(randomForce);
            if (spawnable != null)
                spawnable.RequireUpdate();
            SetNewForceTime();
        }
    }

    /// <summary>
    /// Set new time for next force
    /// </summary>
    private void SetNewForceTime()
    {
        // The gap between pushes is picked at random, in seconds, between FrequencyMin and
        // FrequencyMax.
        nextForceTime = Time.time + Random.Range(FrequencyMin, FrequencyMax);
    }

    /// <summary>
    /// Draw Gizmos for floating position colors
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (home != null)
        {
            using (new SetColor(GizmoColor))
            {
                // Home gizmo
                Gizmos.DrawLine(transform.position, home.Value);
                // A size of 0 draws only the line to home.
                if (GizmoSize > 0)
                    Gizmos.DrawSphere(home.Value, GizmoSize);
            }
        }
    }
}
