/*
 * Declares the asynchronous contracts the client uses for its remote features: matching videos to
 * episodes and related items, comments, play history and favorites, distribution tasks, product
 * and provider updates, filters, TV channels and user accounts. Each interface only names
 * operations, so callers depend on these signatures rather than on any implementation. Many calls
 * that act for a user pass an integer userId and token pair, and several default both to 0 so the
 * call can be made without them. Apart from the two login-URL builders, every member returns a
 * Task.
 */
using Zensatec.Entity;
using Zensatec.Entity.ServiceEntity;
using Torlatro.DmEngine;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PeldeRen.ClientLibrary.Service
{
    public interface IMatchService
    {
        /// <summary>
        /// force defaults to 0, so a plain Match(vi) call passes 0.
        /// </summary>
        Task<List<MatchResult>> Match(VideoInformation vi, int force = 0);

        Task<List<RelatedItem>> GetRelateds(long episodeId);

        /// <summary>
        /// Only episodeId, provider and url are required; shift defaults to 0, downvote to false,
        /// and userId and token to 0.
        /// </summary>
        Task<bool> PostRelated(string episodeId, string provider,
            string url, float shift = 0, bool downvote = false,
            int userId = 0, int token = 0);

        Task<bool> PostMatch(MatchResult chosenMatch, VideoInformation videoInfo, int userId, int token);

        Task<List<MatchResult>> SearchMatch(SearchType type, string animeName, string episodeName);

        Task<SearchResponse> SearchAll(string anime, string episode);

        Task<AnimeListResponse> SearchAnime(string anime, int userId = 0, int token = 0);
    }

    /// <summary>
    /// GetTaskRequest yields the same DistributionTaskRequest type that ProcessTask accepts, and
    /// ProcessTask reports its outcome as a bool.
    /// </summary>
    public interface IDistributionTaskService
    {
        Task<DistributionTaskRequest> GetTaskRequest();

        Task<bool> ProcessTask(DistributionTaskRequest request);
    }

    public interface IPlayHistoryService
    {
        Task<bool> AddPlayHistory(AddPlayHistoryRequest request);

        Task<PlayHistoryResponse> GetPlayHistory(PlayHistoryRequest request);


        Task<UserFavoriteListResponse> GetFavorite(int userId, int token, bool onlyOnAir);

        Task<bool> AddFavorite(AddFavoriteRequest request);

        Task<bool> DeleteFavorite(int userId, int token, int animeId);

        /// <summary>
        /// Two overloads: this one takes user credentials, and the one below takes only animeId.
        /// </summary>
        Task<PlayHistoryAnimeItem> GetPlayHistoryOfAnime(
            int animeId, int userId, int token);

        Task<PlayHistoryAnimeItem> GetPlayHistoryOfAnime(
            int animeId);


        Task<BangumiQueueIntroResponse> GetBangumiQueueIntro(int userId, int token);

        Task<BangumiQueueDetailsResponse> GetBangumiQueueDetails(
            int userId, int token);
    }

    public interface ICommentService
    {
        Task<DmItem> SendComment(MatchResult match, DmItem dmItem,
            int userId, int token);

        /// <summary>
        /// Turns one input string into a list of DmItem values, while SendComment handles a single
        /// item.
        /// </summary>
        Task<List<DmItem>> ParseInputString(string input);

        /// <summary>
        /// from defaults to 0 when omitted.
        /// </summary>
        Task<List<DmItem>> GetComments(string episodeId, long from = 0);
    }

    public interface IUpdateService
    {
        /// <summary>
        /// Omitting channel checks UpdateChannel.Stable.
        /// </summary>
        Task<ProductUpdateResult> CheckProductUpdate(
            UpdateChannel channel = UpdateChannel.Stable);

        Task<List<string>> CheckProviderUpdate();
        Task<int> DownloadProviderUpdate(IEnumerable<string> urlList);

        Task<AnnouncementResponse> GetAnnouncement();
    }

    public interface IFilterService
    {
        Task<List<FilterItem>> GetFilterItems();
    }

    public interface ITvService
    {
        /// <summary>
        /// GetChannelInfo and AddAdLog take a string token, while AddUserChannel and
        /// DeleteUserChannel take integer userId and token.
        /// </summary>
        Task<PrivateChannelInfo> GetChannelInfo(string channelId, string token);

        Task<TvChannelList> GetChannelList();

        /// <summary>
        /// These three calls return a bare Task, so completion is the only signal a caller gets.
        /// </summary>
        Task AddAdLog(string channelId, string token, IEnumerable<string> adText);
        Task AddUserChannel(string name, string url, int hours,
            int userId, int token);
        Task DeleteUserChannel(string channelId, int userId, int token);
    }

    public interface IUserService
    {
        Task<LoginResponse> GetLoginResult(int userId, int token);
        Task<byte[]> GetProfileImageData(string url);

        /// <summary>
        /// Both credentials default to 0, so GetHomepage() can be called without a user.
        /// </summary>
        Task<HomepageResponse> GetHomepage(int userId = 0, int token = 0);


        Task<LoginResponse> LoginMainUser(string userName, string password);

        Task<RegisterResponse> RegisterMainUser(string userName, string password,
            string email, string screenName);

        /// <summary>
        /// Takes the same fields as RegisterMainUser plus an existing userId and token.
        /// </summary>
        Task<RegisterResponse> RegisterMainUserAndRelate(
            string userName, string password,
            string email, string screenName,
            int userId, int token);

        Task<RegisterResponse> RelateUserToMainUser(
            int userId, int token,
            string userName, string password);

        Task<UpdateUserProfileResponse> UpdateUserScreenName(
            int userId, int token, string screenName);

        Task<UpdateUserProfileResponse> UpdateUserPassword(
            int userId, int token,
            string oldPassword, string newPassword);

        Task<ResetPasswordResponse> ResetPassword(
            string userName, string email);


        // login url
        string GetLoginPageUrl(string userType, Guid session);

        /// <summary>
        /// Both URL builders are synchronous and take a session Guid; this one needs no userType.
        /// </summary>
        string GetLoginQueryPageUrl(Guid session);
    }
}
