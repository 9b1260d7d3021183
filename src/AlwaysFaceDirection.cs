/*
 * Keeps an object pointing one of four fixed directions whatever its parent's rotation, in edit
 * mode as well as in play. Reset, Awake and every Update call FaceDirection, which reads the
 * parent's world angles and cancels the parent's z spin in the child's local rotation.
 */
using FenvaVel.Unity.Math;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class AlwaysFaceDirection : MonoBehaviour
{
    public enum Dir {
        Up,
        Left,
        Down,
        Right,
    }
    public Dir Direction = Dir.Up;

    /// <summary>
    /// Target angle about z for each direction: Up is 0, and each step in the enum adds 90.
    /// </summary>
    static Dictionary<Dir, float> sDirectionDegrees;
    static AlwaysFaceDirection()
    {
        sDirectionDegrees = new Dictionary<Dir, float>();
        sDirectionDegrees[Dir.Up] = 0;
        sDirectionDegrees[Dir.Left] = 90;
        sDirectionDegrees[Dir.Down] = 180;
        sDirectionDegrees[Dir.Right] = 270;
    }

    void Reset() {
        FenvaVel.Debug.Assert( this.transform.parent != null, "AlwaysFaceDirection needs to be on a child node!" );
        FaceDirection();
    }

    private void Awake()
    {
        FenvaVel.Debug.Assert( this.transform.parent != null, "AlwaysFaceDirection needs to be on a child node!" );
        FaceDirection();
    }

    void Update()
    {
        FaceDirection();
    }

    private void FaceDirection()
    {
        if( this.transform.parent != null )
        {
            Vector3 euler = this.transform.parent.eulerAngles;
            // Left (90) under a parent at z 30 gives a local z of 60; Up under the same parent
            // gives -30, normalized to 330.
            euler.z = FenvaVel.Unity.Math.Angle.Deg.Normalize( sDirectionDegrees[Direction] - euler.z, FenvaVel.Unity.Math.Angle.Deg.Range.ZeroTo360 );
            this.transform.localEulerAngles = euler;
        }
    }
}
