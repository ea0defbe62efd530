/*
 * Shows an icon with a spiral overlay whose transparency follows a cooldown fraction. Setting
 * CooldownPercentageLeft stores the fraction and recolours the spiral black at a matching alpha.
 * PositionCooldown pins the spiral to the icon's corner.
 */
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BefuddledBears.Puzzle.HUD
{
    class SpriteIconCooldown
    {
        #region Fields (3)

        public ComponentSheetManual CompIcon;

        public ComponentTexture CompSpiral;
        public bool Visible;
        private float cooldown;

        #endregion Fields

        #region Constructors (1)

        public SpriteIconCooldown()
        {
            CompIcon = new ComponentSheetManual();
            CompSpiral = new ComponentTexture();
        }

        #endregion Constructors

        #region Methods (1)

        // Public Methods (1) 

        public void PositionCooldown()
        {
            // The spiral's centre goes on the icon's bottom-right corner. It uses the icon's
            // position at the time of the call, so position the icon first.
            PositionableHelper.Anchor(CompSpiral,
               PositionablePoint.Center,
               CompIcon, PositionablePoint.BottomRight);
        }

        #endregion Methods

        #region Properties (2)

        public bool HasCooldown
        {
            // Any positive fraction counts as an active cooldown. Zero or a negative value means
            // none.
            get { return cooldown > 0; }
        }

        public float CooldownPercentageLeft
        {
            get { return cooldown; }
            set
            {
                cooldown = value;
                var col = new Color(0, 0, 0);
                // Alpha rises as the cooldown runs down. With 0.25 left it is (1 - 0.25) * 255 =
                // 191.25, cast to 191. A value of 1 gives 0 and a value of 0 gives 255.
                col.A = (byte)((1 - cooldown) * 255);
                CompSpiral.Color = col;
            }
        }
        #endregion Properties
    }
}
