/*
 * Banner entry with id, title, description, target url and image url, all plain unvalidated
 * properties.
 */
namespace Zensatec.Entity.Model;

public class BannerPageItem
{
    public int id { get; set; }
    public string title { get; set; }
    public string description { get; set; }
    public string url { get; set; }
    public string imageUrl { get; set; }
}
