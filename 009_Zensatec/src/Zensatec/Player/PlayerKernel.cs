/*
 * Lists the selectable player kernels; values count from zero, Vlc first.
 */
namespace Zensatec.Player
{
    public enum PlayerKernel
    {
        Vlc,
        Vlc2,
        Wmp,
        Transparent,
        TransparentTrail,
        Vmr9,
        Evr,
        External
    }
}
