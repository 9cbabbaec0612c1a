/*
 * Lists five playback order modes. Sequence has the value zero, so it is the default.
 */
namespace Zensatec.ClientModel
{
    public enum LoopMode
    {
        Sequence,
        Single,
        SingleLoop,
        ListLoop,
        Random
    }
}
