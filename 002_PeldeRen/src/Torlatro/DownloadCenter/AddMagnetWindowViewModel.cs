/*
 * View model for a window that takes one or more torrent links as text and resolves each to a
 * torrent file in the temp folder. Text comes from the constructor argument, the clipboard or the
 * paste command. Each line is normalized into a magnet link and checked against a torrent file,
 * which is cached by info hash or fetched from a web service. Each outcome goes into
 * MagnetParseResults. When the run ends the window is closed through CloseAction, or a message box
 * is shown, depending on how many lines succeeded.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using FirstFloor.ModernUI.Presentation;
using PeldeRen.ClientLibrary.Tool;
using Torlatro.EventService;
using Torlatro.EventService.Event;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using OctoTorrent;
using OctoTorrent.Common;

namespace Torlatro.DownloadCenter
{
    public class AddMagnetWindowViewModel : InjectedNotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is shared by every window instance: it holds the last text that ParseUrl
        /// started on, and StartAutoParse uses it to avoid parsing the same text twice.
        /// </summary>
        private static string latestMagnetUrl;
        private string magnetUrl;
        private bool isBusy;
        private bool showParseResultDetails;

        public string MagnetUrl
        {
            get { return magnetUrl; }
            set
            {
                magnetUrl = value;
                OnPropertyChanged(nameof(MagnetUrl));
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            set
            {
                isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public bool ShowParseResultDetails
        {
            get { return showParseResultDetails; }
            set
            {
                showParseResultDetails = value;
                OnPropertyChanged(nameof(ShowParseResultDetails));
            }
        }

        /// <summary>
        /// Each of the two commands is wired in the constructor to a private handler below.
        /// </summary>
        public ICommand ParseUrlCommand { get; set; }
        public ICommand PasteCommand { get; set; }
        public Action CloseAction { get; set; }
        /// <summary>
        /// Checked only after each line's result is added, so a line already in progress still
        /// finishes before a cancelled run returns.
        /// </summary>
        public CancellationTokenSource Cancellation { get; } = new CancellationTokenSource();
        public ObservableCollection<MagnetParseResult> MagnetParseResults { get; set; }

        /// <summary>
        /// An explicit non-blank urlText wins; otherwise clipboard text is copied in only when it
        /// looks like a link. Every branch below assigns the same text, so the branches act only as
        /// a filter.
        /// </summary>
        public AddMagnetWindowViewModel(string urlText = null)
        {
            MagnetParseResults = new ObservableCollection<MagnetParseResult>();
            ParseUrlCommand = new RelayCommand(ParseUrlCommandHandler);
            PasteCommand = new RelayCommand(PasteCommandHandler);
            if (!string.IsNullOrWhiteSpace(urlText))
            {
                MagnetUrl = urlText;
            }
            else if (Clipboard.ContainsText())
            {
                var text = Clipboard.GetText();
                if (text.Contains(@"magnet:"))
                {
                    MagnetUrl = text;
                }
                else if (text.Contains(@"thunder://"))
                {
                    MagnetUrl = text;
                }
                else if (Regex.IsMatch(text, @"[A-F0-9]{40}"))
                {
                    MagnetUrl = text;
                }
                else if (Regex.IsMatch(text, @"\w{32}"))
                {
                    MagnetUrl = text;
                }
            }
        }

        /// <summary>
        /// Skips blank input and text identical to the last parse started by any instance. It
        /// passes false, so failures are reported with a message box instead of closing silently.
        /// </summary>
        public async Task StartAutoParse()
        {
            if (string.IsNullOrWhiteSpace(MagnetUrl) || MagnetUrl.Equals(latestMagnetUrl))
                return;
            await ParseUrl(false);
        }

        /// <summary>
        /// Each call clears the earlier results first. Blank text returns with an empty list and
        /// IsBusy left unchanged. The default of true makes failures close the window without a
        /// prompt.
        /// </summary>
        public async Task ParseUrl(bool supressMessage = true)
        {
            MagnetParseResults.Clear();
            if (!string.IsNullOrWhiteSpace(MagnetUrl))
            {
                latestMagnetUrl = MagnetUrl;
                IsBusy = true;
                // Empty entries are dropped, so "A\r\nB" yields two lines rather than three.
                var magnetStrs = MagnetUrl.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                ShowParseResultDetails = true;
                foreach (var s in magnetStrs)
                {
                    var magnetStr = s.Trim();
                    if (magnetStr.StartsWith(@"thunder://"))
                    {
                        // The rest of the line is Base64 of "AA" + link + "ZZ" and is decoded back
                        // to the link; a payload that does not decode is used as it stands.
                        magnetStr = magnetStr.Replace(@"thunder://", "");
                        try
                        {
                            var link = Encoding.UTF8.GetString(Convert.FromBase64String(magnetStr));
                            if (link.StartsWith("AA") && link.EndsWith("ZZ"))
                                magnetStr = link.Substring(2, link.Length - 4);
                        }
                        catch (FormatException)
                        {
                        }
                    }
                    // A line that is not yet a magnet link and holds a 40-character uppercase hex
                    // string or 32 word characters is turned into a btih magnet link.
                    if (!magnetStr.StartsWith(@"magnet:") && (Regex.IsMatch(magnetStr, @"[A-F0-9]{40}") || Regex.IsMatch(magnetStr, @"\w{32}")))
                    {
                        // For example, a bare 40-character hex hash H becomes
                        // "magnet:?xt=urn:btih:H".
                        magnetStr = "magnet:?xt=urn:btih:" + magnetStr;
                    }
                    var parseResult = new MagnetParseResult
                    {
                        Magnet = magnetStr,
                        ParseSuccessed = true,
                        ErrorMessage = ""
                    };
                    try
                    {
                        var magnet = new MagnetLink(magnetStr);
                        //防止重复添加
                        var hash = magnet.InfoHash.ToHex().ToUpperInvariant();
                        // A duplicate is skipped entirely: no second result is added and the
                        // cancellation check is not reached for it.
                        if (MagnetParseResults.Any(r => r.Hash == hash))
                            continue;
                        parseResult.Hash = hash;
                        parseResult.TorrentFilePath = Path.Combine(Path.GetTempPath(), parseResult.Hash + @".torrent");
                        //torrent文件已经存在，无需下载
                        Torrent torrent;
                        // A cached file counts only if it loads as a torrent; a file that fails to
                        // load falls through to the download below.
                        var torrentExists = File.Exists(parseResult.TorrentFilePath) && Torrent.TryLoad(parseResult.TorrentFilePath, out torrent);
                        if (!torrentExists)
                        {
                            // The service is asked to return the torrent file for the magnet link;
                            // its body is kept only when it is a torrent with the link's info hash.
                            var result = await HttpClientFactory.Default.GetHttpClient().PostAsync(@"http://api.example/api/v2/magnet/info", new StringContent(magnetStr));
                            if (result.IsSuccessStatusCode)
                            {
                                var resultBytes = await result.Content.ReadAsByteArrayAsync();
                                // The body is written before it is validated, because the check
                                // below loads the torrent from this path.
                                File.WriteAllBytes(parseResult.TorrentFilePath, resultBytes);
                            }
                            if (!result.IsSuccessStatusCode || !(Torrent.TryLoad(parseResult.TorrentFilePath, out torrent) && torrent.InfoHash.ToHex() == hash))
                            {
                                // Removes the bad or partial download so a later run does not
                                // treat it as cached; deleting a file that does not exist does not
                                // throw.
                                File.Delete(parseResult.TorrentFilePath);
                                parseResult.ParseSuccessed = false;
                                parseResult.ErrorMessage = @"无法获取关于此链接的详细信息，请稍后再试。";
                                Logger.Info(@"磁力链接解析失败，请稍后再试：Hash：" + parseResult.Hash);
                            }
                        }
                    }
                    catch (FormatException)
                    {
                        parseResult.ParseSuccessed = false;
                        parseResult.ErrorMessage = @"链接格式错误。";
                        Logger.Info(@"磁力链接解析失败：：" + s);
                    }
                    catch (HttpRequestException)
                    {
                        parseResult.ParseSuccessed = false;
                        parseResult.ErrorMessage = @"无法连接至服务器，请稍后再试。";
                        Logger.Info(@"磁力链接解析失败，请检查您的网络连接。");
                    }
                    catch (Exception ex)
                    {
                        parseResult.ParseSuccessed = false;
                        parseResult.ErrorMessage = @"解析过程中出现未知错误：" + ex.Message;
                        Logger.Info(@"解析磁力链接失败，" + ex.Message);
                    }
                    MagnetParseResults.Add(parseResult);
                    // Returning here leaves IsBusy true and skips the close and message handling
                    // below.
                    if (Cancellation.IsCancellationRequested)
                        return;
                }
                IsBusy = false;
                // When every line succeeded, including the case where the results came from the
                // cache alone, the window closes without any prompt.
                if (MagnetParseResults.All(r => r.ParseSuccessed))
                {
                    CloseAction?.Invoke();
                }
                else
                {
                    if (supressMessage)
                    {
                        CloseAction?.Invoke();
                        return;
                    }
                    // When some lines succeeded, the user chooses whether to continue with them.
                    // Answering No, or having no successes at all, leaves the window open so the
                    // text can be edited.
                    if (MagnetParseResults.Count(r => r.ParseSuccessed) > 0)
                    {
                        var messageBox = new MessageBoxEvent(@"不是所有磁力链接都能解析成功，是否下载可用链接？", @"提示",
                            MessageBoxButton.YesNo);
                        await messageBox.Invoke();
                        if (messageBox.MessageBoxResult == MessageBoxResult.Yes)
                        {
                            CloseAction?.Invoke();
                        }
                    }
                    else
                    {
                        await new MessageBoxEvent(@"无法解析指定的磁力链接", @"提示", MessageBoxButton.OK).Invoke();
                    }
                }
            }
        }

        /// <summary>
        /// async void because RelayCommand takes a synchronous handler; a command run reports
        /// failures with message boxes.
        /// </summary>
        private async void ParseUrlCommandHandler(object a)
        {
            await ParseUrl(false);
        }

        /// <summary>
        /// Unlike the constructor, this copies any clipboard text without checking that it looks
        /// like a link, and it does not start a parse.
        /// </summary>
        private void PasteCommandHandler(object a)
        {
            if (Clipboard.ContainsText())
            {
                MagnetUrl = Clipboard.GetText();
            }
        }
    }
}
