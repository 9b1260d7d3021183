// Stand-in for EZ GUI's POINTER_INFO: what a pointer (finger or mouse) did to a control.

public struct POINTER_INFO
{
	/// <summary>
	/// NO_CHANGE is the default: the pointer did nothing to the control.
	/// </summary>
	public enum INPUT_EVENT
	{
		NO_CHANGE,
		TAP
	}

	public INPUT_EVENT evt;
}
