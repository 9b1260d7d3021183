/*
 * On every enable, deactivates its object unless MetaGame.currentWorld equals World.
 */
using UnityEngine;

[AddComponentMenu("UI/World Dependent Item")]
public class WorldDependentItem : MonoBehaviour {
    public int World;

    void OnEnable() {
        if (MetaGame.currentWorld != World){
        	gameObject.SetActive(false);
        }
    }
}
