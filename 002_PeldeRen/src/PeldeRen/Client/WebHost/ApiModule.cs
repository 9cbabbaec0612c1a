/*
 * Registers the client's HTTP API as a Nancy module and checks an API token before any route runs.
 * The constructor hooks AuthorizeRequest into the Before pipeline, maps asynchronous GET routes to
 * handlers defined elsewhere in this partial class, and then adds further download and player
 * routes. If the Before hook returns null, the route runs; if it returns a Response, that response
 * is sent instead.
 */
using System;
using System.Runtime.CompilerServices;
using Nancy;
using Zensatec.Configuration;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiModule() : base((string)GetResourceString(16240))
        {
            // Nancy runs this hook ahead of every route handler in the module, and a non-null
            // result ends the request with that response.
            Before.AddItemToEndOfPipeline(AuthorizeRequest);

            Get[(string)GetResourceString(16278), true] = RouteOneAsync;
            Get[(string)GetResourceString(16308), true] = RouteTwoAsync;
            Get[(string)GetResourceString(16354), true] = OpenLibraryFileAsync;
            // These lambdas drop the cancellation token Nancy supplies and pass on only the route
            // parameters.
            Get[(string)GetResourceString(16432), true] = (parameters, token) => SetMillisecond(parameters);
            Get[(string)GetResourceString(16490), true] = (parameters, token) => RefreshTask(parameters);
            Get[(string)GetResourceString(16682), true] = (parameters, token) => StopTask(parameters);
            Get[(string)GetResourceString(16714), true] = (parameters, token) => GetVideoInfo(parameters);
            Get[(string)GetResourceString(16746), true] = (parameters, token) => GetDanmakuCollection();
            Get[(string)GetResourceString(16782), true] = (parameters, token) => SetVolume(parameters);
            Get[(string)GetResourceString(16816), true] = (parameters, token) => GetLibraryFileStream(parameters);
            Get[(string)GetResourceString(16852), true] = (parameters, token) => PickVideo(parameters);
            Get[(string)GetResourceString(16894), true] = (parameters, token) => GetAsync(parameters);
            Get[(string)GetResourceString(16936), true] = (parameters, token) => GetCurrentPlayList();
            Get[(string)GetResourceString(16958), true] = (parameters, token) => GetDownloadTasks();
            Get[(string)GetResourceString(16992), true] = (parameters, token) => GetSubtitles(parameters);
            Get[(string)GetResourceString(17044), true] = (parameters, token) => GetSubtitleFile(parameters);
            Get[(string)GetResourceString(17114), true] = (parameters, token) => GetStatus();
            AddDownloadRoutes();
            AddPlayerRoutes();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Response AuthorizeRequest(NancyContext session)
        {
            // If the configured token is null or empty, authorization is off and every request
            // goes through.
            if (string.IsNullOrEmpty(GlobalConfig.WebHost.Config.ApiToken))
            {
                return null;
            }

            var auth = session.Request.Headers.Authorization;
            if (string.IsNullOrEmpty(auth))
            {
                // With no Authorization header, the token comes from a query-string value, which
                // is compared as is with no prefix removed.
                auth = (string)session.Request.Query[(string)GetResourceString(17174)];
            }
            else if (auth.StartsWith((string)GetResourceString(17156), StringComparison.InvariantCultureIgnoreCase))
            {
                // The prefix check ignores case, and the text left after the prefix is taken as
                // the token.
                auth = auth.Substring(((string)GetResourceString(17156)).Length);
            }
            else
            {
                return CreateUnauthorizedResponse(true);
            }

            // The match is exact and case-sensitive, so a missing query value (null) also fails.
            if (auth != GlobalConfig.WebHost.Config.ApiToken)
            {
                return CreateUnauthorizedResponse(false);
            }
            return null;
        }

        /// <summary>
        /// When auth is true (header present but with the wrong scheme), one extra header is added
        /// to the 401. A token mismatch sends a plain 401.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Response CreateUnauthorizedResponse(bool auth = true)
        {
            var response = new Response();
            response.StatusCode = HttpStatusCode.Unauthorized;
            if (auth)
            {
                response.Headers.Add((string)GetResourceString(17188), (string)GetResourceString(17224));
            }
            return response;
        }
    }
}
