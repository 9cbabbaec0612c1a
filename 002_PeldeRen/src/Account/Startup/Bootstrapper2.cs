namespace Account.Startup
{
    /// <summary>
    /// Called first in many static constructors: the entry of the protection runtime that the build
    /// tool added. That runtime is not in the tree (see 004 IntegrityChecker, left out), so nothing
    /// is left to start.
    /// </summary>
    internal static class Bootstrapper2
    {
        internal static void Warmup()
        {
        }
    }
}
