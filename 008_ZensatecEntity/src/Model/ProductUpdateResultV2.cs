/*
 * XmlSerializer shape of an Update element. Its Version attribute holds the new version, and
 * XmlElement maps Files to repeated File children, with no wrapper element. Each child gives its
 * path, size, Md5, url and GzUrl as attributes.
 */
using System.Xml.Serialization;

namespace Zensatec.Entity.Model;

[XmlRoot("Update")]
public class ProductUpdateResultV2
{
    /// <summary>
    /// 新版本
    /// </summary>
    [XmlAttribute("Version")]
    public string NewVersion { get; set; }
    
    [XmlElement("File")]
    public ProductUpdateFileInfoV2[] Files { get; set; }
}

public class ProductUpdateFileInfoV2
{
    [XmlAttribute("Path")]
    public string Path { get; set; }
    [XmlAttribute("Size")]
    public long Size { get; set; }
    [XmlAttribute("Md5")]
    public string Md5 { get; set; }
    [XmlAttribute("Url")]
    public string Url { get; set; }
    [XmlAttribute("GzUrl")]
    public string GzUrl { get; set; }
}
