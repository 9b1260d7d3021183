/*
 * Returns a barnacle from Hyde to Jekyll on a timer once the player stays away, and freezes it in
 * a dead look when it is eaten. JekyllAndHydeAwake gathers the animation helper and the
 * DeathAppearance monitor and hooks Eaten onto the child FunEdible. Start passes DeathIntensity to
 * the appearance, and Update schedules and fires the return to Jekyll.
 */
using UnityEngine;
using FenvaVel.Unity;

using Debug = FenvaVel.Debug;



[AddComponentMenu("Creatures/Barnacle")]
public class Barnacle : JekyllAndHydeHandler
{
	public float DeathIntensity = 0.75f;
	public float EnterEdibleSafeDist = 4.0f;
	public float EnterEdibleMin = 2.0f;
	public float EnterEdibleMax = 2.0f;

	private AnimHelper animHelper;
	private GameObjUtil.TreeComponentMonitor<DeathAppearance, MeshRenderer> appearance;
	private float? exitHydeTime;
	
	public override void JekyllAndHydeAwake(JekyllAndHyde jekyllAndHyde)
	{
		base.JekyllAndHydeAwake(jekyllAndHyde);
		
		animHelper = GameObjUtil.GetComponent<AnimHelper>(this);

		appearance = new GameObjUtil.TreeComponentMonitor<DeathAppearance, MeshRenderer>(this);
		
		// Includes inactive children; the asserts expect exactly one FunEdible.
		var edibles = GetComponentsInChildren<FunEdible>(true);
		foreach(var edible in edibles)
		{
			edible.OnEaten += Eaten;
		}
		
		Debug.Assert(edibles.Length > 0, "Failed to find any FunEdible components in '" + name + "'!");
		Debug.Assert(edibles.Length <= 1, "Found too many (" + edibles.Length + ") FunEdible components in '" + name + "'!");
	}
	
	protected override void Start()
	{
		base.Start();
		
		if(appearance.Get() != null)
		{
			appearance.Get().DeathIntensity = DeathIntensity;
		}
	}
	
	protected override void Update()
	{
		base.Update();
		
		if(JekyllAndHyde.Mode != null)
		{
			if(JekyllAndHyde.Mode == Squid.JekyllAndHyde.Mode.Hyde && JekyllAndHyde.ModeEntry == null)
			{
				// A missing player counts as safe. Default values 4 units means the player is safe
				// beyond 4 × 4 = 16 squared units, so a player 3 units away (9) cancels the
				// countdown.
				var distSafe = FunGame.player == null || (FunGame.player.transform.position - transform.position).sqrMagnitude > EnterEdibleSafeDist*EnterEdibleSafeDist;
				if(distSafe)
				{
					if(!exitHydeTime.HasValue)
					{
						// Set once per safe stretch. With the default min and max both 2, the
						// delay is exactly 2 s.
						exitHydeTime = Time.time + Random.Range(EnterEdibleMin, EnterEdibleMax);
					}
				}
				else
				{
					exitHydeTime = null;
				}

				if(exitHydeTime != null && Time.time > exitHydeTime)
				{
					JekyllAndHyde.EnterMode(Squid.JekyllAndHyde.Mode.Jekyll);
					exitHydeTime = null;
				}
			}
		}
	}
	
	void Eaten(FunEdible edible)
	{
		// Disabling JekyllAndHyde stops further mode changes, and the animation is halted before
		// the appearance is marked dead.
		JekyllAndHyde.enabled = false;
		if(animHelper != null)
		{
			animHelper.AnimComponent.enabled = false;
		}
		if(appearance.Get() != null)
		{
			appearance.Get().Dead = true;
		}
	}
}
