/*
 * Holds an attack's in and out animation names, its damage timing and its damage entries. Reset
 * restores the initial names, sets AtAttackApex and clears Damages.
 */
using System;
using System.Collections.Generic;

namespace Squid.Attacking
{
    [Serializable]
    public class AttackData
    {
        public DamageDuration DamageDuration;
        public string InAnim = "attackIn";
        public string OutAnim = "attackOut";

        // Comp Data
        public List<DamageData> Damages = new List<DamageData>();

        // Methods
        public void Reset()
        {
            this.InAnim = "attackIn";
            this.OutAnim = "attackOut";
            this.DamageDuration = DamageDuration.AtAttackApex;
            this.Damages.Clear();
        }
    }
}
