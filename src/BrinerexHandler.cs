/// <summary>
/// Whether the publisher's messages may show; loading a level turns them off.
/// </summary>
public static class BrinerexHandler
{
	public static bool CanShowMessage = true;
}
