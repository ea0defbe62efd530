/*
 * Maps between world metres, with Y pointing up, and screen pixels, with Y pointing down.
 * Recalibrate fits the world's height into the 4:3 imageable rectangle and centres it
 * horizontally, and the two conversions apply that scale and origin.
 */
using System;
using Microsoft.Xna.Framework;
using BefuddledBears.Common;

namespace BefuddledBears.Puzzle.Stage
{
    // Convert between screen and world coordinates

    public class StageCoordinates
    {
        private Vector2 origin;
        private Vector2 worldDimensions;
        private float pixelsPerMeter;
        
        public StageCoordinates(Vector2 worldDimensions)
        {
            this.worldDimensions = worldDimensions;
        }

        public static void FigureValues(ref Rectangle screenRect, ref Vector2 worldInRect,
            out float pixelsPerMeter, out Vector2 worldOriginOnScreen)
        {
            // leave aspect ratio as-is, for now

            pixelsPerMeter = (1f * screenRect.Height) / worldInRect.Y;
            float worldScreenWidth = worldInRect.X * pixelsPerMeter;
            worldOriginOnScreen = new Vector2(screenRect.X + screenRect.Width / 2f -
                worldScreenWidth / 2f, screenRect.Y);
        }

        public void Recalibrate(ScreenDimensions screen)
        {
            Rectangle r = screen.ImageableRect4_3.Rectangle;
            FigureValues(ref r, ref worldDimensions, out pixelsPerMeter,
                out origin);
        }

        public void WorldToScreen(ref Vector2 world, ref Vector2 screen)
        {
            // slightly confusing naming conventions; inverted y axis

            screen.X = world.X * pixelsPerMeter + origin.X;
            // World Y is measured up from the bottom, so with the example above world (0,0) lands
            // at screen (80, 600).
            screen.Y = (worldDimensions.Y - world.Y) * pixelsPerMeter + origin.Y;
        }

        public void ScreenToWorld(ref Vector2 screen, ref Vector2 world)
        {
            // This is the exact inverse of WorldToScreen; before Recalibrate, pixelsPerMeter is 0
            // and these divisions give infinities or NaN.
            world.X = (screen.X - origin.X) / pixelsPerMeter;
            world.Y = worldDimensions.Y - (screen.Y - origin.Y) / pixelsPerMeter;
        }
    }
}
