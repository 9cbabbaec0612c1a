/*
 * Loads timed bullet comments for video page URLs that match a case-insensitive pattern built in
 * the constructor. CheckUrl and GetHash test a URL against that pattern, and GetHash turns its
 * captured groups into a cache key. GetComments gets a video id from the URL, or failing that from
 * the page HTML. It then reads an index of segment names and downloads every segment in parallel,
 * parsing each one through ParseInputString. HttpClientFactory must be set before GetComments
 * runs.
 */
using Zensatec.Provider;
using PeldeRen.ClientLibrary.Provider.QQ;
using Torlatro.DmEngine;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static StringTable.StringTable;

namespace TencentDanmu;

[Export(typeof(ICommentProvider))]
[Description("提供对腾讯视频网站的在线弹幕加载功能")]
[DisplayName("")]
internal partial class TencentCommentProvider : ICommentProvider
{
    private Regex urlRegex;

    private IHttpClientFactory httpClientFactory;

    private IReadOnlyDictionary<string, string> providerConfig;

    public int Version
    {
        get
        {
            // Same number as the suffix on the JSON model types deserialized below.
            return 20230329;
        }
    }

    public string GetHash(string url)
    {
        Match match = urlRegex.Match(url);
        if (!match.Success)
        {
            // A URL the pattern rejects has no hash.
            return null;
        }
        // When the optional group matched, the key joins both groups. Otherwise URLs that differ
        // only in that group share one key.
        if (match.Groups[Lookup(2972)].Success)
        {
            return Lookup(2982) + match.Groups[Lookup(2992)].Value + Lookup(1634) + match.Groups[Lookup(2972)].Value;
        }
        return Lookup(2982) + match.Groups[Lookup(2992)].Value;
    }

    public bool CheckUrl(string url)
    {
        return urlRegex.IsMatch(url);
    }

    public string[] SupportUrls
    {
        get
        {
            return new string[2]
            {
                Lookup(3006),
                Lookup(3100)
            };
        }
    }

    public string DisplayName
    {
        get
        {
            return Lookup(3218);
        }
    }

    public IHttpClientFactory HttpClientFactory
    {
        get
        {
            return httpClientFactory;
        }
        set
        {
            httpClientFactory = value;
        }
    }

    public IReadOnlyDictionary<string, string> ProviderConfig
    {
        get
        {
            return providerConfig;
        }
        set
        {
            providerConfig = value;
        }
    }

    public async Task<List<DmItem>> GetComments(string searchResultUrl)
    {
        Match match = urlRegex.Match(searchResultUrl);
        string vid = match.Groups[Lookup(2972)].Value;
        // One client is shared by every segment download started below.
        HttpClient httpClient = HttpClientFactory.GetHttpClient();
        if (string.IsNullOrWhiteSpace(vid))
        {
            string html = await httpClient.GetStringAsync(searchResultUrl);
            Match vidMatch = Regex.Match(html, Lookup(14546), RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // If the HTML doesn't match either, the failed group yields an empty string, and the
            // requests below run with an empty id.
            vid = vidMatch.Groups[Lookup(2972)].Value;
        }
        string baseJson = await httpClient.GetStringAsync(Lookup(14592) + vid);
        // Segment order follows the enumeration order of segment_index.
        string[] segmentNames = (from s in JsonConvert.DeserializeObject<QQBarrageBase20230329>(baseJson).segment_index.Values
                                 select s.segment_name).ToArray();
        // A concurrent bag is needed because the segment tasks add items in parallel, so the
        // returned list is not in time order.
        ConcurrentBag<DmItem> danmu = new ConcurrentBag<DmItem>();
        await Task.WhenAll(from segmentName in segmentNames
                           select Task.Run(async delegate
                           {
                               // A segment whose download or parse throws adds nothing, and the
                               // other segments still return.
                               try
                               {
                                   string segmentUrl = Lookup(18172) + vid + Lookup(14256) + segmentName;
                                   string segmentJson = await httpClient.GetStringAsync(segmentUrl);
                                   foreach (DmItem item in await ParseInputString(segmentJson))
                                   {
                                       danmu.Add(item);
                                   }
                               }
                               catch
                               {
                               }
                           }));
        return danmu.ToList();
    }

    public async Task<List<DmItem>> ParseInputString(string input)
    {
        QQDanmu20230329 qQDanmu20230329 = JsonConvert.DeserializeObject<QQDanmu20230329>(input);
        Random random = new Random();
        // Null JSON or a missing barrage_list gives an empty result instead of an exception.
        QQDanmuItem20230329[] array = qQDanmu20230329?.barrage_list ?? Array.Empty<QQDanmuItem20230329>();
        List<DmItem> result = new List<DmItem>(3000);
        result.AddRange(from danmu in array
                        select new DmItem
                        {
                            ID = danmu.id,
                            UserID = string.Format(Lookup(14528), danmu.id),
                            Time = (danmu.time_offset + random.Next(0, 1000)) / 1000f,
                            Timestamp = danmu.create_time,
                            Message = danmu.content
                        });
        return result;
    }

    public TencentCommentProvider()
    {
        // The constructor must build the pattern before any URL method is called.
        urlRegex = new Regex(Lookup(3230), RegexOptions.IgnoreCase);
    }
}
