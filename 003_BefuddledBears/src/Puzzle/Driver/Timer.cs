/*
 * Counts down a period of play time read from the scene's records keeper. Start stores the period
 * and sets a target second. CheckComplete reports when play time reaches that target, and re-arms
 * it when looping. Write formats the seconds still remaining as minutes and seconds.
 */
using Dalvaria.Audio;
using Dalvaria.Sprites;
using Dalvaria.Utils;


using Microsoft.Xna.Framework;

using BefuddledBearsSettings;

namespace BefuddledBears.Puzzle.Driver
{
    public class Timer
    {
        private ScenePuzzle scene;
        /// <summary>
        /// Starts at int.MaxValue so CheckComplete returns false until Start sets a real target.
        /// </summary>
        private int targetSeconds = int.MaxValue;
        private int period;
        private int lastSecond;
        private bool looping;

        public Timer(ScenePuzzle scene)
        {
            this.scene = scene;
        }

        private void Reset()
        {
            // The target is absolute play time, so a period of 30 started at 100 seconds completes
            // at 130.
            targetSeconds = scene.RecordsKeeper.PlayTimeSeconds + period;
        }

        public void Start(int period, bool looping)
        {
            this.period = period;
            this.looping = looping;
            Reset();
        }

        public bool CheckComplete()
        {
            if (scene.RecordsKeeper.PlayTimeSeconds >= targetSeconds)
            {
                if (looping)
                {
                    Reset();
                }

                return true;
            }
            return false;
        }

        public bool CheckWrite()
        {
            if (scene.RecordsKeeper.PlayTimeSeconds >= lastSecond)
            {
                return true;
            }
            return false;
        }

        public void Write(NTStringBuilder sb)
        {
            lastSecond = scene.RecordsKeeper.PlayTimeSeconds;
            WriteSeconds(sb, targetSeconds - scene.RecordsKeeper.PlayTimeSeconds);
        }

        public static void WriteSeconds(NTStringBuilder sb, int sec)
        {
            // Splits the seconds into whole minutes and the remainder; for example, 125 gives 2,
            // then " : ", then 5.
            sb.AppendNumber(sec / 60, 2);
            sb.Append(" : ");
            sb.AppendNumber(sec % 60, 2);
        }
    }
}
