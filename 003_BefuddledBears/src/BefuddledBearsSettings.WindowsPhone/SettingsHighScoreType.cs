using Colors = Microsoft.Xna.Framework.Color;

namespace BefuddledBearsSettings
{
    public enum SettingsHighScoreType
    {
        Best_Game_Total,
        Fastest_Level_1_Hit_60,
        Fastest_Level_3_Hit_60,
        Number_Items_Used
    }
}
