/*
 * Turns one scoring event into a score, a power value and a centre point. Reset clears the state.
 * The caller then sets CurrentPlayer, CurrentBEID, Critical and ChainNumber, adds weighted hits
 * with Tally and ball positions with AddToPosition, and reads the results after calling
 * FigureScore.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.PhysicsObjects;
using Microsoft.Xna.Framework;
using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Players
{
    class ScoreCalculator
    {
        private ScenePuzzle scene;

        private const float CriticalMultiplier = 1.5f;
        private const float PowerMultiplier = 0.1f;
        private const float ChainingFactor = 0.1f;

        /// <summary>
        /// These tuning tables start at 1, except Destroy at 1.5. A ball effect with no entry in
        /// BallEffectMults uses 1.
        /// </summary>
        public Dictionary<BallColor, float> ColorMults = new Dictionary<BallColor,float>();
        public Dictionary<PointGainMethod, float> MethodMults = new Dictionary<PointGainMethod, float>();
        public Dictionary<int, float> BallEffectMults = new Dictionary<int, float>();
        public float GlobalMult = 1;

        public bool Critical;
        public int CurrentPlayer;
        public int CurrentBEID;

        public float CalculatedScore { get; private set; }
        public float CalculatedPower { get; private set; }
        public Vector2 CumulativeCenter { get; private set; }

        private float currentPoints;
        public int ChainNumber;
        private Vector2 totalPos;
        private int posCounter;

        public ScoreCalculator(ScenePuzzle scene)
        {
            this.scene = scene;
            ColorMults[BallColor.Red] = 1;
            ColorMults[BallColor.Blue] = 1;
            ColorMults[BallColor.Yellow] = 1;
            ColorMults[BallColor.Wild] = 1;
            MethodMults[PointGainMethod.Damage] = 1;
            MethodMults[PointGainMethod.Destroy] = 1.5f;
            MethodMults[PointGainMethod.Grant] = 1;
            MethodMults[PointGainMethod.Transform] = 1;
        }

        public void Reset()
        {
            CurrentPlayer = -1;
            CurrentBEID = -1;
            currentPoints = 0;
            ChainNumber = 0;
            CalculatedScore = 0;
            CalculatedPower = 0;
            Critical = false;
            CumulativeCenter = Vector2.Zero;
            totalPos = Vector2.Zero;
            posCounter = 0;
        }

        public void Tally(int hits, BallScoring hit, PointGainMethod method)
        {
            // The method needs an entry in MethodMults. With a ball, its color multiplier applies,
            // plus the player's aura bonus when CurrentPlayer is set (it is -1 after Reset).
            // Example: 3 hits by Destroy with an aura bonus of 1.2 give 3 × 1.5 × 1.2 = 5.4.
            float score = hits * MethodMults[method];
            if (hit != null)
            {
                score *= ColorMults[hit.Color];
                if (CurrentPlayer >= 0)
                {
                    score *= scene.Players[CurrentPlayer].Auras.ColorBonuses[BallColorTools.ColorIndex[hit.Color]];
                }
            }
            // The ScoreGuard aura turns a negative contribution into 0; positive contributions
            // pass unchanged.
            if (score < 0 && CurrentPlayer >= 0 && scene.Players[CurrentPlayer].HasSpecial(SettingsAuraSpecial.ScoreGuard))
            {
                score = 0;
            }
            currentPoints += score;
        }

        public void AddToPosition(BallScoring ball)
        {
            Vector2 pos = ball.WorldPosition;
            totalPos.X += pos.X;
            totalPos.Y += pos.Y;
            posCounter++;
        }

        public void FigureScore()
        {
            SettingsBallEffectArgsScore args = scene.DataManager.BallEffectSettings[CurrentBEID].EffectArgs as SettingsBallEffectArgsScore;
            // Results change only for a chained event with nonzero points and score-type effect
            // args; otherwise the previous values remain, which are zero after Reset. CurrentBEID
            // must index BallEffectSettings.
            if (ChainNumber > 0 && currentPoints != 0 && args != null )
            {
                float mult = BallEffectMults.ContainsKey(CurrentBEID) ? BallEffectMults[CurrentBEID] : 1;
                int chainDiff = ChainNumber - args.ChainAverage;
                float chainBonus = 1;
                if (chainDiff > 0)
                {
                    // Chains longer than the effect's average earn up to +50%, since bonus = 1 +
                    // (1 − 0.8^diff) × 0.5. For example, ChainNumber 5 against an average of 2
                    // gives 1 + 0.488 × 0.5 = 1.244.
                    chainBonus = 1 + (1 - (float)Math.Pow(1 - 2 * ChainingFactor, chainDiff)) * 0.5f;
                }
                CalculatedScore = currentPoints * chainBonus * args.ScoreMultiplier * mult * GlobalMult * (Critical?CriticalMultiplier:1);
                // Power is scaled down by the fixed 0.1 factor and clamped so it is never
                // negative.
                CalculatedPower = MathHelper.Max(0, CalculatedScore * args.PowerMultiplier * PowerMultiplier);
                // Mean of the positions added since Reset; with none added, 0/0 gives NaN
                // components.
                CumulativeCenter = new Vector2(totalPos.X / posCounter, totalPos.Y / posCounter);
            }
        }



    }
}
