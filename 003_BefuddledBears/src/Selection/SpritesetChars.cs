/*
 * Draws the character-select grid. Each character has a portrait, a frame, a name and five stat
 * icon/bar pairs, and each portrait is wrapped by a cursor handle. The constructor builds every
 * character as locked. The write-only sheet properties assign the sprite sheets, MatchSettings
 * fills in one character from its settings, and SetUnlocked toggles the lock; both end in
 * UpdateLock, which swaps the portrait frame and the info-panel description. PositionSprites
 * places the frames on a fixed four-column, three-row grid. Draw renders layer by layer, and stats
 * and names appear only for unlocked characters.
 */
#region Using
using System;
using Dalvaria.Cursor;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
#endregion

namespace BefuddledBears.Selection
{
    public class SpritesetChars : DrawGroupBase
    {
        #region Fields (15)

        /// <summary>
        /// The constructor and MatchSettings both loop to this count, so it has to agree with
        /// StatFrames and with each settings' Stats array.
        /// </summary>
        public static int NumStats = 5;
        public static string LockedPortraitName = "locked";
        public static string[] StatFrames = new string[]
        {
            "stat_pyro", "stat_tech", "stat_flower", 
            "stat_crit", "stat_hyper"
        };
        /// <summary>
        /// Holds twelve offsets, and PositionSprites indexes them by character index, so at most
        /// twelve characters can be positioned.
        /// </summary>
        public static Vector2[] PositionOffsets =
            MakePositionOffsets();

        /// <summary>
        /// Bundles every component and piece of state belonging to one character slot.
        /// </summary>
        private class Sprite
        {
            public ComponentHighlight CompPortrait;
            public ComponentSheetManual CompFrame;
            public ComponentSheetManual CompName;
            public ComponentSheetManual[] CompStatIcons;
            public ComponentSheetManual[] CompStatBars;
            public CursorHandlePortrait Chandle;
            public string PortraitName;
            public bool Unlocked;
            /// <summary>
            /// The character's description ID. The cursor handle receives it only while the
            /// character is unlocked.
            /// </summary>
            public int InfoParse;
        }
        private Sprite[] sprites;

        #endregion Fields

        #region Properties (3)

        /// <summary>
        /// One sheet serves the frames, the stat icons and the stat bars of every character.
        /// </summary>
        public SpriteSheet FrameSheet
        {
            set
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].CompFrame.Sheet = value;
                    for (int j = 0; j < sprites[i].CompStatIcons.Length; j++)
                    {
                        sprites[i].CompStatIcons[j].Sheet = value;
                        sprites[i].CompStatBars[j].Sheet = value;
                    }
                }
            }
        }

        public SpriteSheet PortraitSheet
        {
            set
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].CompPortrait.Sheet = value;
                }
            }
        }

        public SpriteSheet NameSheet
        {
            set
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].CompName.Sheet = value;
                }
            }
        }

        #endregion Properties

        #region Constructors (1)

        public SpritesetChars(int order,
            GameComponentSprites sm,
            CursorManager cman, int cursorOrder, int numChars)
            : base(order, sm)
        {
            sprites = new Sprite[numChars];
            for (int i = 0; i < numChars; i++)
            {
                var newSprite = new Sprite
                {
                    CompFrame = new ComponentSheetManual() { FrameName = "frame" },
                    CompPortrait = new ComponentHighlight(),
                    CompName = new ComponentSheetManual(),
                    CompStatIcons = new ComponentSheetManual[NumStats],
                    CompStatBars = new ComponentSheetManual[NumStats]
                };
                for (int j = 0; j < NumStats; j++)
                {
                    newSprite.CompStatIcons[j] = new ComponentSheetManual()
                    {
                        FrameName = StatFrames[j]
                    };
                    newSprite.CompStatBars[j] = new ComponentSheetManual();
                }
                newSprite.Chandle = new CursorHandlePortrait(
                    newSprite.CompPortrait, cman);
                // Each handle's cursor order equals its character index.
                newSprite.Chandle.CursorOrder = i;
                newSprite.Unlocked = false;
                sprites[i] = newSprite;
                // Unlocked is false here, so this applies the locked portrait and hides the info
                // panel until settings arrive.
                UpdateLock(i);
            }
        }

        /// <summary>
        /// Fills the offsets row-major, with index i * 4 + j for row i and column j. Index 5 is row
        /// 1, column 1: (64 + 166, 86 + 120) = (230, 206).
        /// </summary>
        private static Vector2[] MakePositionOffsets()
        {
            var offsets = new Vector2[3 * 4];
            var start = new Vector2(64, 86);
            var incr = new Vector2(166, 120);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    offsets[i * 4 + j] = start +
                        new Vector2(incr.X * j, incr.Y * i);
                }
            }
            return offsets;
        }
        #endregion Constructors

        #region Methods (4)

        // Public Methods (4) 

        public void PositionSprites(ResizableRect bounds)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                var spr = sprites[i];
                var frame = spr.CompFrame;
                PositionableHelper.Anchor(frame,
                    PositionablePoint.TopLeft,
                    bounds, PositionablePoint.TopLeft,
                    PositionOffsets[i]);

                var name = spr.CompName;
                var dim = name.Dimensions;
                // Places the name left of and above the frame by a third of its width and three
                // fifths of its height. A 90x40 name shifts by (-30, -24).
                PositionableHelper.Anchor(name,
                    PositionablePoint.TopLeft,
                    frame, PositionablePoint.TopLeft,
                    new Vector2(dim.X / -3, dim.Y * -3f / 5f));

                var portrait = spr.CompPortrait;
                PositionableHelper.Anchor(portrait,
                    PositionablePoint.TopLeft,
                    frame, PositionablePoint.TopLeft,
                    new Vector2(4, 4));

                int statStart = 16;
                // Centres a 64-pixel band in the frame. A frame 160 tall gives (160 - 64) / 2 =
                // 48, and stat j then sits at 48 + 16 * j.
                int statAreaStart = (int)(frame.Dimensions.Y - 64) / 2;

                var xStartL = 0;
                var xStartR = 4;
                for (int j = 0; j < spr.CompStatIcons.Length; j++)
                {
                    // Even-indexed icons are centred on the frame's right edge and odd ones 4
                    // pixels further right, giving a slight zig-zag.
                    PositionableHelper.Anchor(spr.CompStatIcons[j],
                        PositionablePoint.Center,
                        frame, PositionablePoint.TopRight,
                        new Vector2((j % 2 == 0) ? xStartL : xStartR,
                            statAreaStart + statStart * j));
                    // The bar's bottom sits half an icon height below the icon's centre, which
                    // lines it up with the icon's bottom edge. The bar starts 8 pixels right of
                    // the frame.
                    PositionableHelper.Anchor(spr.CompStatBars[j],
                        PositionablePoint.BottomLeft,
                        frame, PositionablePoint.TopRight,
                        new Vector2(8, statAreaStart + statStart * j +
                            spr.CompStatIcons[j].Dimensions.Y / 2f));
                }
                // Done last so the cursor handle wraps the portrait at its final position.
                spr.Chandle.WrapToPositionable(portrait);
            }
        }

        public void SetCursorOffset(Vector2 off)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].Chandle.Offset = off;
            }
        }

        public void MatchSettings(int index,
            BefuddledBearsSettings.SettingsCharacter settings)
        {
            var spt = sprites[index];
            spt.PortraitName = settings.IconFrame;
            // The name component shows the same frame name as the portrait, but from the name
            // sheet.
            spt.CompName.FrameName = spt.PortraitName;
            for (int i = 0; i < NumStats; i++)
            {
                // Each stat is clamped to 0..5 before choosing a bar frame, so 7 gives "bar5" and
                // -1 gives "bar0".
                spt.CompStatBars[i].FrameName = "bar" +
                    (int)MathHelper.Clamp(settings.Stats[i], 0, 5);
            }
            spt.Chandle.CharID = settings.ID;
            spt.InfoParse = settings.DescriptionID;
            // Reapplied so the new portrait name and description take effect if the character is
            // already unlocked.
            UpdateLock(index);
        }
        public void SetUnlocked(int index, bool unlocked)
        {
            sprites[index].Unlocked = unlocked;
            UpdateLock(index);
        }

        private void UpdateLock(int index)
        {
            var spt = sprites[index];
            if (!spt.Unlocked)
            {
                spt.CompPortrait.NormalName = LockedPortraitName;
                spt.Chandle.InfoPanelParse = -1;
            }
            else
            {
                spt.CompPortrait.NormalName = spt.PortraitName;
                spt.Chandle.InfoPanelParse = spt.InfoParse;
            }
            // The highlighted frame is the one straight after the normal frame. It is set after
            // NormalName has changed.
            spt.CompPortrait.HighlitIndex = spt.CompPortrait.NormalIndex + 1;
        }

        public void SetCursorActive(bool active)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].Chandle.Active = active;
            }
        }

        /// <summary>
        /// Draws in layers: every portrait, then every frame, then bars, icons and names. A later
        /// layer covers an earlier one. Needs at least one character, because sprites[0] is read.
        /// </summary>
        public override void Draw()
        {
            var numChars = sprites.Length;
            var numStats = sprites[0].CompStatIcons.Length;

            for (int i = 0; i < numChars; i++)
            {
                SpriteManager.DrawComponent(sprites[i].CompPortrait);
            }
            for (int i = 0; i < numChars; i++)
            {
                SpriteManager.DrawComponent(sprites[i].CompFrame);
            }
            for (int i = 0; i < numChars; i++)
            {
                if (sprites[i].Unlocked)
                {
                    for (int j = 0; j < numStats; j++)
                    {
                        SpriteManager.DrawComponent(sprites[i].CompStatBars[j]);

                    }
                }
            }
            for (int i = 0; i < numChars; i++)
            {
                if (sprites[i].Unlocked)
                {
                    for (int j = 0; j < numStats; j++)
                    {
                        SpriteManager.DrawComponent(sprites[i].CompStatIcons[j]);

                    }
                }
            }
            for (int i = 0; i < numChars; i++)
            {
                if (sprites[i].Unlocked)
                {
                    SpriteManager.DrawComponent(sprites[i].CompName);
                }
            }
        }

        #endregion Methods

        #region CursorHandlePortrait (1)

        /// <summary>
        /// A cursor handle that carries the character ID it stands for. ToString gives, for
        /// example, "CH-Char3".
        /// </summary>
        public class CursorHandlePortrait : CursorHandleInfoPanel
        {
            #region Constructors (1)

            public CursorHandlePortrait(IHighlightable parent, CursorManager cman)
                : base(parent, cman)
            {
            }

            #endregion Constructors

            #region Properties (1)

            public int CharID { get; set; }

            #endregion Properties

            #region Methods (1)

            // Public Methods (1) 

            public override string ToString()
            {
                return "CH-Char" + CharID;
            }

            #endregion Methods
        }      // end of class CursorHandlePortrait : 

        #endregion CursorHandlePortrait
    }
}
