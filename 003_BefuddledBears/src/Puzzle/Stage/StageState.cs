/*
 * Holds counters for the stage's scoring balls and projectiles. CountBalls rebuilds the ball
 * counts from BallScoringCollection, asks the RecordsKeeper to check the ball count, and then
 * clears BallChange. ProjectileChange adjusts the projectile count by a signed amount.
 */
using BefuddledBears.Puzzle.PhysicsObjects;
namespace BefuddledBears.Puzzle.Stage
{
    class StageState
    {
        #region Fields (1)

        private ScenePuzzle scene;

        #endregion Fields

        #region Constructors (1)

        public StageState(ScenePuzzle scene)
        {
            
            this.scene = scene;
        }

        #endregion Constructors

        #region Methods (3)

        // Public Methods (3) 

        public void CountBalls()
        {
            BallCount = 0;
            CrumbledCount = 0;
            UndamagedCount = 0;
            foreach (var b in scene.Stage.BallScoringCollection)
            {
                BallCount++;
                // A ball counts as crumbled one step before its maximum: with MaxDamage 3 that
                // means CurrentDamage 2. If MaxDamage is 1, a ball at 0 counts as both crumbled
                // and undamaged.
                if (b.CurrentDamage == b.MaxDamage - 1)
                {
                    CrumbledCount++;
                }
                if (b.CurrentDamage == 0)
                {
                    UndamagedCount++;
                }
            }

            // Runs only after all three counts have been reset and rebuilt.
            scene.RecordsKeeper.CheckBallCount();
            BallChange = false;
        }

      

        public void ProjectileChange(int change)
        {
            // A negative change lowers the count. There is no floor at zero.
            ProjectileCount += change;
        }

        #endregion Methods

        public bool BallChange;
        public int BallCount { get; private set; }

        public int ProjectileCount { get; private set; }

        // Properties (3) 

        public int CrumbledCount { get; private set; }
        public int UndamagedCount { get; private set; }
        public int IncomingSpawnCount { get; set; }
    }
}
