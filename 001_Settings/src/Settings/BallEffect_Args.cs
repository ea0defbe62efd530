/*
 * Defines the argument classes that go into a ball effect's untyped EffectArgs field, arranged as
 * two inheritance trees. In the score tree, the damaging, colour-set and damage-set classes each
 * add fields to the shared score and power multipliers and chain average. In the transform tree,
 * the attractor, spikey and pulsar classes add fields to the shared type, lifetimes and sprite
 * frame. The explosion arguments stand alone.
 */
using System;

namespace BefuddledBearsSettings
{
    public class SettingsBallEffectArgsScore
    {
        public float ScoreMultiplier;
        public float PowerMultiplier;
        public int ChainAverage;
    }

    /// <summary>
    /// Inherits ScoreMultiplier, PowerMultiplier and ChainAverage, so a damaging argument can be
    /// read wherever score arguments are expected.
    /// </summary>
    public class SettingsBallEffectArgsDamaging : SettingsBallEffectArgsScore
    {
        public int Damage;
        public bool InstantDestroy;
    }

    public class SettingsBallEffectArgsExplosion
    {
        public float ForceNormal;
        public float ForceCritical;
        public float PassThroughTime;
    }

    public enum SettingsBallEffectArgsColorSetType
    {
        Match = 0x00,
        Wild = 0x01,
        Randomize = 0x02
    }

    public class SettingsBallEffectArgsColorSet : SettingsBallEffectArgsScore
    {
        public SettingsBallEffectArgsColorSetType Mode;
    }

    public enum SettingsBallEffectArgsDamageSetType
    {
        Match = 0x00,
        Crumbled = 0x01
    }

    public class SettingsBallEffectArgsDamageSet : SettingsBallEffectArgsScore
    {
        public SettingsBallEffectArgsDamageSetType Mode;
    }

    public enum SettingsBallEffectArgsTransformType
    {
        Attractor = 0x00,
        Pulsar    = 0x01,
        Spikey    = 0x02
    }

    public class SettingsBallEffectArgsTransform
    {
        public SettingsBallEffectArgsTransformType Type;
        /// <summary>
        /// Paired Normal/Critical fields hold one value for each case. The explosion forces and the
        /// spikey hit counts follow the same pattern.
        /// </summary>
        public float LifetimeNormal;
        public float LifetimeCritical;
        public int SpritesheetFrame;
    }

    public class SettingsBallEffectArgsTransformAttr : SettingsBallEffectArgsTransform
    {
        public float Power;
    }

    public class SettingsBallEffectArgsTransformSpikey : SettingsBallEffectArgsTransform
    {
        public int BallEffect;
        public int NumHitsNormal;
        public int NumHitsCritical;
    }

    public class SettingsBallEffectArgsTransformPulsar : SettingsBallEffectArgsTransform
    {
        public int BallEffect;
        public float PulsePeriod;
    }
}
