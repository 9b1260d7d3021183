using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lives on the squid (with its collider) and keeps the forces it is inside: currents (ForceBall)
/// and growth gates (ForceGate) add and remove themselves from their triggers. SquidMove asks it
/// each frame for the net push at the squid's position.
/// </summary>
public class ForceballResponder : MonoBehaviour
{
	private readonly List<IForce> m_influences = new List<IForce>();

	/// <summary>
	/// The forces in contact, in the order they arrived.
	/// </summary>
	public IEnumerable<IForce> Influences
	{
		get { return m_influences; }
	}

	/// <summary>
	/// True while a growth gate is among the influences.
	/// </summary>
	public bool IsGrowthGate
	{
		get { return m_influences.Any(influence => influence.IsGrowthGate()); }
	}

	/// <summary>
	/// True when the squid is big enough for every growth gate it touches (so also when it touches
	/// none); plain currents have no say.
	/// </summary>
	public bool IsBigEnough
	{
		get { return m_influences.Where(influence => influence.IsGrowthGate()).All(influence => influence.IsBigEnough()); }
	}

	/// <summary>
	/// Adding a force already held does nothing.
	/// </summary>
	public void AddInfluence(IForce influence)
	{
		if (!m_influences.Contains(influence))
		{
			m_influences.Add(influence);
		}
	}

	/// <summary>
	/// Removing a force not held does nothing.
	/// </summary>
	public void RemoveInfluence(IForce influence)
	{
		m_influences.Remove(influence);
	}

	public void Clear()
	{
		m_influences.Clear();
	}

	/// <summary>
	/// The net push in world units per second: for each force, its direction (its rotation turning
	/// up) times its force times its fall-off at the squid's position. Zero while currents are
	/// switched off. The forces are in world space, so the squid's rotation does not turn them.
	/// </summary>
	public Vector3 GetNetForce(Quaternion rotation)
	{
		Vector3 netForce = Vector3.zero;
		if (!MetaGame.EnabledCurrents)
		{
			return netForce;
		}

		// A force destroyed while the squid was inside it sends no trigger exit.
		m_influences.RemoveAll(influence => influence is Object && (Object)influence == null);

		Vector3 position = transform.position;
		foreach (IForce influence in m_influences)
		{
			float falloff = influence.GetInfluence(position);
			if (falloff > 0)
			{
				netForce += (influence.GetDirection() * Vector3.up) * (influence.GetForce() * falloff);
			}
		}
		return netForce;
	}
}
