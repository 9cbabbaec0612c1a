/*
 * Lets the user add URLs to a related-item collection that the caller passes in and keeps, so
 * every addition shows up in the caller's list. Pasted text is split into lines, and each line is
 * resolved through the injected ThirdPartyManager. A URL with no matching provider is dropped, and
 * one already in the list is skipped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Zensatec.ClientModel;
using Zensatec.Entity.ServiceEntity;
using Zensatec.Provider;
using Torlatro.Injection;
using Torlatro.Injection.ModernUI;

namespace PeldeRen.Client.AppWindow.ThirdParty
{
    public partial class EditUrlCollectionWindow : InjectedModernWindow
    {
        [Inject]
        public IThirdPartyManager ThirdPartyManager { get; set; }

        private readonly ObservableCollection<DisplayRelatedItem> _relatedItems;

        public EditUrlCollectionWindow(ObservableCollection<DisplayRelatedItem> relatedItems)
        {
            _relatedItems = relatedItems;

            InitializeComponent();
            // The grid exists only after InitializeComponent, so binding must follow it.
            dataGrid.DataContext = _relatedItems;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            inputBorder.Visibility = inputBorder.Visibility == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
            txtInput.Focus();
        }

        private void btnCancelInput_Click(object sender, RoutedEventArgs e)
        {
            inputBorder.Visibility = Visibility.Collapsed;
            txtInput.Text = "";
        }

        private void btnConfirmInput_Click(object sender, RoutedEventArgs e)
        {
            // Splits on Environment.NewLine with empty entries removed, so "a\r\n\r\nb" yields two
            // URLs.
            txtInput.Text.Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries)
                .ToList().ForEach(AddRelatedItem);
            // Reuses the cancel handler to hide the input panel and clear the text box.
            btnCancelInput_Click(sender, e);
        }

        private void AddRelatedItem(string url)
        {
            var provider = ThirdPartyManager.GetProvider(url, false);
            // No provider means the URL is not recognised; it is ignored silently.
            if (provider == null)
                return;

            var item = new DisplayRelatedItem
            {
                Provider = provider.DisplayName,
                Shift = 0,
                Title = url,
                Url = url
            };
            
            // Duplicates are judged by DisplayRelatedItem's Equals.
            if (!_relatedItems.Contains(item))
                _relatedItems.Add(item);
        }
    }

    public class ProviderInfo
    {
        public string ProviderName { get; set; }
        public ICommentProvider CommentProvider { get; set; }
    }
}
