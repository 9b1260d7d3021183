/*
 * Applies contact damage from a trigger. OnTriggerEnter walks up from the collider to find the
 * player, or the nearest FishStats owner, and filters by the Target flags and, for creatures, by
 * hostility. When damage is enabled in MetaGame, CollideEffect tells this object's parent (or
 * itself) that it inflicted damage and plays its hit reaction, then broadcasts Damage to the
 * victim. Squid.Damage holds the flags.
 */
using FenvaVel.Unity;
using UnityEngine;

public class Damage : MonoBehaviour
{
	public Squid.Damage.Target Target						= Squid.Damage.DefaultTarget;
	public int DamagePoints									= 1;
	
	public const int DamagePointsMinLimit					= 1;
	public const int DamagePointsMaxLimit					= 3;
	
	void Reset()
	{
		Target												= Squid.Damage.DefaultTarget;	
		DamagePoints										= 1;
	}
	
	void OnTriggerEnter(Collider collInfo)
	{
		// does the impact impinge the squid?
		var parent												= collInfo.transform;
		// The loop also stops at a root that is not the player, so the check below is still
		// needed.
		while(parent.gameObject != FunGame.player && parent.parent != null) {
			parent												= parent.parent;
		}
		
		if(parent.gameObject == FunGame.player)
		{
			// With Target = Creatures (2), 2 & 1 = 0, so the player is ignored.
			if((Target & Squid.Damage.Target.Squid) == Squid.Damage.Target.Squid)
			{
				CollideEffect(parent.gameObject);
			}
		}
		else
		{
			// maybe another creature
			parent												= collInfo.transform;
			while(parent.GetComponent<FishStats>() == null && parent.parent != null) {
				parent											= parent.parent;
			}
			var fish											= parent.GetComponent<FishStats>();
			if(fish != null && fish.IsHostile && (Target & Squid.Damage.Target.Creatures) == Squid.Damage.Target.Creatures)
			{
				CollideEffect(fish.gameObject);
			}
		}
	}
	
	void CollideEffect(GameObject damageGameObj)
	{
		if(MetaGame.EnabledDamage)
		{
			var gameObj											= transform.parent != null ? transform.parent : transform;
			gameObj.BroadcastMessage("InflictDamage", damageGameObj, SendMessageOptions.DontRequireReceiver);
			gameObj.BroadcastMessage("Event", "InflictDamage", SendMessageOptions.DontRequireReceiver);
			
			// flip animation
			var animHelper										= gameObj.GetComponentInChildren<AnimHelper>();
			if(animHelper != null)
			{
				// Returns to idle whether hitReaction finished or was interrupted.
				animHelper.SetAnim("hitReaction", AnimUtil.WrapMode.Once, new AnimHelper.AnimParams [] {
					new AnimHelper.AnimParams.Callback(delegate (Animation component, string name, AnimCallback.Complete complete) {
						animHelper.SetAnim("idle", AnimUtil.WrapMode.Loop, new AnimHelper.AnimParams [] {});
						return true;
					}),
				});
			}
			
			var info											= new HealthManager.DamageInfo(gameObject, DamagePoints, false);

			damageGameObj.BroadcastMessage("Damage", info, SendMessageOptions.DontRequireReceiver);
		}
	}
}

namespace Squid
{
	public static class Damage
	{
		/// <summary>
		/// Both flags, value 3.
		/// </summary>
		public static Damage.Target DefaultTarget				= Damage.Target.Squid | Damage.Target.Creatures;

		[System.Flags]
		public enum Target
		{
			Squid												= 1,
			Creatures											= 2,
		}
	}
}
