using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria.Utils;
using SpriteSheetRuntime;

namespace BefuddledBears.Puzzle.Stage
{
    /// <summary>
    /// A very basic sprite animator, which has a location and rotation and a single sprite sheet
    /// on which to play.
    /// 
    /// The animator length/rate are specified player-side, and can each be expressed by
    /// a period, not just rate, because the start and the end of the animation are specified.
    /// </summary>
    class Animator
    {
        /// <summary>
        /// Location within the sheet texture of the current frame.
        /// </summary>
        public Rectangle SourceRect;
        /// <summary>
        /// Position on the screen in screen coordinates at which the center of the frame is placed.
        /// </summary>
        public Vector2 Position;
        /// <summary>
        /// Center of the sprite frame, used as the drawing origin.
        /// </summary>
        public Vector2 Origin;
        /// <summary>
        /// Rotation in radians used for drawing.
        /// </summary>
        public float Rotation;

        private SpriteSheet sheet;
        private int frameIndex;
        private int frameEnd;
        private float timer;
        private float timePerFrame;

        /// <summary>
        /// Empty leaves the sheet and frame counters untouched, so Set must be called before Update
        /// or RefreshFrame.
        /// </summary>
        public Animator()
        {
            Empty();
        }
        /// <summary>
        /// Starts the animator playing a particular sheet with a number of frames at
        /// a rate designated by the seconds period over which the animation is spread.
        /// </summary>
        /// <param name="sheet">Sprite sheet on which the animation is played, for rect calculations.</param>
        /// <param name="startFrame">Index of the first frame of the animation, included.</param>
        /// <param name="numFrames">Number of frames in the animation, including start frame.</param>
        /// <param name="duration">Seconds over which to play the animation.</param>
        public void Set(SpriteSheet sheet, int startFrame, int numFrames, float duration)
        {
            //Store sheet and parameters
            this.sheet = sheet;
            frameIndex = startFrame;
            // frameEnd is inclusive. For example, start 4 with 3 frames plays frames 4, 5 and 6.
            frameEnd = startFrame + numFrames - 1;
            timer = 0;
            // For example, a duration of 0.6 s over 3 frames gives 0.2 s per frame.
            timePerFrame = duration / numFrames;

            RefreshFrame();
        }
        /// <summary>
        /// Clears the position, origin, source rectangle and rotation.
        /// </summary>
        public void Empty()
        {
            Position = Vector2.Zero;
            Origin = Vector2.Zero;
            SourceRect = Rectangle.Empty;
            Rotation = 0;
        }
        private void RefreshFrame()
        {
            SourceRect = sheet.SourceRectangle(frameIndex);
            Origin.X = SourceRect.Width / 2f;
            Origin.Y = SourceRect.Height / 2f;
        }
        /// <summary>
        /// Returns true if the animation has completed.
        /// </summary>
        public bool Update(float dt)
        {
            timer += dt;
            if (timer >= timePerFrame)
            {
                frameIndex++;
                // The overshoot is carried into the next frame instead of being dropped. At most
                // one frame advances per call, even if dt spans several frames.
                timer -= timePerFrame;
                if (frameIndex > frameEnd)
                {
                    // Completion is reported once the index passes frameEnd. SourceRect still
                    // shows the last frame at that point.
                    return true;
                }
                else
                {
                    RefreshFrame();
                }
            }
            return false;
        }
    }
}
