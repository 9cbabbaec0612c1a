/*
 * Response listing translation services, each with an integer id and a name.
 */
namespace Zensatec.Entity.Model;

public class TranslateServiceListResponse : ResponseBase
{
    public TranslateServiceItem[] services { get; set; }
}

public class TranslateServiceItem
{
    public int id { get; set; }
    public string name { get; set; }
}
