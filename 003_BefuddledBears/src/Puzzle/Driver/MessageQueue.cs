/*
 * A parameterless callback for when a message queue completes, and three resizing modes: none,
 * largest or shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Dalvaria;
using Dalvaria.Sprites;
using BefuddledBears.Puzzle.Stage;
using BefuddledBears.Puzzle.Players;

namespace BefuddledBears.Puzzle.Driver
{
    delegate void MessageQueueComplete();
    enum MessageQueueResizing { None, Largest, Shown }
}
