using System.Threading.Tasks;
using Zensatec.Entity.ServiceEntity;

namespace Zensatec.ClientModel
{
    /// <summary>
    /// The TV channels of the service, the user's own ones and private channels.
    /// </summary>
    public interface ITvManager
    {
        Task<TvChannelList> GetChannelList();

        Task AddUserChannel(string name, string url, int hours, int userId, int token);

        Task DeleteUserChannel(string channelId, int userId, int token);

        Task<PrivateChannelInfo> GetChannelInfo(string channelId, string token);
    }
}
