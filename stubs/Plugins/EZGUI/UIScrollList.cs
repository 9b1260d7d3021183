// Stand-in for EZ GUI's UIScrollList: a scrolling list of controls. The game only holds a reference to one, so
// it has no members here.
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
}
