/*
 * Names a sound effect and the pitch and volume to play it at.
 */
namespace BefuddledBearsSettings
{
    public class SettingsItemSFX
    {
        public string Name;
        public float Pitch;
        public float Volume;
    }
}
