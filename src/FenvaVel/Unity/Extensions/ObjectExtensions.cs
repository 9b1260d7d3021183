using FenvaVel.Unity.Editor;

namespace FenvaVel.Unity.Extensions
{
	public static class ObjectExtensions
	{
		/// <summary>
		/// Marks the object changed, as Inspector.SetDirty does.
		/// </summary>
		public static void SetDirty(this UnityEngine.Object target)
		{
			Inspector.SetDirty(target);
		}
	}
}
