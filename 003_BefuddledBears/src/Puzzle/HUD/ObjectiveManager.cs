/*
 * Lays out and draws the objective panels of the puzzle HUD. AddObjective builds each display with
 * the shared sheets and font loaded in the constructor, and each new display starts hidden.
 * Reposition stacks the displays in two columns, one per side of the stored 4:3 rect. It does
 * nothing until a rect has been supplied through the overload that takes bounds. Draw paints in
 * three passes, so that every background lies below every icon and every text.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Dalvaria.Sprites;
using Microsoft.Xna.Framework.Content;

namespace BefuddledBears.Puzzle.HUD
{
    class ObjectiveManager
    {
        public List<ObjectiveDisplay> Displays;

        /// <summary>
        /// Stays null until Reposition(bounds) is called. Until then the parameterless Reposition
        /// leaves every display where it is.
        /// </summary>
        ResizableRect bounds43i = null;

        ScenePuzzle scene;
        SpriteSheet objSheet;
        SpriteSheet iconSheet;
        SpriteFont font;

        public bool ShowTeams = false;

        public ObjectiveManager(ScenePuzzle scene)
        {
            this.scene = scene;
            Displays = new List<ObjectiveDisplay>();
            objSheet = scene.Load<SpriteSheet>("Sheets\\HUD\\Objectives");
            iconSheet = scene.Load<SpriteSheet>("Sheets\\Icons\\Misc");
            font = scene.Load<SpriteFont>("Fonts\\Komika Text N");
        }

        public ObjectiveDisplay AddObjective(int numStrs, int numChars, int team)
        {
            ObjectiveDisplay od = new ObjectiveDisplay(numStrs, numChars, team);
            Displays.Add(od);
            od.ApplyContent(objSheet, iconSheet, font);
            od.Visible = false;
            return od;
        }

        internal void Reposition()
        {
            if (bounds43i != null)
            {
                // Index 0 is the left column and index 1 the right one, so every display's Side
                // must be 0 or 1.
                int[] lengths = new int[2] { 0, 0 };
                int[] indexes = new int[2] { 0, 0 };
                foreach (var od in Displays)
                    lengths[od.Side]++;

                foreach (var od in Displays)
                {
                    bool left = od.Side == 0;
                    PositionablePoint lr = left ? PositionablePoint.Left : PositionablePoint.Right;
                    // Slots are 64 high and are centered on the rect's vertical middle. For
                    // example, with three displays on one side the offsets come out as -64, 0 and
                    // 64.
                    float vPos = ((indexes[od.Side]) * 64) - ((lengths[od.Side] * 64) / 2f) + 32;

                    // Anchors the panel to the matching edge of the rect, pushed 8 pixels outward:
                    // -8 on the left side and +8 on the right side.
                    od.CompBG.Anchor(lr, bounds43i, lr, new Vector2(left ? -8 : 8, vPos));
                    ++indexes[od.Side];

                    od.Reposition();
                }
            }
        }

        public void Reposition(ResizableRect bounds)
        {
            bounds43i = bounds;
            Reposition();
        }

        /// <summary>
        /// Every visible background is drawn first, then each team marker and icon, then each
        /// string. A panel's text can therefore never be covered by a neighbour's background.
        /// </summary>
        internal void Draw()
        {
            GameComponentSprites gcs = scene.SpriteManager;
            int end = Displays.Count;

            for (int i = 0; i < end; i++)
                if (Displays[i].Visible)
                    gcs.DrawComponent(Displays[i].CompBG);

            for (int i = 0; i < end; i++)
                if (Displays[i].Visible)
                {
                    // A team marker appears only when ShowTeams is on and the display has a team
                    // ID of zero or more.
                    if (ShowTeams && Displays[i].TeamID >= 0)
                        gcs.DrawComponent(Displays[i].CompTeam);
                    gcs.DrawComponent(Displays[i].CompIcon);
                }

            for (int i = 0; i < end; i++)
                if (Displays[i].Visible)
                {
                    int length = Displays[i].CompStrings.Length;
                    for (int j = 0; j < length; j++)
                        gcs.DrawComponent(Displays[i].CompStrings[j]);
                }
        }
    }
}
