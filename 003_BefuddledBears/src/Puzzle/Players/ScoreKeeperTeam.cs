/*
 * One team's tally of items used and score.
 */
namespace BefuddledBears.Puzzle.Players
{
    struct ScoreKeeperTeam
    {
        public int ItemsUsed;
        public float Score;
    }
}
