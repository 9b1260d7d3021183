// Stand-in for EZ GUI's AutoSpriteControlBase: the base of the controls (buttons, sliders); it raises its
// value-changed delegates when the control's value changes.
using UnityEngine;

public abstract class AutoSpriteControlBase : MonoBehaviour, IUIObject
{
	private EZValueChangedDelegate m_changeDelegate;

	public void AddValueChangedDelegate(EZValueChangedDelegate del)
	{
		m_changeDelegate += del;
	}

	/// <summary>
	/// Tells every added delegate that this control's value changed.
	/// </summary>
	protected void RaiseValueChanged()
	{
		if (m_changeDelegate != null)
			m_changeDelegate(this);
	}
}
