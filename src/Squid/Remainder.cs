/*
 * Enum with two values, Share and Discard, under Squid.Anim.
 */
using UnityEngine;
using FenvaVel.Unity;

namespace Squid
{
	namespace Anim
	{
		public enum Remainder { Share, Discard }
    }
}
