using UnityEngine;

/// <summary>
/// Marks a creature or squid owned by a NIS: it keeps its grown grade and skips the level intro
/// and outro events.
/// </summary>
public class NisOwned : MonoBehaviour
{
}
