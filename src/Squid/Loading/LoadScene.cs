namespace Squid.Loading
{
    /// <summary>
    /// Describes a scene to load and on what occasion it gets loaded
    /// </summary>
    public abstract class LoadScene
    {
        /// <summary>
        /// Name of the scene to load
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Occasion of the load
        /// </summary>
        public abstract Occasion When { get; }

        /// <summary>
        /// Name of the front end scene
        /// </summary>
        protected string FeSceneName
        {
            get { return "GUI"; }
        }

        /// <summary>
        /// Name of the scene for the current world and level
        /// </summary>
        protected string CurrentLevelName
        {
            get
            {
                // Worked examples: world 0 with level 1 or below gives "w0_lvl_01"; world 0 level
                // 3 gives "w1_lvl_02"; world 1 level 4 gives "w2_lvl_04".
                int world = MetaGame.currentWorld + 1;
                int level = MetaGame.currentLevel;

                // The first world starts with a separate opening level
                if(MetaGame.currentWorld == 0)
                {
                    if(MetaGame.currentLevel <= 1)
                    {
                        world = 0;
                        level = 1;
                    }
                    else
                    {
                        world = MetaGame.currentWorld + 1;
                        level = MetaGame.currentLevel - 1;
                    }
                }

                // {1:00} pads the level to two digits.
                return string.Format("w{0}_lvl_{1:00}", world, level);
            }
        }


        /// <summary>
        /// Load the front end
        /// </summary>
        public class FE : LoadScene
        {
            private readonly bool levelComplete;

            public FE(bool levelComplete)
            {
                this.levelComplete = levelComplete;
            }

            public override string Name
            {
                get { return FeSceneName; }
            }

            public override Occasion When
            {
                // A completed level returns with Occasion.Over; leaving any other way uses
                // Out.
                get { return levelComplete ? Occasion.Over : Occasion.Out; }
            }
        }


        /// <summary>
        /// Load the current level again
        /// </summary>
        public class CurrentLevel : LoadScene
        {
            public override string Name
            {
                get { return CurrentLevelName; }
            }

            public override Occasion When
            {
                get { return Occasion.In; }
            }
        }


        /// <summary>
        /// Advance to the next level, or to the credits after the last one
        /// </summary>
        public class NextLevel : LoadScene
        {
            /// <summary>
            /// The constructor changes MetaGame, so each NextLevel created advances once. Name and
            /// When then read the updated state.
            /// </summary>
            public NextLevel()
            {
                // Last level of the last world ends the game
                if(MetaGame.currentWorld == 2 && MetaGame.currentLevel == MetaGame.LEVELS_PER_WORLD[MetaGame.currentWorld])
                {
                    MetaGame.InCreditsBecauseGameIsOver = true;
                }
                else
                {
                    MetaGame.NextLevel();
                }
            }

            public override string Name
            {
                // After the last level of world index 2, the front end is loaded with
                // Occasion.Over instead of a level.
                get { return MetaGame.InCreditsBecauseGameIsOver ? FeSceneName : CurrentLevelName; }
            }

            public override Occasion When
            {
                get { return MetaGame.InCreditsBecauseGameIsOver ? Occasion.Over : Occasion.In; }
            }
        }
    }
}
