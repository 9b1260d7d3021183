// Stand-in for EZ GUI's UISlider: a slider whose value runs from 0 to 1; setting a different value raises the
// value-changed delegates.
using UnityEngine;

public class UISlider : AutoSpriteControlBase
{
	// Kept in the scene or prefab, so a copy made by Instantiate starts at the same value.
	[SerializeField]
	private float m_value;

	/// <summary>
	/// Setting the value it already has raises nothing, so a listener that writes the value back stops there.
	/// </summary>
	public float Value
	{
		get { return m_value; }
		set
		{
			float newValue = Mathf.Clamp01(value);
			if (newValue == m_value)
				return;
			m_value = newValue;
			RaiseValueChanged();
		}
	}
}
