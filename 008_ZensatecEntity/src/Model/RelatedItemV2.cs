/*
 * Related entry made of a url and a double shift value.
 */
namespace Zensatec.Entity.Model;


public class RelatedItemV2
{
    public string url { get; set; }
    public double shift { get; set; }
}
