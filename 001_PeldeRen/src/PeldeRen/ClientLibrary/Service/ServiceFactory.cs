/*
 * Hands out one shared instance of each client service through static properties typed as
 * interfaces. Each instance sits in its own Lazy and is built with the type's parameterless
 * constructor the first time its property is read. Building one service does not build the others.
 * Callers depend only on the interfaces and don't need to call anything first.
 */
namespace PeldeRen.ClientLibrary.Service
{
    using System;
    using System.Threading;

    /// <summary>
    /// Declared abstract and holds only static members, so callers use the properties and never
    /// create a factory object.
    /// </summary>
    public abstract class ServiceFactory
    {
        /// <summary>
        /// PublicationOnly means racing threads may each run the constructor, but only the first
        /// finished instance is stored and every caller gets that one. A constructor that throws is
        /// not cached, so the next read tries again.
        /// </summary>
        private static readonly Lazy<global::UpdateServices.UpdateService> UpdateInstance = new Lazy<global::UpdateServices.UpdateService>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::CommentClient.CommentService> CommentInstance = new Lazy<global::CommentClient.CommentService>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::MatchServices.MatchService> MatchInstance = new Lazy<global::MatchServices.MatchService>(LazyThreadSafetyMode.PublicationOnly);

        /// <summary>
        /// Backs the EpTaskService property; the field name does not match the service type it
        /// holds.
        /// </summary>
        private static readonly Lazy<global::DistributionTaskServices.DistributionTaskService> EpTaskInstance = new Lazy<global::DistributionTaskServices.DistributionTaskService>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::App.UserService.UserServiceClient> UserInstance = new Lazy<global::App.UserService.UserServiceClient>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::PlayHistoryServices.PlayHistoryService> PlayHistoryInstance = new Lazy<global::PlayHistoryServices.PlayHistoryService>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::TvServices.TvServiceClient> TvInstance = new Lazy<global::TvServices.TvServiceClient>(LazyThreadSafetyMode.PublicationOnly);

        private static readonly Lazy<global::FilterServices.FilterService> FilterInstance = new Lazy<global::FilterServices.FilterService>(LazyThreadSafetyMode.PublicationOnly);

        public static IUpdateService UpdateService
        {
            get
            {
                // The first read builds the instance, and every later read returns that same
                // object, as in the other getters.
                return UpdateInstance.Value;
            }
        }

        public static IFilterService FilterService
        {
            get
            {
                return FilterInstance.Value;
            }
        }

        public static ICommentService CommentService
        {
            get
            {
                return CommentInstance.Value;
            }
        }

        public static IMatchService MatchService
        {
            get
            {
                return MatchInstance.Value;
            }
        }

        public static IDistributionTaskService EpTaskService
        {
            get
            {
                return EpTaskInstance.Value;
            }
        }

        public static IUserService UserService
        {
            get
            {
                return UserInstance.Value;
            }
        }

        public static IPlayHistoryService PlayHistoryService
        {
            get
            {
                return PlayHistoryInstance.Value;
            }
        }

        public static ITvService TvService
        {
            get
            {
                return TvInstance.Value;
            }
        }
    }
}
