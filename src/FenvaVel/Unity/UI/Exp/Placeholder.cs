namespace FenvaVel.Unity.UI.Exp
{
	/// <summary>
	/// Files import this namespace but use nothing from it; a namespace exists only while it
	/// declares a type, so this empty one keeps it.
	/// </summary>
	internal static class Placeholder
	{
	}
}
