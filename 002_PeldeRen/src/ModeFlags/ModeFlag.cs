namespace ModeFlags
{
    using System;

    /// <summary>
    /// Flags with only None = 0; a flag test against None is always true.
    /// </summary>
    [Flags]
    internal enum ModeFlag
    {
        None = 0,
    }
}
