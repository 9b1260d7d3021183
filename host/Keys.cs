using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents: the key of the special level (world 1, level 10) in level 1-2 (scene w1_lvl_01), above the
	/// squid's straight path beyond the checkpoint. Touched, it opens its unlock notice; once the level's results
	/// show, the special level is open on level select. Its sound and burst stand beside it, as they play on after
	/// the key itself is gone.
	/// </summary>
	public static class Keys
	{
		public const int KeyWorld = 1, KeyLevel = 1;
		public const int SpecialLevel = 10;
		public static readonly Vector3 KeyPosition = new Vector3(36f, 5f, 0f);

		public static void Place(int world, int level)
		{
			if (world != KeyWorld || level != KeyLevel)
				return;
			GameObject open = Obj("Key Open", null, KeyPosition.x, KeyPosition.y, KeyPosition.z);
			AudioSource sound = open.Add<AudioSource>(a =>
			{
				a.clip = Clip("Key", 1f);
				a.playOnAwake = false;
			});
			ParticleSystem burst = open.Add<ParticleSystem>();

			GameObject key = Obj("Special Key", null, KeyPosition.x, KeyPosition.y, KeyPosition.z);
			Sprite("Model", key);
			key.Add<SphereCollider>(c =>
			{
				c.radius = 1f;
				c.isTrigger = true;
			});
			key.Add<KeyUnlockLevel>(k =>
			{
				k.keyLevelToUnlock = SpecialLevel;
				k.audioSrc = sound;
				k.openParticles = burst;
			});
		}
	}
}
