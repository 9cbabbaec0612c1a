/*
 * Response carrying an array of BannerPageItem entries plus the shared ResponseBase fields.
 */
namespace Zensatec.Entity.Model;

public class BannerResponse: ResponseBase
{
    public BannerPageItem[] banners { get; set; }
}
