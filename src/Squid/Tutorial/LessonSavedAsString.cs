/*
 * Serializable, non-generic binding of NullableEnumSavedAsString to Lesson, constructible empty or
 * with an initial lesson.
 */
using System;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;
using static FenvaVel.Unity.Types;

namespace Squid.Tutorial
{
	[Serializable]
	public class LessonSavedAsString : NullableEnumSavedAsString<Lesson>
	{
		public LessonSavedAsString() { }
		public LessonSavedAsString(Lesson lesson) : base(lesson) { }
	}
}
