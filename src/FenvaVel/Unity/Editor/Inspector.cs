/*
 * Static inspector helper whose SetDirty takes an object and runs no statements.
 */
using System;
using UnityEngine;
using Component = UnityEngine.Component;
using Debug = FenvaVel.Debug;
using Object = UnityEngine.Object;

namespace FenvaVel.Unity.Editor
{
	public static class Inspector
	{
		public static void SetDirty(Object target)
		{
		}

	}
}
