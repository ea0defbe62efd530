/*
 * Exposes an int named InfoPanelParse for an info panel.
 */
namespace BefuddledBears.Selection
{
    public interface IHasInfoPanel
    {
        int InfoPanelParse { get; }
    }
}
