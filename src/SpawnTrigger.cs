using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Forwards a trigger entry to every listed Spawner. Entries in spawnerObjects that have no Spawner
/// component are silently skipped.
/// </summary>
public class SpawnTrigger : MonoBehaviour
{
    public GameObject[] spawnerObjects;
    public bool destroyAfterSpawn = true;

    private List<Spawner> spawners = new List<Spawner>();

    // Use this for initialization
    void Start()
    {
        foreach( GameObject go in spawnerObjects)
        {
            Spawner spawner = go.GetComponent<Spawner>();
            if (spawner)
            {
                spawners.Add(spawner);
            }
        }
        Collider col = gameObject.GetComponent<Collider>();
        if (!col)
        {
            Debug.Log("No Collider attached to SpawnTrigger");
            return;
        }
        // Without a collider OnTriggerEnter never fires, so spawning here only happens through
        // other callers.
        col.isTrigger = true;
    }

    void OnTriggerEnter()
    {
        foreach(Spawner spawner in spawners)
        {
            spawner.Spawn();
        }

        if( destroyAfterSpawn ) {
            // This destroys only this component, not the GameObject, at the end of the frame; the
            // list is emptied at once, so another entry in the same step spawns nothing more.
            spawners.Clear();
            Destroy(this);
        }
    }
}
