using Squid.JekyllAndHyde;
using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents: the two-mode creatures and the hypno responders, off the squid's straight path. A barnacle
	/// below the path (open and edible in Jekyll, shut in Hyde): it shuts when its open time runs out and opens
	/// again once the squid has kept away for 2 s. A prey fish above the squid's start that a hypno trance draws
	/// in; it is not food, so the level's food total only grows by the barnacle. Down and to the left, a puffer
	/// that puffs up (Hyde) when chased close for a second and goes back 3 s later, and a roughie that throbs
	/// in Hyde and changes mode by itself every 3 to 4 s.
	/// </summary>
	public static class TwoModes
	{
		public const float BarnacleX = 12f, BarnacleY = -7f;
		public const float HypnoFishX = 5f, HypnoFishY = 7f;
		public const float PufferX = -20f, PufferY = -24f;
		public const float RoughieX = -28f, RoughieY = -16f;

		public static void Place(int world, int level)
		{
			Barnacle(BarnacleX, BarnacleY);
			HypnoFish(HypnoFishX, HypnoFishY);
			Puffer(PufferX, PufferY);
			Roughie(RoughieX, RoughieY);
		}

		/// <summary>A slow prey fish, its normal body in Jekyll and its puffed body in Hyde.</summary>
		static void Puffer(float x, float y)
		{
			GameObject puffer = Creatures.Fish("Puffer Fish", null, x, y, f => f.Speed = 2f).gameObject;
			GameObject normal = Sprite("Normal", puffer).gameObject;
			GameObject puffed = Sprite("Puffed", puffer).gameObject;
			puffer.Add<JekyllAndHyde>(j =>
			{
				j.Jekyll = Showing(normal, "", 0f, 0f);
				j.Hyde = Showing(puffed, "", 0f, 0f);
			});
			puffer.Add<HydeFromDangerFish>();
		}

		/// <summary>A deep-sea fish whose Appearance throbs in Hyde.</summary>
		static void Roughie(float x, float y)
		{
			GameObject roughie = Creatures.Fish("Roughie", null, x, y).gameObject;
			roughie.Add<JekyllAndHyde>(j =>
			{
				j.Jekyll = Showing(Sprite("Calm", roughie).gameObject, "", 3f, 4f);
				j.Hyde = Showing(Sprite("Throbbing", roughie).gameObject, "", 3f, 4f);
			});
			roughie.Add<DeepSeaRoughie>();
		}

		/// <summary>
		/// Jekyll shows the open shell with the barnacle's meat, Hyde the shut shell; each change takes half a second.
		/// Open, it shuts again after 4 to 6 s.
		/// </summary>
		static void Barnacle(float x, float y)
		{
			GameObject barnacle = Obj("Barnacle", null, x, y, 0);
			Level.Animations(barnacle, "barnacle", "open", "shut");
			barnacle.Add<AnimHelper>();
			GameObject open = Obj("Open", barnacle);
			Sprite("Open Shell", open).gameObject.Add<DeathAppearance>();
			GameObject meat = Obj("Meat", open);
			meat.Add<SphereCollider>(c => c.radius = 0.3f);
			meat.Add<FunEdible>(f => f.GalleryItem = "Barnacle");
			GameObject shut = Obj("Shut", barnacle);
			Sprite("Shut Shell", shut);
			barnacle.Add<JekyllAndHyde>(j =>
			{
				j.Jekyll = Showing(open, "open", 4f, 6f);
				j.Hyde = Showing(shut, "shut", 0f, 0f);
			});
			barnacle.Add<Barnacle>();
		}

		/// <summary>A mode that shows state and loops anim once its half-second change is over; no exit timer if exitMax is 0.</summary>
		static ModeData Showing(GameObject state, string anim, float exitMin, float exitMax)
		{
			var mode = new ModeData();
			mode.Reset();
			mode.TransitionCompleteTimeMin = mode.TransitionCompleteTimeMax = 0.5f;
			mode.StateAnim = anim;
			mode.State.GameObjs.Add(state);
			mode.ExitTimer = exitMax > 0f;
			mode.ExitTimeMin = exitMin;
			mode.ExitTimeMax = exitMax;
			return mode;
		}

		/// <summary>A small prey fish that a hypno trance draws to 2 units from the squid.</summary>
		static void HypnoFish(float x, float y)
		{
			GameObject fish = Obj("Hypno Fish", null, x, y, 0);
			fish.Add<SphereCollider>(c => c.radius = 0.3f);
			fish.Add<Rigidbody>();
			Level.Animations(fish, "hypnoFish", "idle", "swim", "swimTurnL", "swimTurnR", "lookAround", "struggle");
			Sprite("Model", fish);
			fish.Add<FishStats>(f =>
			{
				f.Size = 0.5f;
				f.Speed = 3f;
				f.HypnoSpeed = 2f;
				f.HypnoDist = 2f;
			});
			fish.Add<HypnoTrance>();
		}
	}
}
