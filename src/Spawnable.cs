/*
 * Tracks whether a spawned object has run both its frame and physics update since it was last
 * asked to. Spawner packs use this to deactivate only objects at rest. RequireUpdate sets both
 * flags, and Update and FixedUpdate each clear one, so overrides must call base.
 */
using System;
using UnityEngine;

public abstract class Spawnable : MonoBehaviour
{
    private Spawner.SpawnPack spawnPack;

    public virtual bool IsAtRest { get { return requireUpdate == RequiredUpdate.None; } }

    public Spawner.SpawnPack SpawnPack {
        get { return spawnPack; }
        set { 
            spawnPack = value;
            // Logs the size of the pack, or 0 when the pack is cleared.
            FenvaVel.Debug.Log( Squid.Channel.Creatures, "Creature '" + name + "' has " + ( spawnPack != null ? spawnPack.ObjCount : 0 ) + " spawnmates." );
        }
    }

    [Flags]
    private enum RequiredUpdate {
        None        = 0x0,
        Update      = 0x1,
        FixedUpdate = 0x2,

        All = Update | FixedUpdate,
    }
    private RequiredUpdate requireUpdate;

    public void RequireUpdate() { requireUpdate = RequiredUpdate.All; }
    protected virtual void Update() { requireUpdate &= ~RequiredUpdate.Update; }
    protected virtual void FixedUpdate() { requireUpdate &= ~RequiredUpdate.FixedUpdate; }
}
