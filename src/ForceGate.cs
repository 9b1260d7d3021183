/*
 * Shows one of two gate objects depending on whether the player's size has reached SizeToOpen, and
 * acts as a circular force field whose strength and reach depend on that same check. Update sets
 * m_squidBigEnough every frame. GetInfluence, GetForce and the gizmos all read that flag. The
 * trigger callbacks register and unregister the gate with any ForceballResponder that enters or
 * leaves.
 */
using System;
using UnityEngine;
using FenvaVel.Unity;

public class ForceGate : MonoBehaviour, IForce
{
	const float UNSTOPPABLE_FORCE = 10.0f;
	
	public float Force;
	
	public float SizeToOpen;
	
	public GameObject StrongObject;
	public GameObject WeakObject;
	
	bool m_squidBigEnough = false;
	SquidStats squidStats;

    /// <summary>
    /// Both objects start hidden. Update shows the right one on the first frame. The player's
    /// SquidStats is cached once here, so the player must exist before Start runs.
    /// </summary>
    void Start()
    {
        StrongObject.SetActive(false);
        WeakObject.SetActive(false);

        squidStats = FunGame.player.GetComponent<SquidStats>();
    }

    void Update()
    {
        m_squidBigEnough = squidStats.Size >= SizeToOpen;

        // SetActive is called only when an object's state must change, so a frame with no change
        // in size does no work.
        if (m_squidBigEnough)
        {
            if (StrongObject.active)
            {
                StrongObject.SetActive(false);
            }
            if (!WeakObject.active)
            {
                WeakObject.SetActive(true);
            }
        }
        else
        {
            if (WeakObject.active)
            {
                WeakObject.SetActive(false);
            }
            if (!StrongObject.active)
            {
                StrongObject.SetActive(true);
            }
        }
    }

    public bool IsBigEnough() { return m_squidBigEnough; }

    public bool IsGrowthGate()
    {
        return true;	
    }
	
	/// <summary>
	/// Influence is 1 at the centre and falls off along a cosine to 0 at range. A closed gate
	/// reaches 10% further and is flat at full strength wherever radians is below 1, which is about
	/// the inner 64% of its range. For example, with scale 2 and a point 0.5 away, an open gate
	/// gives cos(0.785) ≈ 0.71, while a closed gate (range 1.1, radians 0.71) gives 1.
	/// </summary>
	public float GetInfluence(Vector3 point)
	{
		float distanceSquared = (point - transform.position).sqrMagnitude;
		float radius = 0.5f * transform.localScale.x;
		float range = radius;
		if (!m_squidBigEnough)
        {
            range = radius * 1.1f;
        }

        if (distanceSquared > range * range)
        {
            return 0;
        }

        float radians = (point - transform.position).magnitude / range * Mathf.PI / 2.0f;
        if (!m_squidBigEnough && radians < 1.0f)
        {
            return 1;
        }

        return (float)Math.Cos(radians);
	}
	
	/// <summary>
	/// Returns a (normalized) rotation which corresponds to the direction of this force.
	/// Rotation represents the orientation of the transform of the affected object during this influence.
	/// In worldspace.
	/// </summary>
	/// <returns></returns>
	public Quaternion GetDirection()
	{
		return 
            Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y,
                             transform.rotation.eulerAngles.z - 90);
	}
	
	/// <summary>
	/// The force of the field, in units of m/s.
	/// </summary>
	/// <returns></returns>
	public float GetForce()
	{
        // A closed gate pushes with at least UNSTOPPABLE_FORCE, whatever Force is set to.
        if (!m_squidBigEnough)
        {
            return Mathf.Max(Force, UNSTOPPABLE_FORCE);
        }
		return Force;
	}
	
	public Transform Parent
	{
		get { return transform.parent; }
	}
	
	void OnTriggerEnter(Collider coll)
	{
		ForceballResponder responder = coll.gameObject.GetComponent<ForceballResponder>();
		if (responder != null)
		{
			responder.AddInfluence(this);
		}
	}
	
	void OnTriggerExit(Collider coll)
	{
		ForceballResponder responder = coll.gameObject.GetComponent<ForceballResponder>();
		if (responder != null)
		{
			responder.RemoveInfluence(this);	
		}
	}
	
	void OnDrawGizmos()
	{
		// The ray spans the gate's diameter along the force direction.
		Gizmos.DrawRay(transform.position - GetDirection() * Vector3.up * 0.5f * transform.localScale.x, 
		               GetDirection() * Vector3.up * transform.localScale.x);
		
		Vector3 start = Vector3.zero;
		Vector3 end = Vector3.zero;
		
		// Draws the outline as 120 segments, one every 3 degrees. On the first pass, end is still
		// zero, so start is copied from end and a zero-length line is drawn.
		for (float i = 0; i < 360; i += 3)
		{
			start = end;
			end = (Quaternion.Euler(0, 0, i) * Vector3.up * 0.5f) * transform.localScale.x + transform.position;
			if (start == Vector3.zero)
			{
				start = end;
			}
			Gizmos.DrawLine(start, end);
		}
		
		// Two short lines from the rim back toward the centre form an arrowhead pointing along the
		// force.
		float angle = GetDirection().eulerAngles.z;
		Vector3 center = transform.position + (Quaternion.Euler(0, 0, angle) * Vector3.up * 0.5f * transform.localScale.x);
		Vector3 left = transform.position + (Quaternion.Euler(0, 0, angle + 20) * Vector3.up * 0.3f * transform.localScale.x);
		Vector3 right = transform.position + (Quaternion.Euler(0, 0, angle - 20) * Vector3.up * 0.3f * transform.localScale.x);
		
		Gizmos.DrawLine(center, left);
		Gizmos.DrawLine(center, right);
		                         
	}
	
	/// <summary>
	/// The collider stops acting as a trigger, so it blocks objects physically. Negating the x
	/// scale mirrors the gate and its gizmos.
	/// </summary>
	public void FlipAndBlockGate()
	{
		collider.isTrigger = false;
		
		Vector3 scale = transform.localScale;
		scale.x = scale.x * -1;
		transform.localScale = scale;
	}

}
