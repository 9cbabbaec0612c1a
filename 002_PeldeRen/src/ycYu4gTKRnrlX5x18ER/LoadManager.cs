using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

using Zensatec.ClientModel;
using Zensatec.Player;
using Zensatec.Download;

using Torlatro.Injection;

namespace ycYu4gTKRnrlX5x18ER
{
    internal partial class LoadManager : GeneralInjected, ILoadManager
    {
        /// <summary>
        /// The three OpenNetworkStream variants have identical bodies; each reads the kernel and
        /// URI from context at call time, so a retry picks up whatever URI the context holds then.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStream()
        {
            PlayNetworkStream(GetPlayerKernel(context), GetCurrentUri(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStreamRetry()
        {
            PlayNetworkStream(GetPlayerKernel(context), GetCurrentUri(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenNetworkStreamFallback()
        {
            PlayNetworkStream(GetPlayerKernel(context), GetCurrentUri(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadCurrentFile()
        {
            // The file path is read from the context's current file at call time; a null current
            // file makes the FileInformation cast pass and the FilePath read throw.
            PlayMediaFile(GetPlayerKernel(context), GetFilePath(GetCurrentFile(context)));
        }

        /// <summary>
        /// The three TryInitialize variants have identical bodies and return the kernel's
        /// Initialize result unchanged, so callers must check it before loading media.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeNetworkKernel()
        {
            return InitializeKernel(GetPlayerKernel(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeKernelPrimary()
        {
            return InitializeKernel(GetPlayerKernel(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool TryInitializeKernelSecondary()
        {
            return InitializeKernel(GetPlayerKernel(context));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUriQuery(object uri)
        {
            // Uri.Query keeps the leading question mark, for example "?a=1&b=2", and is empty when
            // the URI has no query.
            return ((Uri)uri).Query;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitString(object text, object separators, StringSplitOptions options)
        {
            // With StringSplitOptions.RemoveEmptyEntries, splitting "a,,b" on a comma gives two
            // parts instead of three.
            return ((string)text).Split((char[])separators, options);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultInjectionContext()
        {
            return InjectionContext.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ResolveFromIndex(int index)
        {
            // The index must match an entry in the string resource table; the value is only as
            // meaningful as that table.
            return Resources2.StringResources.GetString(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFileHash(object file, object hash)
        {
            ((FileInformation)file).Hash = (string)hash;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetServerFilePath(object server)
        {
            return ((IHttpVideoServer)server).FilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilePath(object file, object path)
        {
            ((FileInformation)file).FilePath = (string)path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Runtime.CompilerServices.AsyncTaskMethodBuilder CreateTaskBuilder()
        {
            return System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetThirdPartyProvider(object manager, object name, bool flag)
        {
            // The name and flag go to the provider lookup unchanged, so their meaning is set by
            // the third-party manager.
            return ((IThirdPartyManager)manager).GetProvider((string)name, flag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileNameWithoutExt(object path)
        {
            // Only the last extension is removed: "show.ep01.mkv" becomes "show.ep01".
            return Path.GetFileNameWithoutExtension((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object MatchRegex(object input, object pattern)
        {
            // This returns a Match even when nothing matches; check Success before reading Value,
            // which is empty on failure.
            return Regex.Match((string)input, (string)pattern);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsGroupSuccessful(object group)
        {
            return ((Group)group).Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCaptureValue(object capture)
        {
            return ((Capture)capture).Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object text, object other)
        {
            // Ordinal and case-sensitive; a null first argument throws rather than returning
            // false.
            return ((string)text).Equals((string)other);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringStartsWith(object text, object prefix)
        {
            // The single-argument StartsWith compares by the current culture, so results can
            // differ between machines.
            return ((string)text).StartsWith((string)prefix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsBlankString(object text)
        {
            // True for null, empty, or whitespace only, such as "  \t".
            return string.IsNullOrWhiteSpace((string)text);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentCulture()
        {
            return System.Globalization.CultureInfo.CurrentCulture;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime ParseDateExact(object text, object format, object provider)
        {
            // The text must match the format exactly or FormatException is thrown; for example
            // "2020-01-02" with format "yyyy-MM-dd".
            return DateTime.ParseExact((string)text, (string)format, (IFormatProvider)provider);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetCurrentTime()
        {
            // Local time, so a difference taken across a daylight-saving change can be off by an
            // hour.
            return DateTime.Now;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan GetTimeDifference(DateTime left, DateTime right)
        {
            // Negative when right is later than left.
            return left - right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunPendingAction()
        {
            Account.Startup.Bootstrapper2.Warmup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlayerKernel(object ctx)
        {
            // The context argument must be an IContext; any other object throws
            // InvalidCastException.
            return ((IContext)ctx).PlayerKernel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentUri(object ctx)
        {
            return ((IContext)ctx).CurrentUri;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PlayNetworkStream(object kernel, object uri)
        {
            ((IPlayerKernel)kernel).LoadNetworkStream((Uri)uri);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentFile(object ctx)
        {
            return ((IContext)ctx).CurrentFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFilePath(object file)
        {
            return ((FileInformation)file).FilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PlayMediaFile(object kernel, object path)
        {
            ((IPlayerKernel)kernel).LoadMediaFile((string)path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool InitializeKernel(object kernel)
        {
            return ((IPlayerKernel)kernel).Initialize();
        }
    }
}
