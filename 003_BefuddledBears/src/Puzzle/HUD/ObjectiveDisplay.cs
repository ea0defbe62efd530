/*
 * Builds and lays out one HUD objective panel: a background sheet frame, an icon, an optional team
 * badge and a column of black text lines, all mirrored by whether the panel sits on the left (side
 * 0) or the right. The constructor creates the components, ApplyContent gives them their sheets
 * and font, and Reposition anchors the icon, strings and badge to the background. Setting Side or
 * FrameColor picks the background frame again at once, and Side also re-snaps every string's
 * origin so the text justification flips with the panel.
 */
using BefuddledBears.Common;
using Microsoft.Xna.Framework;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Cursor;
using SpriteSheetRuntime;

namespace BefuddledBears.Puzzle.HUD
{
    class ObjectiveDisplay
    {
        public const float BGOffsetX = -8;
        public const float Height = 64;

        private int side;
        private int color;

        public ComponentSheetManual CompBG;
        public ComponentSheetManual CompIcon;
        public ComponentSheetManual CompTeam;
        public ComponentNTSB[] CompStrings;

        public int TeamID;

        public int Side
        {
            get { return side; }
            // Side drives both the background frame and the string justification, so both are
            // redone here; positions do not move until Reposition runs, since that reads side too.
            set { side = value; FigureBGFrame(); JustifyStrings(); }
        }

        public int FrameColor
        {
            get { return color; }
            set { color = value; FigureBGFrame(); }
        }

        public bool Visible { get; set; }

        public int StartupVisibleSplash = -1;
        
        // offsets - icon is display element itself

        private Vector2 IconOffset = new Vector2(32, 0);

        // string offsets vary per type

        private Vector2 StringOffset = new Vector2(-6, 14);
        private float StringSpace = 36;

        public ObjectiveDisplay(int numStrs, int numChars, int team)
        {
            TeamID = team;

            // fake it - use a sheet, but frame never changes

            CompBG = new ComponentSheetManual();
            CompIcon = new ComponentSheetManual();

            // The team badge exists only for a non-negative team, which indexes
            // SpritesetCorner.TeamIconFrames; ApplyContent and Reposition both check TeamID >= 0
            // before touching it.
            if (team >= 0)
            {
                CompTeam = new ComponentSheetManual()
                {
                    FrameName = SpritesetCorner.TeamIconFrames[team],
                };
            }

            CompStrings = new ComponentNTSB[numStrs];
            for (int i = 0; i < numStrs; i++)
            {
                CompStrings[i] = new ComponentNTSB(numChars);

                CompStrings[i].Color = Color.Black;
            }
        }

        private void FigureBGFrame()
        {
            // Frames come in pairs per colour, one for each side, so with side 0 or 1 the colour
            // 1, side 1 case gives frame 3.
            CompBG.FrameIndex = 2 * color + side;
        }

        // update strings when changed...

        // displayed by a camera - use screen dimension units!
        // manually place strings since alignment handled per-type

        public void ApplyContent(SpriteSheet bgSheet,
            SpriteSheet iconSheet, SpriteFont font)
        {
            CompBG.Sheet = bgSheet;
            CompIcon.Sheet = iconSheet;
            if (TeamID >= 0)
            {
                CompTeam.Sheet = iconSheet;
            }
            foreach (var str in CompStrings)
            {
                str.Font = font;
            }
        }

        public void Reposition()
        {
            // parts already anchored together

            // Left side - static offset

            bool bgLeft = (side == 0);

            // The icon centre sits on the background's left or right middle edge, pushed by
            // IconOffset, whose X is mirrored through ReflectVector when the panel is on the
            // right.
            PositionableHelper.Anchor(CompIcon, PositionablePoint.CenterCenter,
                CompBG, bgLeft ? PositionablePoint.CenterLeft : PositionablePoint.CenterRight,
                PositionableHelper.ReflectVector(IconOffset, !bgLeft, false));

            PositionablePoint strOriginAnchor = bgLeft ? PositionablePoint.CenterRight :
                PositionablePoint.CenterLeft;
            PositionablePoint strCenterAnchor = bgLeft ? PositionablePoint.TopRight :
                PositionablePoint.TopLeft;
            Vector2 reflectedStringOffset = PositionableHelper.ReflectVector(StringOffset, !bgLeft, false);

            // The lines share the fixed StringSpace height evenly, and each is centred in its
            // share: with 2 strings the spacing is 18, so the line Y offsets are 14 + 9 = 23 and
            // 41.
            float lineSpacing = StringSpace / CompStrings.Length;
            reflectedStringOffset.Y += lineSpacing / 2; // first line starts lower

            for (int i = 0; i < CompStrings.Length; i++)
            {
                PositionableHelper.Anchor(CompStrings[i], strOriginAnchor,
                    CompBG, strCenterAnchor, new Vector2(reflectedStringOffset.X,
                        reflectedStringOffset.Y + lineSpacing * i));
            }

            if (TeamID >= 0)
            {
                // The badge centre lands on the icon's top corner on the same side as the panel.
                PositionableHelper.Anchor(CompTeam, PositionablePoint.CenterCenter,
                    CompIcon, bgLeft ? PositionablePoint.TopLeft : PositionablePoint.TopRight);
            }
        }

        public void JustifyStrings()
        {
            // Left panels anchor each string by its right edge and right panels by its left edge,
            // which matches the origin anchors that Reposition uses.
            PositionablePoint originToJust = side == 0 ?
                PositionablePoint.CenterRight : PositionablePoint.CenterLeft;
            for (int i = 0; i < CompStrings.Length; i++)
            {
                PositionableHelper.SnapOrigin(CompStrings[i], originToJust);
            }
        }
    }
}
