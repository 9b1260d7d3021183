using UnityEngine;
using FenvaVel.Unity;
using Squid.Gameplay;
using Squid.Tutorial;

/// <summary>
/// Lives on "Gameplay" and says whether a gated feature may be used. A feature set to
/// AfterTutorial opens once its tutorial lesson has been seen (the TutorialManager on the same
/// object answers that); AfterTutorialAlwaysEditor is also open in the editor.
/// </summary>
public class FeatureManager : MonoBehaviour
{
	public FeatureAllowed Inking = FeatureAllowed.Always;
	public FeatureAllowed Hypno = FeatureAllowed.Always;

	private TutorialManager tutorialManager;

	public bool IsAllowed(Feature feature)
	{
		switch (Setting(feature))
		{
			case FeatureAllowed.AfterTutorialAlwaysEditor:
				return Application.isEditor || LessonSeen(feature);
			case FeatureAllowed.AfterTutorial:
				return LessonSeen(feature);
			default:
				return true;
		}
	}

	private void Reset()
	{
		Inking = FeatureAllowed.Always;
		Hypno = FeatureAllowed.Always;
	}

	private void Awake()
	{
		tutorialManager = GetComponent<TutorialManager>();
	}

	private FeatureAllowed Setting(Feature feature)
	{
		return (feature == Feature.Hypno) ? Hypno : Inking;
	}

	/// <summary>
	/// With no TutorialManager there is no lesson to wait for, so the feature is open.
	/// </summary>
	private bool LessonSeen(Feature feature)
	{
		if (tutorialManager == null)
		{
			return true;
		}
		return tutorialManager[(feature == Feature.Hypno) ? Lesson.W0L1_Hypno : Lesson.W0L1_Inking];
	}
}
