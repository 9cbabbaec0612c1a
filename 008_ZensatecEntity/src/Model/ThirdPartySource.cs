/*
 * Two third-party sources, where qq is implicitly 0 and weibo is implicitly 1.
 */
namespace Zensatec.Entity.Model
{
    public enum ThirdPartySource
    {
        qq,

        weibo,
    }
}
