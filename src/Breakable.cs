using UnityEngine;

/// <summary>
/// Marks an object a charging predator smashes through: it keeps its momentum on hitting it.
/// </summary>
public class Breakable : MonoBehaviour
{
}
