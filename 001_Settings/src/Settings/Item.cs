/*
 * Describes a usable item: power requirements and gains, cooldown, critical behaviour and
 * targeting. It also holds optional projectile, aura and toggle sub-records, a ball effect ID,
 * sound, animation and bubble IDs.
 */
using System;
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    /// <summary>
    /// A flags enum in which NoCooldown is bit 0x02, so test for it with HasFlag or a bitwise AND
    /// rather than equality.
    /// </summary>
    [Flags]
    public enum SettingsItemCritEffect
    {
        None = 0x00,
        NoCooldown = 0x02
    }

    public enum SettingsItemTargetingType
    {
        Projectile = 0x00,
        Auto = 0x01,
        MostDamaged = 0x02,
        RayCast = 0x03
    }

    public class SettingsItem
    {
        public int ID;
        public string IconFrame;
        public int InfoDesc;
        public int[] PowerReqs;
        public int[] PowerGains;
        public float CooldownSeconds;
        public bool CanCritical;
        public SettingsItemCritEffect CriticalEffect;
        public SettingsItemTargetingType TargetingType;
        /// <summary>
        /// Projectile, Aura and Toggle have no initializer, so each stays null unless set.
        /// </summary>
        public SettingsItemProjectile Projectile;
        public SettingsItemAura Aura;
        public SettingsItemToggle Toggle;
        public int BallEffect;
        public int[] LoadBallEffects = null;
        public SettingsItemSFX Sound = null;
        public SettingsBallEffectAnimation Animation = null;
        public int[] Bubbles = null;
    }
}
