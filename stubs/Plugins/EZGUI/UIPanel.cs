// Stand-in for EZ GUI's UIPanel: a screen of controls. Its UIPanelManager brings it in by activating its
// GameObject and takes it out by deactivating it.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
