/*
 * Order request naming a provider id and an item id, both plain unvalidated strings.
 */
namespace Zensatec.Entity.Model;

public class CreateOrderRequest
{
    public string providerId { get; set; }
    public string itemId { get; set; }
}
