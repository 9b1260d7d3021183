using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Squid.Nis;
using Debug = FenvaVel.Debug;

/// <summary>
/// Lives on "Nis Manager". While a NIS (cut scene, tutorial window, grow sequence, reset) is
/// active, every enabled script that needs immobilization is switched off and its body held
/// still, except on objects the NIS owns; clearing NisActive switches those scripts back on.
/// </summary>
public class NisManager : MonoBehaviour
{
	private bool nisActive;
	private readonly List<MonoBehaviour> immobilized = new List<MonoBehaviour>();

	public bool NisActive
	{
		get { return nisActive; }
		set
		{
			if (value != nisActive)
			{
				nisActive = value;
				Debug.Log(Squid.Channel.Nis, () => "NisActive " + nisActive);
				if (nisActive)
				{
					Immobilize();
				}
				else
				{
					Release();
				}
			}
		}
	}

	private void Immobilize()
	{
		var needing = from behaviour in FindObjectsOfType<MonoBehaviour>()
					  where behaviour is INeedsImmobilization && behaviour.enabled && behaviour.GetComponent<NisOwned>() == null
					  select behaviour;
		foreach (MonoBehaviour behaviour in needing.ToList())
		{
			behaviour.enabled = false;
			immobilized.Add(behaviour);
		}
		HoldStill();
	}

	private void Release()
	{
		// Scripts destroyed during the NIS are skipped.
		foreach (MonoBehaviour behaviour in immobilized)
		{
			if (behaviour != null)
			{
				behaviour.enabled = true;
			}
		}
		immobilized.Clear();
	}

	private void HoldStill()
	{
		foreach (MonoBehaviour behaviour in immobilized)
		{
			if (behaviour != null && behaviour.rigidbody != null)
			{
				behaviour.rigidbody.velocity = Vector3.zero;
			}
		}
	}

	private void Update()
	{
		if (nisActive)
		{
			HoldStill();
		}
	}
}
