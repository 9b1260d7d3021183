// Stand-in for EZ GUI's IUIObject and EZValueChangedDelegate: a control that reports changes of its value to
// the delegates added to it.

/// <summary>
/// A GUI control, as handed to the delegates it raises.
/// </summary>
public interface IUIObject
{
}

/// <summary>
/// Called with the control whose value changed.
/// </summary>
public delegate void EZValueChangedDelegate(IUIObject obj);
