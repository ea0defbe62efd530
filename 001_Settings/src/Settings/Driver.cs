/*
 * Groups driver data as entries made of a type plus parameters: an array of conditions, single
 * attractor and spawn entries, extras, a high score and message IDs.
 */
using System;

namespace BefuddledBearsSettings
{
    public class SettingsDriver
    {
        public SettingsDriverEntry[] Conditions = null;
        public int HighScore;
        public SettingsDriverEntry Attractor = null;
        public SettingsDriverEntry Spawn = null;
        public SettingsDriverEntry[] Extras = null;
        public int[] Messages = null;
    }

    public class SettingsDriverEntry
    {
        public int Type;
        /// <summary>
        /// Only Type says how to read these doubles; the array starts as null.
        /// </summary>
        public double[] Parameters = null;
    }
}
