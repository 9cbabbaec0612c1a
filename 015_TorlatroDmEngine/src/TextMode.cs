namespace Torlatro.DmEngine
{
    /// <summary>
    /// 弹幕模式，数值与服务器及 XML 的模式码一致
    /// </summary>
    public enum TextMode
    {
        Normal = 1,
        Bottom = 4,
        Top = 5,
    }
}
