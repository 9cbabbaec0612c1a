/*
 * Order creation response adding an order id, an order token and a url to ResponseBase.
 */
namespace Zensatec.Entity.Model;

public class CreateOrderResponse : ResponseBase
{
    public string orderId { get; set; }
    public string orderToken { get; set; }
    public string url { get; set; }
}
