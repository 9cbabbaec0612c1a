/// <summary>
/// Keys of the colours that code looks up in the application resources.
/// </summary>
internal static class ColorConstants
{
    public const string Gray8 = "Gray8";
}
