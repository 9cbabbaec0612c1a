/*
 * Code-behind for a match-picking window that hands a view model's commands the user's clicks, key
 * presses and tree selections. The constructor sets the view model as data context and gives it
 * the window's Close method. The search button checks the input against the chosen radio option
 * before running the search. Selecting an episode in the tree builds the current MatchResult.
 */
using Zensatec.Entity.ServiceEntity;
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeldeRen.Client.AppWindow
{
    /// <summary>
    /// ChooseMatchWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ChooseMatchWindow : ModernWindow
    {
        public ChooseMatchWindow(ChooseMatchWindowViewModel viewModel)
        {
            InitializeComponent();
            this.window.DataContext = viewModel;
            viewModel.CloseWindowAction = Close;
        }

        /// <summary>
        /// Passes the clicked button's DataContext as a MatchResult, or null if it is another type.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            (this.DataContext as ChooseMatchWindowViewModel).ConfirmCommand.Execute(((ModernButton)sender).DataContext as MatchResult);
        }

        private void txtEp_KeyUp(object sender, KeyEventArgs e)
        {
            // Pressing Return searches at once and does not run the input checks in
            // btnSearch_Click.
            if (e.Key == Key.Return)
            {
                btnSearch.Focus();
                (this.DataContext as ChooseMatchWindowViewModel).SearchCommand.Execute(null);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            var context = this.DataContext as ChooseMatchWindowViewModel;
            if (rdoAnime.IsChecked == true)
            {
                if(string.IsNullOrWhiteSpace(txtEp.Text))
                {
                    ModernDialog.ShowMessage("请输入有效番名信息", "", System.Windows.MessageBoxButton.OK);
                    return;
                }
            }
            else if (rdoMovie.IsChecked == true)
            {
                // Only an all-digit ID passes: "123" passes, while "12a" and an empty box fail,
                // because + needs at least one digit.
                if (!Regex.IsMatch(txtEp.Text,"^[0-9]+$"))
                {
                    ModernDialog.ShowMessage("请输入有效的电影ID", "", System.Windows.MessageBoxButton.OK);
                    return;
                }
            }
            else if (rdoNo.IsChecked == true)
            {
                // With no radio option checked, the search runs without any input check.
                context.EpisodeName = "";
            }
            context.SearchCommand.Execute(null);
        }

        private void SearchTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var context = this.DataContext as ChooseMatchWindowViewModel;
            var model = e.NewValue as EpisodeViewItem;
            if (model != null)
            {
                // Shift always starts at 0, and the numeric episode ID is stored as text.
                context.SelectedResult = new MatchResult()
                {
                    AnimeTitle = model.AnimeTitle,
                    EpisodeId = model.episodeId.ToString(),
                    EpisodeTitle = model.episodeTitle,
                    Shift = 0,
                    Type = model.AnimeType
                };
            }
            else
            {
                // Any node that is not an EpisodeViewItem clears the selection, so a parent node
                // never counts as a match.
                context.SelectedResult = null;
            }
        }
    }
}
