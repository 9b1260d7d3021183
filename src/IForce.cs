/*
 * Contract for a force: its influence at a point, its direction, its strength and its gating.
 */
using UnityEngine;

public interface IForce
{
    float GetInfluence(Vector3 point);
    Quaternion GetDirection();
    float GetForce();
    bool IsBigEnough();
    bool IsGrowthGate();
    Transform Parent { get; }
}
