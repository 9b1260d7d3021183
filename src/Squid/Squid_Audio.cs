namespace Squid {
    namespace Audio {
        /// <summary> Level "tiers" for sounds that should never play simultaneously.  Note that the maximum number of concurrent sounds allowed is defined in squid_audio_sourceconfig.</summary>
        public enum Priority { Main, Hypno, Predator }   // Note that exhausting a Levee will cause *all* clips with that Priority to be silenced.  Consider carefully!

        /// <summary> Whether a clip is to be paid for from Music or SFX levees.</summary>
        public enum Category { Sfx, Music }

        /// <summary> Storage for a few magic strings having to do with the audio 'CategoryMan' auto options panel. </summary>
        public static class Settings {
            /// <summary>
            /// These labels are the keys the auto options panel shows; renaming one changes what
            /// the player sees.
            /// </summary>
            public const string CategoryLabel = "Audio";
            public const string MuteLabel = "Mute";
            public const string MasterVolumeLabel = "Master Volume";
            public const string SfxVolumeLabel = "Sfx Volume";
            public const string MusicVolumeLabel = "Music Volume";
        }
    }
}
