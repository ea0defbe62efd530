/*
 * Seven character-select buttons, from navigation to sign-out and inventory cycling.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Dalvaria;
using Dalvaria.Sprites;

namespace BefuddledBears.Selection
{
    public enum SceneCharSelectButton { Forward, Backward, SignOut, Info, Left, Right, InventoryCycle }
}
