/*
 * Three option-screen buttons: player data, global data and credits.
 */
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;

namespace BefuddledBears.Options
{
    enum OptionButtonType { PlayerData, GlobalData, Credits }
}
