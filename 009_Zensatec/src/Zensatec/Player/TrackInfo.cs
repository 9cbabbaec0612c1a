namespace Zensatec.Player
{
    /// <summary>
    /// One audio or subtitle track as a kernel reports it; lists bind Name for display and Id as
    /// the value handed back to the kernel.
    /// </summary>
    public class TrackInfo
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public bool IsExternal { get; set; }
    }
}
