/*
 * Six kinds of loot and four ways of gaining points.
 */
namespace BefuddledBears.Puzzle.Players
{
    enum LootType
    {
        Munitions,
        ScorePlus,
        ScoreMinus,
        StatBoost,
        ColorBonus,
        Bizarre
    }

    enum PointGainMethod
    {
        Damage,
        Destroy,
        Transform,
        Grant
    }
}
