/*
 * Describes a ball effect as data: a gathering type and its float argument, an effect type, an
 * untyped argument object, and optional animation, sound and bubble IDs.
 */
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    public enum SettingsItemBallGatheringType
    {
        Hit = 0x00,
        All = 0x01,
        Chained = 0x02,
        Radius = 0x03,
        Spokes = 0x04,
        RadiusWild = 0x05
    }

    public enum SettingsItemBallEffectType
    {
        Damage = 0x00,
        Explosion = 0x01,
        ColorSet = 0x02,
        DamageSet = 0x03,
        Transform = 0x04,
        PlainScore = 0x05,
        BizarreLoot = 0x06,
        ExplosiveArmor = 0x07
    }

    public class SettingsBallEffect
    {
        public int ID;
        public bool RequireSource;
        public SettingsItemBallGatheringType GatheringType;
        public float GatheringArg;
        public SettingsItemBallEffectType EffectType;
        /// <summary>
        /// Typed as object, so the reader must cast it to the concrete SettingsBallEffectArgs
        /// class. Nothing here checks that class against EffectType.
        /// </summary>
        public object EffectArgs;
        public SettingsBallEffectAnimation Anim;
        public SettingsItemSFX Sound;
        public int[] Bubbles = null;
    }
}
