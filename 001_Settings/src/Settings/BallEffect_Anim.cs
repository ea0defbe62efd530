/*
 * Holds sprite-animation data for ball effects: the sheet and frame names, frame count, period,
 * centring and a rotation mode.
 */
using System;

namespace BefuddledBearsSettings
{
    public enum SettingsBallEffectAnimationRot
    {
        Fixed = 0,
        Match = 1,
        Random = 2
    }

    public class SettingsBallEffectAnimation
    {
        public string Sheet;
        public string Frame;
        public int Length;
        public float Period;
        public bool Centered;
        public SettingsBallEffectAnimationRot Rotation;
    }
}
