namespace ProcessingOptions
{
    internal enum ProcessOptions
    {
        /// <summary>
        /// None is the only member and is 0.
        /// </summary>
        None
    }
}
