namespace Squid
{
    namespace FacialAnimation
    {
        public enum Emotion 
		{
			/// <summary>
			/// Each AnimName is the clip played for that emotion; renaming a clip breaks the link.
			/// </summary>
			[AnimName("")]             Off,
			[AnimName("faceNeutral")]  Neutral,
			[AnimName("faceHappy")]    Happy,
			[AnimName("faceSad")]      Sad,
			[AnimName("faceAngry")]    Angry,
			[AnimName("faceScared")]   Scared,
			[AnimName("faceShocked")]  Shocked,	// Either suprised (usu. good or unknown) or disgusted (usu. bad)
			[AnimName("faceSneaky")]   Sneaky,
		}
		
        /// <summary>
        /// Each mindset maps to one Emotion through its attribute; several mindsets can share an
        /// emotion.
        /// </summary>
        public enum Mindset 
		{
			[Emotion(Emotion.Neutral)] Neutral,
			
			/// <summary>
			/// Environmental marks moods caused by the surroundings, not by player actions or
			/// events.
			/// </summary>
			[Environmental]
			[Emotion(Emotion.Happy)]   HappyEnvironmental,
			[Environmental]
			[Emotion(Emotion.Scared)]  ScaredEnvironmental,
			[Environmental]
			[Emotion(Emotion.Angry)]   AngryEnvironmental,
			[Emotion(Emotion.Shocked)] [Environmental]  ShockedEnvironmental,	// e.g. smacked into a wall because current was slow to start.
			[Emotion(Emotion.Sneaky)]  [Environmental]  SneakyEnvironmental,	// e.g. near chokepoint in a patrol zone.
	        [Emotion(Emotion.Sad)]     [Environmental]  SadEnvironmental,		// "Squid sees something ook", e.g. uneaten fish being eaten.
			
			[Emotion(Emotion.Happy)]   HappyAchievement,
			[Emotion(Emotion.Happy)]   HappyFoundTreasure,
	        
			[Emotion(Emotion.Scared)]  ScaredDuringChase,  
			[Emotion(Emotion.Shocked)] ShockedPredatorBite,  
			[Emotion(Emotion.Shocked)] ShockedSwimmingWithCurrent,  
	        
			[Emotion(Emotion.Angry)]   AngryAfterDamage,  
			[Emotion(Emotion.Angry)]   AngrySwimmingIntoCurrent,  
	        
			[Emotion(Emotion.Sneaky)]  SneakyNearTrap,  
			[Emotion(Emotion.Sneaky)]  SneakyAfterBaitingPredators,  
			
			[Emotion(Emotion.Neutral)] NeutralDuringNis,
	        
			/// <summary>
			/// Off maps to the empty animation name, so the face shows no expression in these
			/// states.
			/// </summary>
			[Emotion(Emotion.Off)] OffDuringInactiveIdle,
			[Emotion(Emotion.Off)] OffDuringHypnotizing,
			[Emotion(Emotion.Off)] OffDuringCamouflage,
			[Emotion(Emotion.Off)] OffDuringDamage,
			[Emotion(Emotion.Off)] OffDuringDeath,
			[Emotion(Emotion.Off)] OffDuringStatsScreen,
			[Emotion(Emotion.Off)] OffDuringNis,
		}
	}
}
