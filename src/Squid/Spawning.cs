using static FenvaVel.Unity.Types;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Squid {
    public static class Spawning {
        public delegate IEnumerable<Placement> SpawnLocationsDelegate();
        public enum SourceType { Location, Object };
        public enum Distribution { Square, Circle, Blueprint };

        /// <summary>
        /// Pulls every placement eagerly and instantiates them in order. The returned list is
        /// concrete, so enumerating it again does not re-spawn.
        /// </summary>
        public static IEnumerable<GameObject> Instantiate( UnityEngine.Object obj, SpawnLocationsDelegate getSpawnPlacements, FrenzyTracker tracker ) {
            List<GameObject> gameObjs = new List<GameObject>();
            foreach( Placement p in getSpawnPlacements() ) {
                GameObject gameObj = UnityEngine.Object.Instantiate( obj, p.Position, p.Rotation ) as GameObject;
                FenvaVel.Unity.GameObjUtil.CleanName( gameObj );
                gameObjs.Add( gameObj );

                FenvaVel.Debug.Log( Squid.Channel.Eating, "Food @ " + gameObj.transform.position );
                if( tracker != null ) {
                    FunEdible edible = gameObj.GetComponent<FunEdible>();
                    if( edible != null ) {
                        edible.SetFrenzyTracker( tracker );
                    }
                }
            }

            return gameObjs;
        }

        // Assuming that the object is on the ground, origin is postulated to be X units above it.
        // This allows us to cast and ignore the ground as a hit location,
        // determine where the testLocation should lay, relative to the ground,
        // and see if there is any object within the sphere 
        // at the new location so we can reject it.
        public static bool ValidateLocation( Vector3 origin, ref Vector3 testLocation, float bufferDist ) {
            RaycastHit raycastHit;

            bool result = true;
            Vector3 toLocation = testLocation - origin;
            // Casts from origin toward the candidate, reaching bufferDist beyond it, against the
            // world layer mask only. A clear path accepts the location unchanged.
            if( Physics.Raycast( origin, toLocation, out raycastHit, toLocation.magnitude + bufferDist, (int)Squid.World.Layer.Mask ) ) {
                DropSphere( testLocation, new Color( 0.5f, 0, 0 ) );

                Vector3 hitToOrigin = origin - raycastHit.point;
                // On a hit, the candidate is pulled back from the hit point toward origin by a
                // vector derived from bufferDist. It is then rejected if any collider overlaps a
                // sphere of that radius.
                testLocation = FenvaVel.Unity.Math.Vector.Scale( hitToOrigin, bufferDist ) + raycastHit.point;
                result = !Physics.CheckSphere( testLocation, bufferDist );

                DropSphere( testLocation, new Color( 0, 0.5f, 0 ) );
            }
            return result;
        }

        private static void DropSphere( Vector3 location, Color color ) {
        }
    }
}
