/// <summary>
/// Global static slot holding one LoadScene value, readable and writable anywhere.
/// </summary>
public static class WhichLevelToLoadInfo
{
    public static Squid.Loading.LoadScene scene;
}
