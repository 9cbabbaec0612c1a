/*
 * Most of these static helpers take object-typed arguments, cast them to their real types
 * (symmetric cipher, text encoding, Base64, Chinese script conversion, Nancy context and user,
 * danmaku items, video files) and forward to a single library or model call, so a non-null value
 * of the wrong type throws InvalidCastException. The cipher helpers chain as set key and IV,
 * create a transform, then finish it over the buffer, with UTF-8 and Base64 at the ends. RowMapper
 * and TitleMatcher carry state for per-file projection and filtering, producing FileRecord rows,
 * while BuildAnimeGroup turns a grouping of files into an AnimeGroup with its count.
 */
using Zensatec.ClientModel;
using Zensatec.ClientModel.Cache;
using PeldeRen.Client.Pages.Converter;
using Torlatro.DmEngine;
using Nancy;
using Nancy.Security;
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PeldeRen.Client.WebHost
{
    public partial class WebModule : NancyModule
    {
        /// <summary>
        /// Strict comparison of ticks, with DateTime.Kind ignored, so equal instants give false.
        /// </summary>
        internal static bool IsAfter(DateTime first, DateTime second)
        {
            return first > second;
        }

        /// <summary>
        /// Key and IV must be set before CreateEncryptorFor or CreateDecryptorFor, because the
        /// parameterless Create methods read the algorithm's current Key and IV; the setters throw
        /// CryptographicException for sizes the algorithm does not support.
        /// </summary>
        internal static void SetKey(object algorithm, object key)
        {
            ((SymmetricAlgorithm)algorithm).Key = (byte[])key;
        }

        internal static void SetIv(object algorithm, object iv)
        {
            ((SymmetricAlgorithm)algorithm).IV = (byte[])iv;
        }

        internal static object GetUtf8Encoding()
        {
            return Encoding.UTF8;
        }

        internal static object EncodeText(object encoding, object text)
        {
            return ((Encoding)encoding).GetBytes((string)text);
        }

        internal static object CreateEncryptorFor(object algorithm)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor();
        }

        /// <summary>
        /// Processes count bytes from offset in one call, including the final padding, and returns
        /// a new array; with no prior TransformBlock calls, this is the whole message.
        /// </summary>
        internal static object FinishTransform(object transform, object buffer, int offset, int count)
        {
            return ((ICryptoTransform)transform).TransformFinalBlock((byte[])buffer, offset, count);
        }

        internal static object EncodeBase64(object data)
        {
            return Convert.ToBase64String((byte[])data);
        }

        internal static object DecodeBase64(object text)
        {
            return Convert.FromBase64String((string)text);
        }

        internal static object CreateDecryptorFor(object algorithm)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor();
        }

        internal static object DecodeText(object encoding, object data)
        {
            return ((Encoding)encoding).GetString((byte[])data);
        }

        internal static object ToSimplifiedChinese(object text)
        {
            return ChsHelper.ToSimplified((string)text);
        }

        internal static object ToTraditionalChinese(object text)
        {
            return ChsHelper.ToTraditional((string)text);
        }

        internal static object GetModuleContext(object module)
        {
            return ((NancyModule)module).Context;
        }

        internal static object GetCurrentUser(object context)
        {
            return ((NancyContext)context).CurrentUser;
        }

        internal static object GetUserName(object user)
        {
            return ((IUserIdentity)user).UserName;
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison in which two nulls compare equal.
        /// </summary>
        internal static bool AreStringsEqual(object first, object second)
        {
            return (string)first == (string)second;
        }

        /// <summary>
        /// Returns the Nancy forms-authentication logout response that redirects to redirectUrl.
        /// </summary>
        internal static object LogoutAndRedirectTo(object module, object redirectUrl)
        {
            return Nancy.Authentication.Forms.ModuleExtensions.LogoutAndRedirect((INancyModule)module, (string)redirectUrl);
        }

        internal static float GetDanmakuTime(object item)
        {
            return ((DmItem)item).Time;
        }

        internal static TextMode GetDanmakuMode(object item)
        {
            return ((DmItem)item).Mode;
        }

        internal static int GetDanmakuColor(object item)
        {
            return ((DmItem)item).Color;
        }

        internal static object GetDanmakuUserId(object item)
        {
            return ((DmItem)item).UserID;
        }

        internal static object GetDanmakuMessage(object item)
        {
            return ((DmItem)item).Message;
        }

        /// <summary>
        /// Completes synchronously with a fixed localized string; parameters and token are not
        /// read.
        /// </summary>
        private static async Task<object> HandleAsync(object parameters, CancellationToken token)
        {
            return Resources2.StringResources.GetString(100604);
        }

        private static string GetAnimeTitle(VideoFile vf)
        {
            return vf.AnimeTitle;
        }

        private static long GetEpisodeId(VideoFile vf)
        {
            return vf.EpisodeId;
        }

        private static string GetFilePath(VideoFile vf)
        {
            return vf.Path;
        }

        private static int GetRowAnimeId(FileRecord f)
        {
            return f.AnimeId;
        }

        private static int GetAnimeId(VideoFile vf)
        {
            return vf.AnimeId;
        }

        /// <summary>
        /// A GroupBy group always has at least one element, so the title comes from its first file,
        /// with a localized fallback passed to PreferNonBlank. Example: three files with AnimeId 5
        /// give AnimeGroup(5, first file's title, 3).
        /// </summary>
        private static AnimeGroup BuildAnimeGroup(IGrouping<int, VideoFile> g)
        {
            return new AnimeGroup(g.Key, PreferNonBlank(g.FirstOrDefault()?.AnimeTitle, Resources2.StringResources.GetString(70090)), g.Count());
        }

        /// <summary>
        /// Reads the same property as GetEpisodeId.
        /// </summary>
        private static long GetEpisodeKey(VideoFile vf)
        {
            return vf.EpisodeId;
        }

        private static string GetLibraryPath(VideoFile vf)
        {
            return vf.Path;
        }

        /// <summary>
        /// Holds the target id and converters for one listing; all three converters must be
        /// assigned before BuildFileRow runs.
        /// </summary>
        private sealed class RowMapper
        {
            public int TargetAnimeId;
            public DurationToTextConverter durationToTextConverter;
            public SizeToTextConverter sizeToTextConverter;
            public DateTimeTextToStringConverter dateTimeTextToStringConverter;

            internal bool MatchesAnime(VideoFile vf)
            {
                return vf.AnimeId == TargetAnimeId;
            }

            /// <summary>
            /// Duration is stored as 0 when absent, yet its converter receives the raw nullable.
            /// LastPlay is converted only when present; otherwise a localized string is used.
            /// </summary>
            internal FileRecord BuildFileRow(VideoFile vf)
            {
                return new FileRecord(
                    vf.Id.ToString(),
                    vf.Hash,
                    vf.Name,
                    vf.AnimeId,
                    PreferNonBlank(vf.AnimeTitle, Resources2.StringResources.GetString(70090)),
                    vf.EpisodeId,
                    vf.EpisodeTitle,
                    vf.Duration.GetValueOrDefault(),
                    durationToTextConverter.Convert(vf.Duration, typeof(int?), null, CultureInfo.CurrentCulture),
                    vf.Size,
                    sizeToTextConverter.Convert(vf.Size, typeof(long), null, CultureInfo.CurrentCulture),
                    vf.LastPlay.HasValue
                        ? dateTimeTextToStringConverter.Convert(vf.LastPlay, typeof(DateTime?), null, CultureInfo.CurrentCulture)
                        : Resources2.StringResources.GetString(28956));
            }
        }

        private sealed class TitleMatcher
        {
            /// <summary>
            /// Must not be null once a title or path is non-null, since String.IndexOf throws on a
            /// null value; an empty term matches every file with a non-null title or path.
            /// </summary>
            public string SearchTerm;

            internal bool MatchesSearchTerm(VideoFile vf)
            {
                var title = vf.AnimeTitle;
                // A null title counts as -1, or no match, so the check falls through to the path.
                // Example: title "Foo", term "foo" gives index 0 and matches.
                if ((title != null ? title.IndexOf(SearchTerm, StringComparison.CurrentCultureIgnoreCase) : -1) >= 0)
                    return true;
                var path = vf.Path;
                return (path != null ? path.IndexOf(SearchTerm, StringComparison.CurrentCultureIgnoreCase) : -1) >= 0;
            }
        }
    }
}

/// <summary>
/// Immutable row for one video file, pairing raw duration, size and ids with their display texts
/// from RowMapper.
/// </summary>
internal sealed class FileRecord
{
    public FileRecord(string id, string hash, string name, int animeId, string animeTitle, long episodeId, string episodeTitle, int duration, object durationText, long size, object sizeText, object lastPlayText)
    {
        Id = id;
        Hash = hash;
        Name = name;
        AnimeId = animeId;
        AnimeTitle = animeTitle;
        EpisodeId = episodeId;
        EpisodeTitle = episodeTitle;
        Duration = duration;
        DurationText = durationText;
        Size = size;
        SizeText = sizeText;
        LastPlayText = lastPlayText;
    }

    public string Id { get; }
    public string Hash { get; }
    public string Name { get; }
    public int AnimeId { get; }
    public string AnimeTitle { get; }
    public long EpisodeId { get; }
    public string EpisodeTitle { get; }
    public int Duration { get; }
    public object DurationText { get; }
    public long Size { get; }
    public object SizeText { get; }
    public object LastPlayText { get; }
}

/// <summary>
/// Immutable summary of one anime: its id, resolved title and the number of files grouped under it.
/// </summary>
internal sealed class AnimeGroup
{
    public AnimeGroup(int animeId, string animeTitle, int count)
    {
        AnimeId = animeId;
        AnimeTitle = animeTitle;
        Count = count;
    }

    public int AnimeId { get; }
    public string AnimeTitle { get; }
    public int Count { get; }
}
