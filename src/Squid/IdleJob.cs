/*
 * Inspector-serialized pairing of an Occasion value with an activity name.
 */
using Squid;
using System;
using UnityEngine;

namespace Squid
{
	[Serializable]
	public class IdleJob
	{
		[SerializeField]
		public Occasion Occasion = (Occasion) 0xFF;
		[SerializeField]
		public string Activity = string.Empty;
	}
}
