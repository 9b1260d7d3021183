using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using FenvaVel;
using Debug = FenvaVel.Debug;

/// <summary>
/// Associates MonoBehaviours of a certain type while the including Game Objects are active.
/// Subclasses should be defined as single-implementation classes inheriting Association.
/// MonoBehaviours defined inheriting a subclass of Association can call the static Get...<>
/// method for their parallel Association type when needed... zero setup required.
/// </summary>
public abstract class Association : MonoBehaviour
{
    protected Association()
    {}
    
    /// <summary>
    /// Keyed by each object's concrete type, while Get&lt;T&gt; also gathers subtypes of T. Being
    /// static, the sets outlive scene loads, so only enabled instances should be in them.
    /// </summary>
    private static readonly Dictionary<Type, HashSet<Association>> sAssociations =
      new Dictionary<Type, HashSet<Association>>();

    /// <summary>
    /// Gets the set of Associations that are enabled for a certain type.
    /// </summary>
    /// <returns>The set of Asoociations for the specified type</returns>
    public static IEnumerable<T> Get<T>() where T : Association
    {
        // Returns a new list, so callers may enable or disable associations while walking the
        // result.
        Type associationType = typeof(T);
        var results = new List<T>();

        foreach (var association in sAssociations)
        {
            if (associationType.IsAssignableFrom(association.Key))
            {
                results.AddRange(association.Value.Cast<T>());
            }
        }
        return results;
    }

    protected virtual void OnEnable()
    {
        // Application must be playing, since update/lateupdate will not fire in editor/etc...
        // Only tracked while playing. Edit-mode enables are ignored, so each add is matched by the
        // guarded remove in OnDisable.
        if (Application.isPlaying)
        {
            Type associationType = this.GetType();

            if (!sAssociations.ContainsKey(associationType))
            {
                // The UI loading case... when scenes reload, static variables are reset.
                sAssociations[associationType] = new HashSet<Association>();
            }

            bool success = sAssociations[associationType].Add(this);
            Debug.Assert(success, "Failed to add '" + this.name +
                "' to the set of '" + associationType.Name + "': already present!");
        }
    }

    protected virtual void OnDisable()
    {
        // Application must be playing, since update/lateupdate will not fire in editor/etc...
        if (Application.isPlaying)
        {
            Type associationType = this.GetType();

            if (!sAssociations.ContainsKey(associationType))
            {
                // A missing set is only expected for an object that is being deactivated. The set
                // is recreated so that later adds find it.
                Debug.Assert(this.gameObject.active == false, "Logic error: set of Associations for type '" + 
                    associationType.Name + "' does not exist in dictionary!");
                sAssociations[associationType] = new HashSet<Association>();
            }
            else
            {
                bool success = sAssociations[associationType].Remove(this);
                Debug.Assert(success, "Failed to remove '" + this.name + "' from"+
                    " the set of '" + associationType.Name + "': not present!");
            }
        }
    }
}
