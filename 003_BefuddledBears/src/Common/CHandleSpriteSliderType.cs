/*
 * Three ways a slider handle can move: nudge left, nudge right, or seek the cursor.
 */
namespace BefuddledBears.Common
{
    enum CHandleSpriteSliderType { NudgeLeft, NudgeRight, SeekCursor }
}
