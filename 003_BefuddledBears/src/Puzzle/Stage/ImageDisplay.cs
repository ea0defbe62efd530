using System;
using Microsoft.Xna.Framework;
using BefuddledBears.Puzzle.PhysicsObjects;

namespace BefuddledBears.Puzzle.Stage
{
    /// <summary>
    /// Provides access to a sprite in the ball spritesets.
    /// 
    /// The sprite is added when a property is changed that requires it to be added,
    /// such as its Visible property.
    /// 
    /// Writing to the position or FrameIndex properties does not move or switch the 
    /// sprite until it is added to the drawing system by setting the visible property.
    /// </summary>
    class ImageDisplay : IBallDrawable
    {
        private ScenePuzzle scene;
        private int sheet;
        private bool visible;

        /// <summary>
        /// Position in world coordinates.
        /// </summary>
        public Vector2 WorldPosition { get; set; }
        /// <summary>
        /// Offset of origin relative to top-left corner of sprite image.
        /// </summary>
        public Vector2 SpriteOffset { get; set; }

        public float Rotation { get; set; }

        /// <summary>
        /// Index of the image frame to display within the sprite sheet.
        /// </summary>
        public int FrameIndex { get; set; }
        /// <summary>
        /// Gets or sets whether this display is being drawn.
        /// </summary>
        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                // Only a real change touches the sprite set, so this object is never added or
                // removed twice.
                if (visible != value)
                {
                    visible = value;
                    if (visible)
                        scene.Stage.BallSpriteSets[sheet].Add(this);
                    else
                        scene.Stage.BallSpriteSets[sheet].Remove(this);
                }
            }
        }
        /// <summary>
        /// Gets or sets the index of the sprite sheet the image is within.
        /// 
        /// If the sprite is on display when changed, it is swapped between drawing
        /// lists automatically to make sure it is always on the correct sheet.
        /// </summary>
        public int SheetIndex
        {
            get
            {
                return sheet;
            }
            set
            {
                if (sheet != value)
                {
                    if (visible)
                    {
                        // Removal uses the old sheet index. Reordering these steps would remove
                        // from the wrong set and leave a stale entry.
                        scene.Stage.BallSpriteSets[sheet].Remove(this);
                    }
                    sheet = value;
                    if (visible)
                    {
                        scene.Stage.BallSpriteSets[sheet].Add(this);
                    }
                }
            }
        }
        /// <summary>
        /// Creates a new image display.
        /// </summary>
        /// <param name="scene">scene to add the image to</param>
        public ImageDisplay(ScenePuzzle scene)
        {
            // The sheet starts at 0 and the image hidden. Nothing is added to a sprite set until
            // Visible is set to true.
            this.scene = scene;
        }
    }
}
