/*
 * A window made of a background panel and a text drawer, with text parses cached by their data ID.
 * Callers set TextDrawer and Padding, register text with Parse, choose one with SetParse and size
 * the window with WindowFitDimensions. Every move or resize goes through Place, which keeps the
 * text inset from the background by Padding. Through IResizable the window supports position and
 * dimensions, but its origin is fixed at zero and its scale at one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Dalvaria.Savefiles;

namespace BefuddledBears.Common
{
    class WindowDesc : IResizable
    {
        public WindowBackground Background;
        public FancyTextDrawer TextDrawer;
        public Dictionary<int, FancyTextParse> Parses;

        /// <summary>
        /// Padding from the left/center/right of the window to the text.
        /// </summary>
        public float Padding;

        public bool Visible;

        public WindowDesc()
        {
            Background = new WindowBackground();
            Parses = new Dictionary<int, FancyTextParse>();
        }

        public void Draw(GameComponentSprites SpriteManager)
        {
            if (Visible)
            {
                Background.DrawBackground(SpriteManager);

                TextDrawer.DrawAll(SpriteManager);
            }
        }

        public void Place(Vector2 pos, Vector2 dim)
        {
            Background.Position = pos;
            Background.Dimensions = dim;

            // The text is inset by Padding at the top and left and loses Padding on both sides of
            // its width: pos (100,50), dim (300,200) and Padding 10 give origin (110,60) and a
            // justify width of 280.
            TextDrawer.Origin = new Vector2(pos.X + Padding, pos.Y + Padding);
            TextDrawer.JustifyWidth = dim.X - Padding * 2;

            // Recompute parse layout if needed
            if (Visible && TextDrawer.ActiveParse != null)
            {
                // Only the active parse is relaid out, and only while the window is visible; any
                // other parse is relaid out when SetParse chooses it.
                TextDrawer.ActiveParse.RefreshPositions();
            }
        }

        // Returns value for dictionary
        public int Parse(BefuddledBearsSettings.SettingsFancyText data)
        {
            // A parse is built once per ID; later calls with the same ID return the cached one
            // even if the data has changed.
            if (!Parses.ContainsKey(data.ID))
            {
                var fancy = new FancyTextParse(TextDrawer, data);
                Parses[data.ID] = fancy;
            }
            return data.ID;
        }

        public void SetParse(int parseIndex)
        {
            // Throws KeyNotFoundException if Parse was never called for this ID. Positions are
            // refreshed before the parse becomes active.
            var fancy = Parses[parseIndex];
            fancy.RefreshPositions();
            TextDrawer.ActiveParse = fancy;
        }

        public Vector2 WindowFitDimensions(int parseIndex)
        {
            var d = Parses[parseIndex].MaxDimensions;
            // Pad on both left and right
            float padding = Padding * 2;
            // Padding is added to the height as well: a maximum text size of (200,40) with Padding
            // 8 gives (216,56).
            return new Vector2(d.X + padding, d.Y + padding);
        }

        #region IResizable

        public Vector2 Dimensions
        {
            get
            {
                return Background.Dimensions;
            }
            set
            {
                // Setting either Dimensions or Position re-runs Place with the other value
                // unchanged, so the text layout follows the background.
                Place(Position, value);
            }
        }

        public Vector2 Position
        {
            get
            {
                return Background.Position;
            }
            set
            {
                Place(value, Dimensions);
            }
        }

        public Vector2 Origin
        {
            get
            {
                // Origin is always zero and Scale always one; setting either one throws
                // NotSupportedException.
                return Vector2.Zero;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public float Scale
        {
            get
            {
                return 1;
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
