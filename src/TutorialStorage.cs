/*
 * Keeps per-lesson done flags in a dictionary and in PlayerPrefs, as 0 or 1 under a prefix plus
 * the lesson name. Every Lesson value is loaded in Awake, or on first read if the dictionary is
 * still empty. Each write updates both stores.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FenvaVel;
using FenvaVel.Unity;
using FenvaVel.Unity.Extensions;

using Squid.Tutorial;


[AddComponentMenu("Tutorial/Tutorial Storage")]
public class TutorialStorage : MonoBehaviour
{
	private const string StoragePrefix = "TutorialLesson";
	
	
	private readonly Dictionary<Lesson, bool> lessons = new Dictionary<Lesson, bool>();
	

	public bool this[Lesson lesson]
	{
		get
		{
			if (lessons.Count == 0)
				Load();
			// After Load every declared Lesson has an entry, so this lookup finds it.
			return lessons[lesson];
		}
		set
		{
			lessons[lesson] = value;
			PlayerPrefs.SetInt(StorageString(lesson), (value ? 1 : 0));
			this.SetDirty();
		}
	}
	
	/// <summary>
	/// Static and clears PlayerPrefs only; a live instance keeps its loaded flags.
	/// </summary>
	public static void ResetAllFromFrontEnd()
	{
		foreach (Lesson lesson in Enum.GetValues(typeof(Lesson)))
			PlayerPrefs.DeleteKey(StorageString(lesson));
	}

	public void ResetAll()
	{
		foreach (Lesson lesson in Enum.GetValues(typeof(Lesson)))
		{
			PlayerPrefs.DeleteKey(StorageString(lesson));
			lessons[lesson] = false;
		}

		this.SetDirty();
	}
	
	
	private void Awake()
	{
		Load();
	}
	
	private void Load()
	{
		foreach (Lesson lesson in Enum.GetValues(typeof(Lesson)))
		{
			int value = PlayerPrefs.GetInt(StorageString(lesson), 0);
			lessons[lesson] = (value == 0) ? false : true;
		}
	}
	
	private static string StorageString(Lesson lesson)
	{
		// E.g. a lesson named A is stored under "TutorialLessonA".
		return StoragePrefix + lesson.ToString();
	}
}
