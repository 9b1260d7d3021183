/*
 * Stores one damage entry as an optional transform inside a given root, plus a distance that the
 * setter keeps at or above zero.
 */
using System;
using FenvaVel;
using FenvaVel.Unity;
using UnityEngine;
using Debug = FenvaVel.Debug;

namespace Squid.Attacking
{
    [Serializable]
    public class DamageData
    {
        // Constants
        public const float DistanceMinLimit = 0f;
        public const float DistanceMaxLimit = 15f;

        // Serialized Data
        [SerializeField, HideInInspector]
        private Transform transform;

        [SerializeField, HideInInspector]
        private float distance = 2.5f;

        // Properties
        public float Distance
        {
            get { return this.distance; }
            // Only the lower limit is applied here, so -1 becomes 0 while values above
            // DistanceMaxLimit are kept.
            set { this.distance = Mathf.Max(DistanceMinLimit, value); }
        }

        public Transform Transform
        {
            get { return this.transform; }
        }

        // Methods
        public void Reset()
        {
            this.distance = 2.5f;
            this.transform = null;
        }

        /// <summary>
        /// Passing the current transform succeeds without any checks. Otherwise null, the root
        /// itself or a descendant of it is accepted; anything else logs a warning, keeps the old
        /// transform and returns false.
        /// </summary>
        public bool SetTransform(Transform transform, Transform root)
        {
            bool success = true;
            if (transform != this.transform)
            {
                if (transform == null || transform == root || GameObjUtil.IsDescendentOf(transform, root))
                {
                    this.transform = transform;
                }
                else
                {
                    Debug.Warning("Damage Transform must be descended from Game Object '" + root + "'!");
                    success = false;
                }
            }
            return success;
        }
    }
}
