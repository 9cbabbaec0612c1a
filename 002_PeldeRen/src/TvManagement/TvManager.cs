/*
 * Implements ITvManager by passing each call unchanged to ServiceFactory.TvService and returning
 * its task. It adds no caching, checks or error handling, so failures reach the caller through the
 * returned task.
 */
using System.Threading.Tasks;
using PeldeRen.ClientLibrary.Service;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;

namespace TvManagement
{
    /// <summary>
    /// The TV channels of the service, handed on to the service client.
    /// </summary>
    internal class TvManager : ITvManager
    {
        public Task<TvChannelList> GetChannelList()
        {
            return ServiceFactory.TvService.GetChannelList();
        }

        public Task AddUserChannel(string name, string url, int hours, int userId, int token)
        {
            return ServiceFactory.TvService.AddUserChannel(name, url, hours, userId, token);
        }

        public Task DeleteUserChannel(string channelId, int userId, int token)
        {
            return ServiceFactory.TvService.DeleteUserChannel(channelId, userId, token);
        }

        /// <summary>
        /// Unlike the user-channel calls, which take the token as an int, this call passes it on as
        /// a string.
        /// </summary>
        public Task<PrivateChannelInfo> GetChannelInfo(string channelId, string token)
        {
            return ServiceFactory.TvService.GetChannelInfo(channelId, token);
        }
    }
}
