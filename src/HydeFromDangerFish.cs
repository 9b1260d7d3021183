/*
 * Drives a JekyllAndHyde component's mode from fish danger. In Jekyll mode it times how long the
 * fish has been in AVOID mode with its chaser inside DangerDist. Once that has lasted longer than
 * DangerTime, it asks for Hyde. In Hyde mode it waits SafeTime seconds and then asks for Jekyll.
 * Each mode clears the other mode's timestamp, so every entry into a mode starts a fresh count.
 */
using UnityEngine;
using FenvaVel.Unity.Math;
using FenvaVel.Unity;

[AddComponentMenu("Creatures/HydeFromDangerFish")]
[RequireComponent(typeof(FishStats))]
public class HydeFromDangerFish : JekyllAndHydeHandler
{
    private FishStats   fishStats;
	/// <summary>
	/// Time.time when the current unbroken stretch of danger began; null when there is no danger.
	/// </summary>
	private float?      dangerTime;
	/// <summary>
	/// Time.time of the first Update seen in Hyde mode; null outside Hyde.
	/// </summary>
	private float?      safeTime;

    public float        DangerDist = 5.0f;
	public float        DangerTime = 1.0f;
	public float        SafeTime = 3.0f;

    // properties

	public float? DangerTimer
    {
        // Seconds since danger began, or null when no danger is being timed.
        get { return this.dangerTime.HasValue ? (float?)(Time.time - this.dangerTime.Value) : null;}
    }

	public float? SafeTimer
    {
        get { return this.safeTime.HasValue ? (float?)(Time.time - this.safeTime.Value) : null;}
    }


    public override void JekyllAndHydeAwake (JekyllAndHyde jekyllAndHyde)
    {
        base.JekyllAndHydeAwake (jekyllAndHyde);
        
        // Cached once when awake; RequireComponent keeps a FishStats on the same object.
        this.fishStats = GameObjUtil.GetComponent<FishStats> (this);
    }

    protected override void Reset()
    {
        base.Reset ();
        this.DangerDist = 5.0f;
        this.DangerTime = 1.0f;
        this.SafeTime   = 3.0f;
    }

	protected override void Update()
	{
        base.Update();
        
        if (null != this.JekyllAndHyde)
        {
            Squid.JekyllAndHyde.Mode? mode = this.JekyllAndHyde.Mode;

            if (mode.HasValue)
            {
                switch (mode.Value)
                {
                    case Squid.JekyllAndHyde.Mode.Jekyll:
                    {
                        // Clearing here means a later Hyde stay starts its SafeTime count from
                        // scratch.
                        safeTime = null;

                        // Danger needs the stats, AVOID mode and the chaser inside DangerDist; the
                        // distance is compared in squared form with Vector.TwoDSqrMagnitude.
                        if (null != fishStats && 
                            FishStats.Mode.AVOID == fishStats.FishMode && 
                            Vector.TwoDSqrMagnitude (fishStats.Chaser.transform.position - transform.position) < DangerDist*DangerDist)
                        {
                            if (!dangerTime.HasValue)
                            {
                                dangerTime = Time.time;
                            }

                            // With danger starting at t=10 and DangerTime 1, Hyde is requested on
                            // the first frame after t=11, and again on each frame while the mode
                            // still reads Jekyll.
                            if (Time.time > dangerTime.Value + DangerTime)
                            {
                                this.JekyllAndHyde.EnterMode(Squid.JekyllAndHyde.Mode.Hyde);
                            }
                        }
                        else
                        {
                            // Any frame without danger resets the timer, so the danger must be
                            // unbroken.
                            dangerTime = null;
                        }
                        break;
                    }
                    case Squid.JekyllAndHyde.Mode.Hyde:
                    {
                        dangerTime = null;
                        
                        if (null != fishStats)
                        {
                            if (!safeTime.HasValue)
                            {
                                safeTime = Time.time;
                            }
                            
                            // Hyde lasts SafeTime however close the chaser is; with safeTime 20
                            // and SafeTime 3, Jekyll is requested after t=23.
                            if (Time.time > safeTime.Value + SafeTime)
                            {
                                this.JekyllAndHyde.EnterMode(Squid.JekyllAndHyde.Mode.Jekyll);
                            }
                        }
                        else
                        {
                            // Without FishStats no return is timed, so the object stays in Hyde.
                            safeTime = null;
                        }
                        break;
                    }
                }
            }
        }
	}

}
