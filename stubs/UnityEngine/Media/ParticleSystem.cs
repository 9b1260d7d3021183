// Stand-in for the Unity engine: ParticleSystem (its settings and whether it plays; no particles exist).
namespace UnityEngine
{
	/// <summary>A system that does not loop stops playing once duration has passed.</summary>
	public class ParticleSystem : Component
	{
		float playedTime;

		public bool loop { get; set; } = true;
		public float duration { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get; private set; }

		/// <summary>Plays this system and, with withChildren, the systems under it.</summary>
		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.isPlaying = true;
				system.playedTime = 0f;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.isPlaying = false;
			}
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		protected internal override void EngineTick(float dt)
		{
			if (isPlaying && !loop)
			{
				playedTime += dt;
				if (playedTime >= duration)
				{
					isPlaying = false;
				}
			}
		}
	}
}
