/*
 * Maps an extension to a type string by comparing its uppercased form with entries fetched by
 * index from a string resource table. It also defines two route handlers that refresh the injected
 * library view model before answering with status 200.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Torlatro.Injection;
using LibraryViewModels;
using Nancy;

namespace PeldeRen.Client.WebHost
{
    public partial class ApiModule : NancyModule
    {
        public static string GetMimeType(string extension)
        {
            // Invariant-culture uppercasing makes the matching case-insensitive, so the compared
            // resource entries must be stored uppercase; a null extension throws here.
            string upper = extension.ToUpperInvariant();

            if (upper == (string)GetResourceString(17240))
                return (string)GetResourceString(15850);
            if (upper == (string)GetResourceString(17252))
                return (string)GetResourceString(17348);
            if (upper == (string)GetResourceString(17264) || upper == (string)GetResourceString(17278))
                return (string)GetResourceString(17384);
            if (upper == (string)GetResourceString(17288))
                return (string)GetResourceString(17444);
            if (upper == (string)GetResourceString(17300) || upper == (string)GetResourceString(17312))
                return (string)GetResourceString(17478);
            if (upper == (string)GetResourceString(17324))
                return (string)GetResourceString(15984);
            if (upper == (string)GetResourceString(17336))
                return (string)GetResourceString(17504);

            // Any extension that matches none of the entries above falls through to this default.
            return (string)GetResourceString(17538);
        }

        internal static object GetResourceString(int a)
        {
            return Resources2.StringResources.GetString(a);
        }

        private static async Task<object> RouteOneAsync(dynamic parameters, CancellationToken a)
        {
            LibraryViewModel library = InjectionContext.Default.GetObject<LibraryViewModel>();
            // The async refresh finishes before RefreshLibrary runs with its flags; the two routes
            // differ only in those five flags.
            await library.RefreshAsync();
            library.RefreshLibrary(true, true, true, true, false);
            // Nancy turns the integer into a response carrying that status code.
            return 200;
        }

        private static async Task<object> RouteTwoAsync(dynamic parameters, CancellationToken a)
        {
            LibraryViewModel library = InjectionContext.Default.GetObject<LibraryViewModel>();
            await library.RefreshAsync();
            library.RefreshLibrary(false, true, true, false, true);
            return 200;
        }

        private sealed partial class TimedEventPayload
        {
            public long millisecond;
        }
    }
}
