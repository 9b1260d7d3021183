namespace Squid
{
    namespace Nis
    {
        /// <summary> Whether the role has been filled by Animator, or by assigning a squidlink to Performer's roleslots manually. </summary>
        public enum Appearance {  
            /// <summary> Role has been filled by matching it to a prefab. </summary>
            Animator, 
            
            /// <summary> Role has been filled by manually by assigning a squidlink directly to a roleslot in Performer.</summary>
            Role, 
        }

        /// <summary> Whether it is desirable to allow persistent data to continue between performances. </summary>
        public enum PerformanceType {  
            /// <summary> At end of performance, invalidate any persistent data.  (Triggers OnDone callbacks.)</summary>
            OnStage, 
            
            /// <summary> At end of performance, retain data about which roles are attached to animate what. (Does NOT call OnDone callbacks.)</summary>
            OffStage,
        }
		
		/// <summary> State of the NIS Animman's progress through its set of animations. </summary>
		public enum Status { 
			/// <summary> Nothing queued or playing. </summary>
			Off, 
			
			/// <summary> Something queued, but next animation isn't playing yet. </summary>
			Queued, 

			/// <summary> Queued animation about to start. </summary>
			Initializing, 

			/// <summary> Currently running an animation. </summary>
			Playing, 

			/// <summary> Played all the queued animations. </summary>
			Complete 
		}
    }
}
