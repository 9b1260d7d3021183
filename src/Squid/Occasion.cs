namespace Squid {
    /// <summary>Tags to mark during evolution.</summary>
    [System.Flags] public enum Occasion { 
        /// <summary>Where would the squid currently stand in the food chain?</summary>
        LowerGrade = 1 << 0,
        
        /// <summary>Where would the squid soon stand in the food chain?</summary>
        UpperGrade = 1 << 1 
    }    
}  // namespace Squid
