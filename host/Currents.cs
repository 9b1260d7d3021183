using UnityEngine;
using static GameHost.Build;

namespace GameHost
{
	/// <summary>
	/// Level contents: a current (ForceBall) above the squid's path. Unrotated, it pushes along +x; its
	/// reach is half its x scale.
	/// </summary>
	public static class Currents
	{
		public const float BallX = 10f;
		public const float BallY = 8f;
		public const float BallScale = 6f;
		public const float BallForce = 4f;

		public static void Place(int world, int level)
		{
			GameObject ball = Obj("Current", null, BallX, BallY, 0);
			ball.transform.localScale = new Vector3(BallScale, BallScale, BallScale);
			ball.Add<SphereCollider>(c => c.isTrigger = true);
			Sprite("Model", ball);
			ball.Add<ForceBall>(f => f.Force = BallForce);
		}
	}
}
