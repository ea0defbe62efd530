namespace BefuddledBears.Puzzle.Players
{
    /// <summary>
    /// Per-player match statistics. The results pages and the profile counters read them.
    /// </summary>
    struct ScoreKeeperPlayer
    {
        public bool IsWin;
        public float Score; // used to determine if item done
        public int ItemsUsed; // number of items used
        public int BallsDestroyed; // number of balls this player destroyed

        public float TotalScore; // score is eqauled to this when the game ended (GameOver for no last standing, etc.)
        public float LargestScore; // largest single score achieved
        public int ScoreGains; // number of times the player has gained points
        public int[] SlotsUsed; // behavior chosen
        public float[] SlotScore; // score of behavior chosen
        public int PowerupsGained; // number of powerups earned
        public int LootGathered; // number of times any balls are caught
        public float[] ResourcesUsed; // how often each skill is used
        public int Criticals; // number of critical hits
        public float Mileage; // number of meters traveled
        public float ScoreLost; // total amount score decreased by
        public int LargestChain; // largest single-shot chain gathered

        /// <summary>
        /// Returns zero when no gains were recorded, so there is no division by zero.
        /// </summary>
        public float AverageScore()
        {
            if (this.ScoreGains != 0) { return this.TotalScore / this.ScoreGains; }
            return 0;
        }
    }
}
