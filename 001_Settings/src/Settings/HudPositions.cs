/*
 * Holds HUD layout coordinates for one quadrant as Vector2 fields: fixed positions for the
 * background, bear and team, and position-plus-increment pairs for resources, items and auras.
 */
using Microsoft.Xna.Framework;

namespace BefuddledBearsSettings
{
    public class UIHudPositions
    {
        public int Quadrant;
        public Vector2 BackgroundPos;
        public Vector2 BearPos;
        public Vector2 ResourceTextPos;
        public Vector2 ResourceIconPos;
        public Vector2 ResourceIncr;
        public Vector2 ItemPos;
        public Vector2 ItemIncr;
        public Vector2 AuraPos;
        public Vector2 AuraIncr;
        public Vector2 TeamPos;
    }
}
