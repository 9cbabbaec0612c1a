namespace StringTable
{
    /// <summary>
    /// Placeholder for the hidden string table, which is not in the tree: every number gives a
    /// fixed token, so a job that needs the real value ends on its error path.
    /// </summary>
    internal static class StringTable
    {
        public static string Lookup(int id) => "#" + id;
    }
}
