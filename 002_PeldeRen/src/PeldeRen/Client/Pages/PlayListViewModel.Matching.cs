/*
 * Handles three click actions that view or set the match record for the file at DetailFilePath.
 * Each handler builds a FileInformation from that path, then shows a match dialog, asks
 * MatchManager for candidates, or does both. Afterwards it reloads the detail for
 * PlayListSelectedIndex so the pane shows the current match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PeldeRen.Client.AppWindow;
using PeldeRen.Client.AppWindow.ThirdParty;
using Torlatro.Injection.ModernUI;
using Torlatro.Log;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI;
using CacheMappingExtensions;
using FileInformation = Zensatec.ClientModel.FileInformation;

namespace PeldeRen.Client.Pages
{
    public partial class PlayListViewModel : InjectedNotifyPropertyChanged
    {
        private async void JieXiView_OnClick(object sender, RoutedEventArgs e)
        {
            var fi = new FileInformation();
            fi.FilePath = DetailFilePath;
            // The cache is searched by the file name taken from the path. The result is converted
            // with ToMatchResult before the third-party window receives it.
            var match = await MatchCacheAccessor.FindMatchByName(fi.ToVideoInformation().FileName);
            new ThirdPartyWindow(new ThirdPartyWindowViewModel(EntityMappers.ToMatchResult(match), DetailFilePath)).ShowDialogEx();
            // This refresh runs whenever the dialog returns, whether or not anything changed.
            await RefreshDetailAsync(PlayListSelectedIndex);
        }

        private async void AutoMatch_OnClick(object sender, RoutedEventArgs e)
        {
            var fi = new FileInformation();
            fi.FilePath = DetailFilePath;

            var window = new ChooseMatchWindowViewModel(null, fi, false);
            new ChooseMatchWindow(window).ShowDialogEx();
            // A null Result means nothing was chosen, so nothing is stored and the detail is not
            // refreshed.
            if (window.Result != null)
            {
                await MatchManager.AddOrUpdateMatch(window.Result, fi, false);
                await RefreshDetailAsync(PlayListSelectedIndex);
            }
        }

        private async void ViewOrManualMatch_OnClick(object sender, RoutedEventArgs e)
        {
            List<MatchResult> results = new List<MatchResult>();
            var fi = new FileInformation();
            fi.FilePath = DetailFilePath;

            try
            {
                // If this call throws, the exception is logged and results stays empty. That sends
                // the handler to the manual-pick dialog instead of ending it.
                results = await MatchManager.GetMatches(fi, false, true, ServiceForceMatchMode.All, false);
            }
            catch (Exception ex)
            {
                Logger.Warning(ex, "重新匹配失败");
            }

            MatchResult result = null;

            // With no usable candidate, the dialog opens with a null list and the flag set to
            // true.
            if (!results.Any() || results[0] == null)
            {
                var window = new ChooseMatchWindowViewModel(null, fi, true);
                new ChooseMatchWindow(window).ShowDialogEx();
                result = window.Result;
            }
            else if (results.Count > 1)
            {
                // Several candidates go to the user to pick from.
                var window = new ChooseMatchWindowViewModel(results, fi, false);
                new ChooseMatchWindow(window).ShowDialogEx();
                result = window.Result;
            }
            else
            {
                // Exactly one candidate is stored directly, without showing a dialog.
                result = results[0];
                await MatchManager.AddOrUpdateMatch(result, fi, false);
            }

            // The detail is refreshed only when a match was picked or stored.
            if (result != null)
            {
                await RefreshDetailAsync(PlayListSelectedIndex);
            }
        }
    }
}
