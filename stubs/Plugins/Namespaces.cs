// Stand-in for the namespaces of the kits the game imports but takes no type from: OnePF (OpenIAB billing),
// P31 and P31RestKit (Prime31), Cynelio. A namespace with no type in it does not exist in C#, so each holds
// one small internal placeholder type.

namespace OnePF
{
	// Only here so that the namespace exists.
	internal static class NamespacePlaceholder
	{
	}
}

namespace P31
{
	// Only here so that the namespace exists.
	internal static class NamespacePlaceholder
	{
	}
}

namespace P31RestKit
{
	// Only here so that the namespace exists.
	internal static class NamespacePlaceholder
	{
	}
}

namespace Cynelio
{
	// Only here so that the namespace exists.
	internal static class NamespacePlaceholder
	{
	}
}
