/*
 * Declares the shape of an aura as plain public fields plus a bit-flag enum of special behaviours,
 * with no logic or checks of its own.
 */
using System;

namespace BefuddledBearsSettings
{
    /// <summary>
    /// Each member is a distinct single bit, so several combine with bitwise OR; for example,
    /// FreeUse | NoCrits gives 0x1001, and None (0) means no special behaviour.
    /// </summary>
    [Flags]
    public enum SettingsAuraSpecial
    {
        None =                  0x0000,
        FreeUse =               0x0001,
        NextIsCrit =            0x0002,
        ScoreGuard =            0x0004,
        MinimumCooldown =       0x0008,
        FastCooldowns =         0x0010,
        ZeroForce =             0x0020,
        RevForce =              0x0040,
        LootMagnet =            0x0080,
        TouchDestroy =          0x0100,
        LockActiveItem =        0x0200,
        ReachAround =           0x0400,
        OneUse =                0x0800,
        NoCrits =               0x1000,
        NoDrain =               0x2000,
        TargetMagnet =          0x4000,
        TargetPassThrough =     0x8000
    }

    public class SettingsAura
    {
        public int ID;
        public string IconFrame;
        public int UniqueKey;
        public int OverwritePriority;
        public float Duration;
        /// <summary>
        /// The three arrays start as null, not empty, so readers must handle a missing array.
        /// </summary>
        public int[] StatAdds = null;
        public float[] ColorBonuses = null;
        public float[] PowerDrain = null;
        public SettingsAuraSpecial Special;
        public int Important;
    }
}
