/*
 * Pairs an aura ID with per-resource minimums, which start as null.
 */
namespace BefuddledBearsSettings
{
    public class SettingsItemToggle
    {
        public int Aura;
        public float[] ResourceMin = null;
    }
}
