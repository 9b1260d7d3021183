namespace Squid
{
	namespace Nis
	{
		/// <summary>
		/// Marks a component that must hold still while a NIS plays.
		/// </summary>
		public interface INeedsImmobilization
		{
		}
	}
}
