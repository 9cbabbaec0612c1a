/*
 * Turns a live-room page address into a StreamInfo holding a playable address, a processing mode
 * and a room id. ResolveAsync tests the address against two regex-recognised forms. Each form
 * fetches pages, JSON or XML through one HttpClient that sends one fixed request header. Addresses
 * matching neither form pass through unchanged. A resolve failure surfaces as
 * ResolveFailedException, while any other exception is logged and becomes a null result. The small
 * static helpers below wrap casts, string-table lookups, regex, string and XML calls, so the main
 * method reads as a chain of them.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using PeldeRen.Client.Pages.Live;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using PeldeRen.ClientLibrary.Tool;
using System.Xml.Linq;
using System.Xml.XPath;
using StreamModels;
using ResolverErrors;
using ProcessingOptions;


namespace LiveResolver
{
    static class LiveAddressResolver
    {

        /// <summary>
        /// With parseStreamAddress false, both recognised forms still fetch what they need for the
        /// room id, but they keep the input address as the result.
        /// </summary>
        public static async Task<StreamInfo> ResolveAsync(object source, bool parseStreamAddress = true)
        {
            // The cast sits before the try, so a non-string source throws InvalidCastException to
            // the caller instead of reaching the null-returning catch.
            string address = (string)source;
            HttpClient client;
            Dictionary<string, string> headers;
            string content;
            string roomId;
            try
            {
                // One client and one header set serve every request in the call, whichever branch
                // runs.
                client = (HttpClient)CreateHttpClient(GetHttpClientFactory());
                var requestHeaders = new Dictionary<string, string>();
                // The header name and value both come from the string table by id, and this header
                // goes with each GET below.
                requestHeaders.Add((string)(LookupString(80726)), (string)(LookupString(80750)));
                headers = requestHeaders;
                // First recognised form: the room id is read from the fetched page body, not from
                // the address.
                if (IsRegexMatch(address, LookupString(80974), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    LogInfo(ConcatTwo(LookupString(81006), address));
                    content = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, address, headers);
                    // GetCaptureValue on a Match returns the whole matched text, not a group, so
                    // roomId is the entire match.
                    roomId = (string)GetCaptureValue(RegexMatch(content, LookupString(81052), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                    if (parseStreamAddress)
                    {
                        // Makes at most six API calls about 500 ms apart. If every reply is still
                        // the not-ready text, the call fails.
                        for (int i = 0; i < 6; i++)
                        {
                            string apiUrl;
                            // A new ApiCaller is created on every attempt, and its result is the
                            // URL that the next GET uses.
                            apiUrl = new Networking.ApiCaller().ExecuteRequest(roomId);
                            content = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, apiUrl, headers);
                            // The loop is left only through break or an exception, so after it the
                            // address is always the joined RTMP address.
                            if (StringContains(content, LookupString(81092)))
                            {
                                if (i == 5)
                                {
                                    throw new ResolveFailedException();
                                }
                                await (Task)CreateDelayTask(MillisecondsToTimeSpan(500d));
                            }
                            else
                            {
                                // A second marker string in a ready reply means the room cannot be
                                // resolved, so it fails at once without retrying.
                                if (StringContains(content, LookupString(81120)))
                                {
                                    throw new ResolveFailedException();
                                }
                                var root = JsonConvert.DeserializeObject<DyRoot>(content);
                                // Both rtmp_url and rtmp_live must be non-blank; one missing part
                                // fails the whole resolve rather than returning a partial address.
                                if (IsNullOrWhiteSpace(GetRtmpUrl(GetResponseData(root))) || IsNullOrWhiteSpace(GetRtmpLiveUrl(GetResponseData(root))))
                                {
                                    throw new ResolveFailedException();
                                }
                                else
                                {
                                    // Joins the two parts with a separator from the string table,
                                    // e.g. base B and live L give B, separator, L; break then ends
                                    // the retry loop.
                                    address = (string)ConcatThree(GetRtmpUrl(GetResponseData(root)), LookupString(15562), GetRtmpLiveUrl(GetResponseData(root)));
                                    break;
                                }
                            }
                        }
                    }
                    // Returned with ProcessOptions.HTTP and the page-derived room id, whether or
                    // not the address was replaced.
                    return new StreamInfo(address, ProcessOptions.HTTP, roomId);
                }
                else
                {
                    // Second recognised form: the room id is taken from the address itself.
                    if (IsRegexMatch(address, LookupString(81146), System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                    {
                        LogInfo(ConcatTwo(LookupString(81196), address));
                        roomId = (string)GetCaptureValue(RegexMatch(address, LookupString(81252), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                        // int.Parse throws on non-numeric text, which lands in the general catch
                        // and gives null. Ids up to 5000 are replaced from the page body, e.g. 100
                        // is swapped for the id found there, while 8000 is used as is.
                        if (ParseInt(roomId) <= 5000)
                        {
                            content = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, address, headers);
                            // Text from the string table is stripped from the body before
                            // matching, and again the whole match becomes the room id.
                            roomId = (string)GetCaptureValue(RegexMatch(ReplaceText(content, LookupString(27776), ""), LookupString(81312), System.Text.RegularExpressions.RegexOptions.IgnoreCase));
                        }
                        if (parseStreamAddress)
                        {
                            content = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, (string)ConcatTwo(LookupString(81346), roomId), headers);
                            var roomRoot = JsonConvert.DeserializeObject<BiliRoomRoot>(content);
                            // Fails when the room data is missing or its LIVE_STATUS equals a
                            // fixed string from the table.
                            if (GetRoomData(roomRoot) == null || StringEquals(GetLiveStatus(GetRoomData(roomRoot)), LookupString(41524)))
                            {
                                throw new ResolveFailedException();
                            }
                            else
                            {
                                string playUrl;
                                playUrl = (string)ConcatTwo(LookupString(81440), roomId);
                                content = await PeldeRen.ClientLibrary.Tool.HttpClientExtensions.GetStringAsync(client, playUrl, headers);
                                string streamUrl;
                                // If the XPath matches no element, reading Value throws and the
                                // general catch returns null.
                                streamUrl = (string)GetElementValue(SelectXPathElement(ParseXElement(content), LookupString(81528)));
                                // UriSchemeHttp is "http" and case is ignored, so "https" and
                                // "HTTP" addresses both pass, and anything else fails.
                                if (!StringStartsWith(streamUrl, System.Uri.UriSchemeHttp, System.StringComparison.CurrentCultureIgnoreCase))
                                {
                                    throw new ResolveFailedException();
                                }
                                else
                                {
                                    address = streamUrl;
                                }
                            }
                        }
                        // Returned with ProcessOptions.FLV; the address is the XML-supplied stream
                        // address only when parseStreamAddress is true.
                        return new StreamInfo(address, ProcessOptions.FLV, roomId);
                    }
                    else
                    {
                        // Unrecognised addresses come back with no processing mode and no room id.
                        return new StreamInfo(address, ProcessOptions.None, null);
                    }
                }
            }
            catch (ResolveFailedException)
            {
                // Rethrown with its stack intact, so callers can tell a resolve failure apart from
                // the null returned for other errors.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an HTTP, parse or cast error, is logged twice and
                // reported as null rather than thrown.
                LogInfo(ConcatThree(LookupString(81552), address, LookupString(81576)));
                Torlatro.Log.Logger.Warning(ex, (string)LookupString(81594), (string)LookupString(81626), 101);
                return null;
            }
        }



        static object GetHttpClientFactory()
        {
            return PeldeRen.ClientLibrary.Tool.HttpClientFactory.Default;
        }
        /// <summary>
        /// Expects the default factory from GetHttpClientFactory and casts it back to the
        /// provider's IHttpClientFactory.
        /// </summary>
        static object CreateHttpClient(object a)
        {
            return ((Zensatec.Provider.IHttpClientFactory)a).GetHttpClient();
        }
        /// <summary>
        /// All literal text used above, including patterns, URLs and log text, comes from the
        /// resource table by numeric id.
        /// </summary>
        static object LookupString(int a)
        {
            return Resources2.StringResources.GetString(a);
        }
        static bool IsRegexMatch(object a, object b, System.Text.RegularExpressions.RegexOptions c)
        {
            return System.Text.RegularExpressions.Regex.IsMatch((string)a, (string)b, c);
        }
        static object ConcatTwo(object a, object b)
        {
            return (string)a + (string)b;
        }
        static void LogInfo(object a)
        {
            Torlatro.Log.Logger.Info((string)a);
        }
        static object RegexMatch(object a, object b, System.Text.RegularExpressions.RegexOptions c)
        {
            return System.Text.RegularExpressions.Regex.Match((string)a, (string)b, c);
        }
        static object GetCaptureValue(object a)
        {
            return ((System.Text.RegularExpressions.Capture)a).Value;
        }
        static bool StringContains(object a, object b)
        {
            return ((string)a).Contains((string)b);
        }
        static System.TimeSpan MillisecondsToTimeSpan(double a)
        {
            return System.TimeSpan.FromMilliseconds((double)a);
        }
        static object CreateDelayTask(System.TimeSpan a)
        {
            return System.Threading.Tasks.Task.Delay(a);
        }
        static object GetResponseData(object a)
        {
            return ((PeldeRen.Client.Pages.Live.DyRoot)a).data;
        }
        static object GetRtmpUrl(object a)
        {
            return ((PeldeRen.Client.Pages.Live.Data)a).rtmp_url;
        }
        /// <summary>
        /// Casts first, so a non-string throws; null and whitespace-only strings both count as
        /// blank.
        /// </summary>
        static bool IsNullOrWhiteSpace(object a)
        {
            return string.IsNullOrWhiteSpace((string)a);
        }
        static object GetRtmpLiveUrl(object a)
        {
            return ((PeldeRen.Client.Pages.Live.Data)a).rtmp_live;
        }
        static object ConcatThree(object a, object b, object c)
        {
            return (string)a + (string)b + (string)c;
        }
        static int ParseInt(object a)
        {
            return int.Parse((string)a);
        }
        static object ReplaceText(object a, object b, object c)
        {
            return ((string)a).Replace((string)b, (string)c);
        }
        static object GetRoomData(object a)
        {
            return ((PeldeRen.Client.Pages.Live.BiliRoomRoot)a).data;
        }
        static object GetLiveStatus(object a)
        {
            return ((PeldeRen.Client.Pages.Live.RoomData)a).LIVE_STATUS;
        }
        /// <summary>
        /// String == compares values ordinally and treats two nulls as equal.
        /// </summary>
        static bool StringEquals(object a, object b)
        {
            return (string)a == (string)b;
        }
        static object ParseXElement(object a)
        {
            return System.Xml.Linq.XElement.Parse((string)a);
        }
        static object SelectXPathElement(object a, object b)
        {
            // Returns null when no element matches the expression.
            return System.Xml.XPath.Extensions.XPathSelectElement((System.Xml.Linq.XNode)a, (string)b);
        }
        static object GetElementValue(object a)
        {
            return ((System.Xml.Linq.XElement)a).Value;
        }
        static bool StringStartsWith(object a, object b, System.StringComparison c)
        {
            return ((string)a).StartsWith((string)b, c);
        }
    }

}
