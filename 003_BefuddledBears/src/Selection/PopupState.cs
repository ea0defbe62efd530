/*
 * A popup is either showing info or hidden.
 */
namespace BefuddledBears.Selection
{
    public enum PopupState { Info, Hidden }
}
