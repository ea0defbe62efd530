/*
 * Holds a map's ID and the names of its scoring sprite sheet and background texture.
 */
namespace BefuddledBearsSettings
{
    public class SettingsMap
    {
        public int ID;
        public string BallScoringSpriteSheet;
        public string BackgroundTexture;
    }
}
