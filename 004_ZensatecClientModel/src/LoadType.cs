namespace Zensatec.ClientModel
{
    /// <summary>
    /// Where the current video comes from.
    /// </summary>
    public enum LoadType
    {
        Unknown,
        File,
        Network
    }
}
