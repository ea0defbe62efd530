/*
 * Five transition targets: character, item, stage, menu or puzzle.
 */
using BefuddledBears.Common;

namespace BefuddledBears.Selection
{
    public enum TransitionType { ToCharacter, ToItem, ToStage, ToMenu, ToPuzzle }
}
