/*
 * Describes an item's projectile: size, speed, lifetime, behaviour flags and sprite animation
 * settings.
 */
using System;
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    /// <summary>
    /// Each flag is its own bit, so flags combine; for example, Bouncy | Shoot3 is 0x12.
    /// </summary>
    [Flags]
    public enum SettingsItemProjectileFlags
    {
        None        =       0x00,
        Bouncy      =       0x02,
        Heavy       =       0x04,
        HighInertia =       0x08,
        Shoot3      =       0x10,
        Shoot5      =       0x20
    }

    public class SettingsItemProjectile
    {
        public float Radius;
        public float Speed;
        public float Lifetime;
        public SettingsItemProjectileFlags Flags;
        public int AnimSheet;
        public int AnimFrame;
        public int AnimLength;
        public float AnimPeriod;
        public Vector2 AnimOffset;
    }
}
