namespace ModeFlags
{
    using System;

    /// <summary>
    /// The favourites filter: each flag set narrows the list; None shows everything.
    /// </summary>
    [Flags]
    internal enum ModeFlag
    {
        None = 0,
        OnAir = 1,
        NotOnAir = 2,
        Finished = 4,
        Watching = 8,
        Abandoned = 16,
    }
}
