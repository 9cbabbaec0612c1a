/*
 * Two stroke placements: Outside as 0 and Inside as 1.
 */
namespace Zensatec.Player.Controls
{
    public enum StrokePosition
    {
        Outside = 0,
        Inside = 1,
    }
}
