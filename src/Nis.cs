using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FenvaVel.Unity;
using Debug = FenvaVel.Debug;

/// <summary>
/// A non-interactive sequence: its roles each play one animation on their animator, all at once,
/// while the NIS manager holds the game still; once every role is done the NIS completes. An
/// AutoPlay NIS plays when the level starts.
/// </summary>
public class Nis : MonoBehaviour
{
	/// <summary>
	/// One role of the NIS: the animation it plays, and the animator that performs it. The
	/// scene's own performer is used unless an animator is assigned to the role.
	/// </summary>
	[Serializable]
	public class Portrayal
	{
		public string Role;
		public string Anim;
		public AnimHelper Performer;

		private AnimHelper assigned;

		public AnimHelper Animator
		{
			get { return (assigned != null) ? assigned : Performer; }
			set { assigned = value; }
		}

		public Squid.Nis.Appearance Appearance
		{
			get { return (assigned != null) ? Squid.Nis.Appearance.Role : Squid.Nis.Appearance.Animator; }
		}

		public void Invalidate()
		{
			assigned = null;
		}
	}

	public bool AutoPlay;
	public Squid.Nis.PerformanceType Performance = Squid.Nis.PerformanceType.OnStage;
	public List<Portrayal> Roles = new List<Portrayal>();

	public event Action<Nis> OnComplete = (nis) => { };

	private Squid.Nis.Status status = Squid.Nis.Status.Off;
	private int rolesPlaying;
	private NisManager nisManager;

	public Portrayal GetRole(string role)
	{
		return Roles.FirstOrDefault(portrayal => portrayal.Role == role);
	}

	/// <summary>
	/// Queues the performance; it starts on the next Update. A NIS already under way is not
	/// restarted.
	/// </summary>
	public void Play()
	{
		if (status == Squid.Nis.Status.Off || status == Squid.Nis.Status.Complete)
		{
			status = Squid.Nis.Status.Queued;
			if (nisManager != null)
			{
				nisManager.NisActive = true;
			}
		}
		else
		{
			Debug.Warning("NIS '" + name + "' is already playing!");
		}
	}

	private void Awake()
	{
		nisManager = GameObjUtil.GetComponent<NisManager>("Nis Manager");
	}

	private void Start()
	{
		if (AutoPlay)
		{
			Play();
		}
	}

	private void Update()
	{
		switch (status)
		{
			case Squid.Nis.Status.Queued:
				status = Squid.Nis.Status.Initializing;
				break;
			case Squid.Nis.Status.Initializing:
				StartRoles();
				status = Squid.Nis.Status.Playing;
				break;
			case Squid.Nis.Status.Playing:
				if (rolesPlaying <= 0)
				{
					Complete();
				}
				break;
		}
	}

	private void StartRoles()
	{
		rolesPlaying = 0;
		foreach (Portrayal portrayal in Roles)
		{
			AnimHelper animator = portrayal.Animator;
			// A role with no animator or no animation has nothing to wait for.
			if (animator != null && !string.IsNullOrEmpty(portrayal.Anim))
			{
				++rolesPlaying;
				Debug.Log(Squid.Channel.Nis, () => "NIS '" + name + "' role '" + portrayal.Role + "' plays '" + portrayal.Anim + "'");
				// Any end of the animation, finished, interrupted or missing, ends the role.
				animator.SetAnim(portrayal.Anim, AnimUtil.PlayMode.Start, AnimUtil.WrapMode.Once, new AnimHelper.AnimParams[]
				{
					new AnimHelper.AnimParams.Callback(delegate(Animation component, string animName, AnimCallback.Complete complete) {
						--rolesPlaying;
						return true;
					})
				});
			}
		}
	}

	private void Complete()
	{
		status = Squid.Nis.Status.Complete;
		Debug.Log(Squid.Channel.Nis, () => "NIS '" + name + "' complete");
		if (nisManager != null)
		{
			nisManager.NisActive = false;
		}

		// An on-stage performance forgets the animators assigned to its roles and tells its
		// listeners; an off-stage one keeps them and tells no one.
		if (Performance == Squid.Nis.PerformanceType.OnStage)
		{
			foreach (Portrayal portrayal in Roles)
			{
				portrayal.Invalidate();
			}
			OnComplete(this);
		}
	}
}
