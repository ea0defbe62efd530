/*
 * Fifteen statistics a results page can show, from score and play time to mileage and largest
 * score.
 */
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Dalvaria;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Stage;

namespace BefuddledBears.Puzzle.Results
{
	enum ResultsItemData
	{
		Score,
		PlayTime,
		ItemUse,
		MaxTargetCount,
		TargetDestroys,
		AverageScore,
		BombUse,
		PowerupGains,
		LootPickups,
		MunitionsUsed,
		PowerUsed,
		ScorePerSecond,
        Criticals,
        Mileage,
        LargestScore
	}
}
