using UnityEngine;
using FenvaVel.Unity;

/// <summary>
/// Base for the creature scripts that drive or follow a JekyllAndHyde on the same object: Awake
/// looks the switcher up and hands it to JekyllAndHydeAwake, and every mode the switcher enters
/// is passed to OnNewMode.
/// </summary>
[RequireComponent(typeof(JekyllAndHyde))]
public abstract class JekyllAndHydeHandler : MonoBehaviour
{
	private JekyllAndHyde jekyllAndHyde;

	public JekyllAndHyde JekyllAndHyde
	{
		get { return jekyllAndHyde; }
	}

	public virtual void JekyllAndHydeAwake(JekyllAndHyde jekyllAndHyde)
	{
		this.jekyllAndHyde = jekyllAndHyde;
	}

	public virtual void OnNewMode(Squid.JekyllAndHyde.Mode? newMode)
	{
	}

	protected virtual void Awake()
	{
		JekyllAndHyde found = GameObjUtil.GetComponent<JekyllAndHyde>(this);
		if (found != null)
		{
			JekyllAndHydeAwake(found);
		}
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void Reset()
	{
	}
}
